/*
 * Checks a file name: after trimming, it is valid only if it is non-empty and contains none of the
 * nine characters in InvalidFileNameChars. For example, "a:b" fails and " report " passes.
 */
using System;


namespace SOLVIZA.SDCControls.Forms
{
    public class FileNameValidator
    {
        private static readonly char[] InvalidFileNameChars = new char[]{
		'\\', '/', ':', '*', '?', '"', '<', '>', '|'
		};
        public static bool IsValidFileName(string fileName)
        {
            // Trim runs before the emptiness check, so a null name throws NullReferenceException.
            fileName = fileName.Trim();
            if (string.IsNullOrEmpty(fileName))
            {
                return false;
            }

            bool isValidFileName = false;

            // reject names containing InvalidFileNameChars
            if (fileName.IndexOfAny(InvalidFileNameChars) >= 0)
                isValidFileName = true;

            if (isValidFileName)
            {
                return false;
            }
            else
                return true;
        }
    }
}
