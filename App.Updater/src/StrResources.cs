/*
 * Looks up localized strings in the application's resources. The culture is read once from the
 * CurrentLanguage entry of a host profile and then cached. Only en-US and zh-CN are accepted, and
 * any other value falls back to en-us.
 */
using System;
using System.Text;
using System.Globalization;

namespace App.Updater
{
    /// <summary>
    /// ｕｐｄａｔｅ资料加载类
    /// </summary>
    public class StrResources
    {
        /// <summary>
        /// 加载字符串资源
        /// </summary>
        /// <param name="name">字符资源名称</param>
        /// <returns>本地化字符串</returns>
        public static string GetString(string name)
        {
            // A null or empty name returns an empty string without a resource lookup.
            if (!string.IsNullOrEmpty(name))
            {
                string result = name;
                // If the culture could not be created, the lookup uses ResourceManager's default
                // culture; a missing resource name yields null.
                if (Culture != null)
                    result = App.Updater.Properties.Resources.ResourceManager.GetString(name, Culture);
                else
                    result = App.Updater.Properties.Resources.ResourceManager.GetString(name);
                return result;
            }
            else
                return string.Empty;                
        }

        /// <summary>
        /// Culture对象
        /// </summary>
        private static CultureInfo _Culture = null;

        /// <summary>
        /// Culture对象
        /// </summary>
        private static CultureInfo Culture
        {
            get
            {
                // _Culture stays null when construction fails, so the profile is read again on
                // every later lookup.
                if (_Culture == null)
                {
                    XmasCE.IO.Profile.iProfile profile = new XmasCE.IO.Profile.iProfile(
                          @"FlashDisk/SOLVIZA/userdata/Profiles/SOLVIZA.Host");
                    string cultureName = profile.GetValue("General", "CurrentLanguage", "en-US");
                    // The comparison ignores case, so a value such as "ZH-cn" is kept as written
                    // and passed to CultureInfo.
                    if (!cultureName.Equals("en-us", StringComparison.OrdinalIgnoreCase)
                        && !cultureName.Equals("zh-CN", StringComparison.OrdinalIgnoreCase))
                        cultureName = "en-us";

                    try
                    {
                        _Culture = new CultureInfo(cultureName);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteLine("Resources", string.Format("Get CultureInfo error:{0}", ex.Message));
                    }
                }
                return _Culture;
            }
        }

    }
}
