/*
 * A mutable value type that groups a path, a FileOptionMode, an SN list name and a category, with
 * no checks. Assignment copies the struct, so changing a copy leaves the original unchanged.
 */
using System.IO;

namespace App.Updater
{
    public struct FileOption
    {
        private string _Path;
        private FileOptionMode _Mode;
        private string _SNListName;
        private string _Category;

        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }
        public FileOptionMode Mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }
        public string SNListName
        {
            get { return _SNListName; }
            set { _SNListName = value; }
        }
        public string Category
        {
            get { return _Category; }
            set { _Category = value; }
        }
    }
}
