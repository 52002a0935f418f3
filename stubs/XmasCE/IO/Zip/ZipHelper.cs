// Stand-in for the outside framework's XmasCE.IO.Zip.ZipHelper: unpacks a zip archive (an update
// or service pack, with or without its password) into a folder, over SharpZipLib.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace XmasCE.IO.Zip
{
    public delegate void UpdateProgressEventHandler(long progress);

    public class ZipHelper
    {
        /// <summary>Raised while unpacking, with the count of bytes unpacked so far.</summary>
        public event UpdateProgressEventHandler UpdateProgressEvent;

        /// <summary>Unpacks the archive into the folder; false where it can't be read or the password is wrong.</summary>
        public bool Extract(string zipFile, string password, string targetDirectory)
        {
            try
            {
                using (ZipFile zip = new ZipFile(zipFile))
                {
                    zip.Password = string.IsNullOrEmpty(password) ? null : password;
                    long done = 0;
                    byte[] buffer = new byte[4096];
                    foreach (ZipEntry entry in zip)
                    {
                        string path = Path.Combine(targetDirectory, entry.Name);
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (Stream input = zip.GetInputStream(entry))
                        using (FileStream output = File.Create(path))
                        {
                            int n;
                            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                output.Write(buffer, 0, n);
                                done += n;
                                UpdateProgressEventHandler handler = UpdateProgressEvent;
                                if (handler != null)
                                    handler(done);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ZipException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return false;
            }
        }

        public bool Unzip(string zipFile, string targetDirectory)
        {
            return Extract(zipFile, null, targetDirectory);
        }
    }
}
