using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SOLVIZA.Resources.Themes
{
    /// <summary>
    /// The current theme, chosen by name among the themes of this assembly ("Light", "Dark"), and
    /// the images of a theme's assembly.
    /// </summary>
    public static class ThemeResourceManager
    {
        private static ThemeResource currentThemeResource = ThemeResource.Empty;

        public static ThemeResource CurrentThemeResource
        {
            get { return currentThemeResource; }
            set { currentThemeResource = value ?? ThemeResource.Empty; }
        }

        /// <summary>
        /// The name of the current theme; setting it makes the theme of that name current, and an
        /// unknown name leaves the current theme as it is.
        /// </summary>
        public static string CurrentThemeName
        {
            get { return currentThemeResource.Name; }
            set
            {
                Type type = typeof(ThemeResource).Assembly.GetTypes()
                    .Where(t => t.IsSubclassOf(typeof(ThemeResource)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    .FirstOrDefault(t => string.Equals(((ThemeResource)Activator.CreateInstance(t)).Name, value, StringComparison.OrdinalIgnoreCase));
                if (type != null)
                    CurrentThemeResource = (ThemeResource)Activator.CreateInstance(type);
            }
        }

        public static Image GetImage(string imageName)
        {
            return GetImage(currentThemeResource.Assembly, imageName);
        }

        /// <summary>
        /// The image embedded in the assembly under that name; the images are not shipped, so a
        /// name that none has gets a blank placeholder.
        /// </summary>
        public static Image GetImage(Assembly assembly, string imageName)
        {
            string resource = assembly == null || string.IsNullOrEmpty(imageName) ? null
                : assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(imageName, StringComparison.OrdinalIgnoreCase));
            if (resource != null)
            {
                using (Stream stream = assembly.GetManifestResourceStream(resource))
                    return new Bitmap(stream);
            }
            return Placeholder(64, 64);
        }

        /// <summary>A blank, transparent image of the given size.</summary>
        public static Image Placeholder(int width, int height)
        {
            return new Bitmap(width, height);
        }
    }
}
