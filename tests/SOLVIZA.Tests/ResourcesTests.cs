/*
 * Checks string and theme resources. A German language file is written into the language folder,
 * and the current language is switched between en-US and that file. Named themes are selected, and
 * the colours they expose are checked. The language test ends on en-US, so later lookups see
 * English strings.
 */
using System.IO;
using System.Drawing;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using Xunit;

namespace SOLVIZA.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void SwitchingTheLanguageChangesTheStrings()
        {
            // The file holds only the Language string, so only that key is checked in German.
            File.WriteAllText(Path.Combine(StringsManager.LangRootPath, "de-DE.xml"),
                "<Language LangName=\"de-DE\" EnglishName=\"German\" NativeName=\"Deutsch\" IsSystematic=\"true\">" +
                "<String Name=\"Language\">Sprache</String></Language>");

            StringsManager.SetCurrentLanguage("en-US");
            Assert.Equal("Language", StringsManager.GetString("Language"));
            Assert.Equal("Ask to delete all items", StringsManager.GetString("AskToDeleteAllItems"));

            StringsManager.SetCurrentLanguage("de-DE");
            Assert.Equal("Sprache", StringsManager.GetString("Language"));
            Assert.Equal("Deutsch", StringsManager.LoadStringResourceInfo("de-DE").NativeName);

            StringsManager.SetCurrentLanguage("en-US");
            // Switching back to en-US must restore the English resource as the current one.
            Assert.Equal("English", StringsManager.GetCurrentStringResource().EnglishName);
        }

        [Fact]
        public void ChoosingAThemeByNameGivesItsColours()
        {
            // The name is set on ThemeResourceManager, and the theme is read through
            // ThemesManager.Theme, so both read the same current theme name.
            ThemeResourceManager.CurrentThemeName = "Dark";
            Assert.IsType<DarkTheme>(ThemesManager.Theme);
            ThemeResource theme = ThemesManager.Theme;
            Assert.Equal(Color.FromArgb(16, 19, 23).ToArgb(), theme.BackColor.ToArgb());
            Assert.Equal(Color.FromArgb(0, 102, 255).ToArgb(), theme.RadioItemActivedBackColor.ToArgb());

            ThemeResourceManager.CurrentThemeName = "Light";
            theme = ThemesManager.Theme;
            Assert.Equal("Light", ThemeResourceManager.CurrentThemeName);
            Assert.Equal(Color.FromArgb(25, 28, 36).ToArgb(), theme.ForeColor.ToArgb());
            Assert.Equal(Color.FromArgb(35, 27, 198).ToArgb(), theme.MainFormControlButtonFocusedBackClr.ToArgb());
        }
    }
}
