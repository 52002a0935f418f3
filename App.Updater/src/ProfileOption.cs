/*
 * Holds one INI setting to write during an update: the file in Path, the Section and Key, and the
 * Value. UpdateEntity.UpdateProfiles skips an entry with an empty Section or Key or a null Value,
 * and skips it when its SNListName list rules out the device serial number. With OverWrite false,
 * it only fills a key that is empty in a file that already exists.
 */
namespace App.Updater
{
    public struct ProfileOption
    {
        private string _Path;
        private string _Section;
        private string _Key;
        private string _Value;
        /// <summary>
        /// When true, the value is written even if the file is missing or the key already holds a
        /// value.
        /// </summary>
        private bool _OverWrite;
        private string _SNListName;
        private string _Category;

        public string Path
        {
            get
            {
                return this._Path;
            }
            set
            {
                this._Path = value;
            }
        }

        public string Section
        {
            get
            {
                return this._Section;
            }
            set
            {
                this._Section = value;
            }
        }

        public string Key
        {
            get
            {
                return this._Key;
            }
            set
            {
                this._Key = value;
            }
        }

        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                this._Value = value;
            }
        }

        public bool OverWrite
        {
            get
            {
                return this._OverWrite;
            }
            set
            {
                this._OverWrite = value;
            }
        }

        public string SNListName
        {
            get
            {
                return this._SNListName;
            }
            set
            {
                this._SNListName = value;
            }
        }

        public string Category
        {
            get
            {
                return this._Category;
            }
            set
            {
                this._Category = value;
            }
        }
    }
}
