/*
 * Keeps per-application main-screen settings in a profile file under FilePath.Profiles, one
 * section per application holding a Visible flag and an Index. Reads and writes go directly
 * through the shared iProfile instance. Only AgingEnabled is cached, and its setter updates the
 * cache only when the write succeeds. The static constructor runs once before first use, sets that
 * cache to true and reads each known application's entries inside a catch-all block.
 */
using System.Collections.Generic;
using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings {
    public class ApplicationsConfig {

        #region define

        /// <summary>
        /// C# runs static field initialisers before the static constructor body, so Profile is
        /// already usable inside that constructor.
        /// </summary>
        static iProfile profile = new iProfile(string.Format("{0}/Applications.setting", FilePath.Profiles));

        #endregion

        #region property

        static iProfile Profile {
            get {
                return profile;
            }
        }


        static bool _AgingEnabled;
        /// <summary>
        /// The getter never reads the file. It returns the value cached at start-up or the last
        /// value whose write succeeded, so a failed write leaves the old value in place.
        /// </summary>
        public static bool AgingEnabled {
            get {
                return _AgingEnabled;

            }
            set {
                if (Profile.SetValue("SOLVIZA.App.Aging",
                            "Visible",
                            value.ToString())) {
                    _AgingEnabled = value;
                }
            }

        }

        #endregion

        #region method

        /// <summary>
        /// Builds a new list from the section names, so changing the list does not touch the file.
        /// </summary>
        public static List<string> GetAppsName() {
            return new List<string>(Profile.GetSections());
        }

        public static bool SetAppVisible(string appFileName, bool visible) {
            // bool.ToString writes "True" or "False", which bool.Parse in GetAppVisible reads
            // back.
            return Profile.SetValue(appFileName, "Visible", visible.ToString());
        }

        public static bool GetAppVisible(string appFileName) {
            // No default is given here. bool.Parse accepts true or false ignoring case and throws
            // FormatException for other text and ArgumentNullException for null.
            string valueStr = Profile.GetValue(appFileName, "Visible");
            return bool.Parse(valueStr);
        }

        /// <summary>
        /// 获取应用在主界面中的索引
        /// </summary>
        /// <param name="appFileName"></param>
        /// <returns></returns>
        public static int GetAPPIndex(string appFileName) {
            // A missing key falls back to "0". Non-numeric text throws FormatException, and a
            // number beyond the int range throws OverflowException.
            string valueStr = Profile.GetValue(appFileName, "Index", "0");
            return int.Parse(valueStr);
        }

        #endregion

        static ApplicationsConfig() {
            // Set before the try block, so it is true even if a profile read below throws.
            _AgingEnabled = true;
            // Any Parse below can throw on a malformed entry. The catch swallows it, because an
            // exception escaping a static constructor would make every later use of the class
            // throw TypeInitializationException.
            try {

                bool cail_visible = bool.Parse(Profile.GetValue("SOLVIZA.App.Calibrator", "Visible", "true"));
                int cail_index = int.Parse(Profile.GetValue("SOLVIZA.App.Calibrator", "Index", "2"));

                bool DataManager_visible = bool.Parse(Profile.GetValue("SOLVIZA.App.DataManager", "Visible", "true"));
                int DataManager_index = int.Parse(Profile.GetValue("SOLVIZA.App.DataManager", "Index", "5"));

                bool FF_visible = bool.Parse(Profile.GetValue("SOLVIZA.App.FF", "Visible", "true"));
                int FF_index = int.Parse(Profile.GetValue("SOLVIZA.App.FF", "Index", "0"));

                bool ProfibusPA_visible = bool.Parse(Profile.GetValue("SOLVIZA.App.ProfibusPA", "Visible", "true"));
                int ProfibusPA_index = int.Parse(Profile.GetValue("SOLVIZA.App.ProfibusPA", "Index", "1"));

                bool Setup_visible = bool.Parse(Profile.GetValue("SOLVIZA.App.Setup", "Visible", "true"));
                int Setup_index = int.Parse(Profile.GetValue("SOLVIZA.App.Setup", "Index", "6"));

                bool Wirehelp_visible = bool.Parse(Profile.GetValue("SOLVIZA.App.Wirehelp", "Visible", "true"));
                int Wirehelp_index = int.Parse(Profile.GetValue("SOLVIZA.App.Wirehelp", "Index", "4"));

            } catch (System.Exception) {

            }
        }
    }
}
