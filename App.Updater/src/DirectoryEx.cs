/*
 * Copies a directory tree recursively into a destination, creating destination folders as needed
 * and overwriting existing files, including read-only ones.
 */
using System.IO;

namespace App.Updater
{
    /// <summary>
    /// 操作目录的通用静态类
    /// </summary>
    public class DirectoryEx
    {
        /// <summary>
        /// 拷贝目录及其子目录和文件
        /// </summary>
        /// <param name="sourcePath">源目录绝对路径</param>
        /// <param name="destPath">目标目录绝对路径</param>
        public static void Copy(string sourcePath, string destPath)
        {
            // Ensures a trailing separator so that destPath + file name forms a path inside the
            // folder. For example, "out" becomes "out" plus the separator, then "out/a.txt".
            if (!(destPath[destPath.Length - 1] == Path.DirectorySeparatorChar))
            {
                destPath += Path.DirectorySeparatorChar;
            }
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }
            string[] fileList = Directory.GetFileSystemEntries(sourcePath);
            foreach (string file in fileList)
            {
                // Subdirectories recurse into a destination subfolder with the same name.
                if (Directory.Exists(file))
                {
                    Copy(file, destPath + Path.GetFileName(file));
                }
                else
                {
                    try
                    {
                        FileInfo targetfile = new FileInfo(destPath + Path.GetFileName(file));
                        // File.Copy with overwrite fails on a read-only target, so that flag is
                        // cleared first.
                        if (targetfile.Exists && (targetfile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            targetfile.Attributes &= ~FileAttributes.ReadOnly;
                        }
                        File.Copy(file, destPath + Path.GetFileName(file), true);
                    }
                    catch
                    {
                        // Rethrows, so the first failing file ends the whole copy; files already
                        // copied stay in place.
                        throw;
                    }
                }
            }
        }
    }
}
