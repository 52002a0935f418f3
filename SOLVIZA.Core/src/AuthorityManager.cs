using System;
using System.Security.Cryptography;
using System.Text;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Core
{
    /// <summary>
    /// The passwords of the protected screens and commands. The user's password is kept as its
    /// MD5 text (SystemSettings.DataPassword); the maker's passwords are not in the first commit,
    /// so each is a value drawn anew at every start that no entry can match.
    /// </summary>
    public static class AuthorityManager
    {
        public static readonly string UserAdminPassword = Guid.NewGuid().ToString("N");
        public static readonly string FacturerAdminPassword = Guid.NewGuid().ToString("N");
        public static readonly string EngineerPassword = Guid.NewGuid().ToString("N");
        public static readonly string BootUpPassword = Guid.NewGuid().ToString("N");

        /// <summary>
        /// The user's password as its MD5 text.
        /// </summary>
        public static string DataPassword
        {
            get { return SystemSettings.DataPassword; }
        }

        /// <summary>
        /// The MD5 of the password's UTF-8 bytes as lower-case hex.
        /// </summary>
        public static string GetPasswordMD5(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder text = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)))
                    text.Append(b.ToString("x2"));
                return text.ToString();
            }
        }

        /// <summary>
        /// True where the entry's MD5 is passwordInMD5, or the entry is one of the passwords.
        /// </summary>
        public static bool ComparePassword(string inputText, string passwordInMD5, string[] passwords)
        {
            if (inputText == null)
                return false;
            if (!string.IsNullOrEmpty(passwordInMD5) && GetPasswordMD5(inputText).Equals(passwordInMD5, StringComparison.OrdinalIgnoreCase))
                return true;
            return passwords != null && Array.IndexOf(passwords, inputText) >= 0;
        }
    }
}
