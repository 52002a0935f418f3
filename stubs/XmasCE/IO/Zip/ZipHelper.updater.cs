// Stand-in for the outside framework's XmasCE.IO.Zip.ZipHelper (the members 007 App.Updater calls):
// extracts a password-protected zip package with SharpZipLib.
using System;
using ICSharpCode.SharpZipLib.Zip;

namespace XmasCE.IO.Zip
{
    public partial class ZipHelper
    {
        /// <summary>Extracts every entry of the package into targetDir; false where it can't be read.</summary>
        public bool Extract(string fileName, string password, string targetDir)
        {
            try
            {
                new FastZip { Password = password }.ExtractZip(fileName, targetDir, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
