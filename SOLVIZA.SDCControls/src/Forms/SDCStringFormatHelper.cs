/*
 * Prepares text for display by turning each tab into four spaces and each "\n" into "\r\n".
 */
using System;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCStringFormatHelper
    {
        public static String ConvertEscapeCharacter(string input)
        {
            String retValue = input;
            retValue = retValue.Replace("\t","    ");
            // An input that already holds "\r\n" comes out as "\r\r\n".
            retValue = retValue.Replace("\n", "\r\n");
            return retValue;
        }
    }
}
