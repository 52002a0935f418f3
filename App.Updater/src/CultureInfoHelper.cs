using System.Globalization;

namespace App.Updater
{
    /// <summary>Which languages the system can take as its user interface language.</summary>
    public static class CultureInfoHelper
    {
        public static bool IsSupport(int lcid)
        {
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                if (culture.LCID == lcid)
                    return true;
            return false;
        }
    }
}
