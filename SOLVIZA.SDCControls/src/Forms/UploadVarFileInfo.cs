/*
 * Describes an upload variable file by name, type, time, ddInfo and notes, all strings.
 */
using System.Windows.Forms;


namespace SOLVIZA.SDCControls.Forms
{
    public class UploadVarFileInfo
    {
        public string name;
        public string type;
        public string time;
        public string ddInfo;
        public string notes;

        public UploadVarFileInfo(string name, string type, string time, string ddInfo, string notes)
        {
            this.name = name;
            this.type = type;
            this.time = time;
            this.ddInfo = ddInfo;
            this.notes = notes;
        }
        /// <summary>
        /// Every field starts as an empty string, so IsEmpty stays true until name, type and ddInfo
        /// are set.
        /// </summary>
        public UploadVarFileInfo()
        {
            this.name = string.Empty;
            this.type = string.Empty;
            this.time = string.Empty;
            this.ddInfo = string.Empty;
            this.notes = string.Empty;
        }

        /// <summary>
        /// Time and notes are not checked. For example, a file with a name and a type but no ddInfo
        /// counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            if (string.IsNullOrEmpty(this.name)
                || string.IsNullOrEmpty(this.type)
                || string.IsNullOrEmpty(this.ddInfo)
                )
                return true;
            else
                return false;
        }

        public void SetType(string type)
        {
            this.type = type;
        }
    }
}
