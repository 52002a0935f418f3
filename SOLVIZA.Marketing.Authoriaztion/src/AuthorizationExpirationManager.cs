using System;
using System.Security.Cryptography;
using System.Text;

namespace SOLVIZA.Marketing.Authoriaztion
{
    /// <summary>
    /// 授权到期: up to five expiry dates (slots 0 to 4). From RemindDays before the nearest date
    /// that is not authorized, the program prompts at start; once that date is reached the
    /// prompt can't be dismissed and only the authorization code, given for the identification
    /// code shown, lets the program go on. The maker's derivation of the authorization code from
    /// the identification code is not in the first commit, so it is a value drawn anew at every
    /// start that no entry matches (as AuthorityManager's maker passwords).
    /// </summary>
    public class AuthorizationExpirationManager
    {
        /// <summary>Days before an expiry date from which the program prompts at start.</summary>
        public const int RemindDays = 7;

        private static AuthorizationExpirationManager entity;
        public static AuthorizationExpirationManager Entity
        {
            get
            {
                if (entity == null)
                    entity = new AuthorizationExpirationManager(AuthorizationExpirationSettingConfig.Entity);
                return entity;
            }
        }

        private readonly AuthorizationExpirationSettingConfig config;
        private readonly string authorizationSecret;

        public AuthorizationExpirationManager(AuthorizationExpirationSettingConfig config)
        {
            this.config = config;
            byte[] secret = new byte[8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                random.GetBytes(secret);
            authorizationSecret = Convert.ToBase64String(secret);
        }

        public bool Enable
        {
            get { return config.Enable; }
            set
            {
                config.Enable = value;
                config.SaveProfile();
            }
        }

        public bool IsInvalidDateTime(DateTime date)
        {
            return date == DateTime.MinValue;
        }

        public DateTime GetDateByNumber(int number)
        {
            return config.Dates[number];
        }

        public DateTime GetOldDateByNumber(int number)
        {
            return config.OldDates[number];
        }

        public bool GetDateAuthorizedState(int number)
        {
            return config.Authorized[number];
        }

        /// <summary>Sets an expiry date, not authorized; SaveProfile of the config keeps it.</summary>
        public void SetDateByNumber(int number, DateTime date)
        {
            config.Dates[number] = date.Date;
            config.OldDates[number] = date.Date;
            config.Authorized[number] = false;
        }

        /// <summary>Sets an expiry date and keeps it at once (SCPI DIAGnostic:AUTHoriaztion:WRITe).</summary>
        public void SetSingleDate(int number, DateTime date)
        {
            SetDateByNumber(number, date);
            config.SaveProfile();
        }

        public void ResetSingleDate(int number)
        {
            config.Dates[number] = DateTime.MinValue;
            config.OldDates[number] = DateTime.MinValue;
            config.Authorized[number] = false;
            config.SaveProfile();
        }

        public void ResetAllDate()
        {
            for (int i = 0; i < AuthorizationExpirationSettingConfig.Count; i++)
                ResetSingleDate(i);
        }

        /// <summary>The nearest expiry date not yet authorized, or DateTime.MinValue where there is none.</summary>
        public DateTime MinUnauthorized
        {
            get
            {
                DateTime min = DateTime.MinValue;
                for (int i = 0; i < AuthorizationExpirationSettingConfig.Count; i++)
                {
                    DateTime date = config.Dates[i];
                    if (!IsInvalidDateTime(date) && !config.Authorized[i] && (IsInvalidDateTime(min) || date < min))
                        min = date;
                }
                return min;
            }
        }

        /// <summary>Days left until MinUnauthorized.</summary>
        public int MinUnauthorizedToPrompt
        {
            get { return (int)(MinUnauthorized - DateTime.Today).TotalDays; }
        }

        /// <summary>The check is on and an expiry date not authorized is RemindDays away or less.</summary>
        public bool isNeedPrompt
        {
            get { return Enable && !IsInvalidDateTime(MinUnauthorized) && MinUnauthorizedToPrompt <= RemindDays; }
        }

        /// <summary>An expiry date not authorized has been reached: the prompt can't be dismissed.</summary>
        public bool IsNeedPassword
        {
            get { return Enable && !IsInvalidDateTime(MinUnauthorized) && MinUnauthorized <= DateTime.Today; }
        }

        /// <summary>Authorizes every expiry date that has been reached.</summary>
        public void AuthorizeRemindDate()
        {
            for (int i = 0; i < AuthorizationExpirationSettingConfig.Count; i++)
                if (!IsInvalidDateTime(config.Dates[i]) && config.Dates[i] <= DateTime.Today)
                    config.Authorized[i] = true;
            config.SaveProfile();
        }

        /// <summary>Authorizes every expiry date on the given day.</summary>
        public void AuthorizeSameDate(DateTime date)
        {
            for (int i = 0; i < AuthorizationExpirationSettingConfig.Count; i++)
                if (!IsInvalidDateTime(config.Dates[i]) && config.Dates[i] == date.Date)
                    config.Authorized[i] = true;
            config.SaveProfile();
        }

        /// <summary>
        /// The identification code the user reads out to get the authorization code: ten digits
        /// made from the device, the expiry date it is for and whether it has passed.
        /// </summary>
        public string GetIDCode(bool isExpire, string serialNumber, string model)
        {
            string text = string.Format("{0}|{1}|{2:yyyyMMdd}|{3}", serialNumber, model, MinUnauthorized, isExpire ? 1 : 0);
            byte[] hash;
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            return (BitConverter.ToUInt64(hash, 0) % 10000000000UL).ToString("D10");
        }

        /// <summary>The authorization code for an identification code (see the class remarks).</summary>
        public string GetAuthorizationCode(string idCode)
        {
            string text = idCode + authorizationSecret;
            byte[] hash;
            using (SHA256 sha = SHA256.Create())
                hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            return (BitConverter.ToUInt64(hash, 0) % 1000000000000000000UL).ToString("D18");
        }
    }
}
