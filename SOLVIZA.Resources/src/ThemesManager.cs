using SOLVIZA.Resources.Themes;

namespace SOLVIZA.Resources
{
    /// <summary>
    /// The current theme under the name most screens use; ThemeResourceManager holds it.
    /// </summary>
    public static class ThemesManager
    {
        public static ThemeResource Theme
        {
            get { return ThemeResourceManager.CurrentThemeResource; }
        }
    }
}
