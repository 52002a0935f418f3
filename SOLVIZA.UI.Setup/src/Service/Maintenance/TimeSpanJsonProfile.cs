/*
 * Stores a list of values as JSON, one file per period: a base name plus a year, month or day
 * stamp picks the file. Add and Delete build that path and call LoadProfile to read the list,
 * creating an empty folder and file when missing. They then change the list in memory and call
 * SaveProfile to overwrite the whole file. Nothing is cached between calls, so every Add or Delete
 * reads and rewrites the file, and most failures come back as false rather than as exceptions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    public class TimeSpanJsonProfile<T>
    {

        public List<T> Data
        {
            get { return _data; }
            set { _data = value; }
        }
        private List<T> _data = new List<T>();
        public TimeSpanJsonProfile()
        {
        }

        /// <summary>
        /// Repairs a profile whose Data deserialized as null by putting an empty list in its place
        /// and writing the repaired profile back at once, so later loads see an empty list instead
        /// of null.
        /// </summary>
        private void Check(string filePath)
        {
            bool isUnchanged = true;
            if (this.Data == null)
            {
                Data = new List<T>();
                isUnchanged = false;
            }
            if (!isUnchanged)
            {
                TimeSpanJsonProfile<T>.SaveProfile(filePath, this);
            }
        }

        /// <summary>
        /// Builds "name_stamp.json": Year gives "name_yyyy.json", Month "name_yyyy-MM.json", Day
        /// "name_yyyy-MM-dd.json"; any other PeriodType leaves the stamp empty, giving
        /// "name_.json".
        /// </summary>
        private static string GetFileNameByDateTime(string fileName, PeriodType periodType, DateTime date)
        {
            string addStr = string.Empty;
            switch (periodType)
            {
                case PeriodType.Year:
                    addStr = date.ToString("yyyy");
                    break;
                case PeriodType.Month:
                    addStr = date.ToString("yyyy-MM");
                    break;
                case PeriodType.Day:
                    addStr = date.ToString("yyyy-MM-dd");
                    break;
            }
            return string.Format("{0}_{1}.json", fileName, addStr);
        }

        public static bool LoadProfile(String filePath, out TimeSpanJsonProfile<T> jsonProfile)
        {

            // Starts with an empty profile so callers get a usable list when the file has to be
            // created; if reading throws, false is returned but the out value is still this empty
            // instance.
            jsonProfile = new TimeSpanJsonProfile<T>();

            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    // A file sitting where the folder should be is deleted so that the folder can
                    // be created in its place.
                    var path = System.IO.Path.GetDirectoryName(filePath);
                    if (System.IO.File.Exists(path))
                        System.IO.File.Delete(path);
                    if (!System.IO.Directory.Exists(path))
                        System.IO.Directory.CreateDirectory(path);
                    System.IO.File.Create(filePath).Close();
                    // Writes the empty profile so the new file holds JSON instead of zero bytes,
                    // and reports success with an empty list.
                    TimeSpanJsonProfile<T>.SaveProfile(filePath, jsonProfile);
                    return true;
                }

                JsonSerializerSettings setting = new JsonSerializerSettings();

                // Reading uses no type-name handling, while SaveProfile writes with
                // TypeNameHandling.All.
                setting.TypeNameHandling = TypeNameHandling.None;

                System.IO.StreamReader sr = new System.IO.StreamReader(filePath, System.Text.Encoding.UTF8);
                String mystr = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                jsonProfile = JsonConvert.DeserializeObject(mystr, typeof(TimeSpanJsonProfile<T>), setting) as TimeSpanJsonProfile<T>;
                if (jsonProfile != null)
                {
                    jsonProfile.Check(filePath);
                }
                // A null deserialization result returns false and leaves the out value null.
                return (jsonProfile != null);

            }
            catch (Exception)
            {
                return false;
            }
        }


        public static bool SaveProfile(String filePath, TimeSpanJsonProfile<T> jsonProfile)
        {

            // The file is created outside the try block, so an error here, such as a missing
            // folder, is thrown to the caller instead of returning false.
            if (!System.IO.File.Exists(filePath))
                System.IO.File.Create(filePath).Close();

            try
            {

                // The false argument means overwrite: the whole file is replaced by the serialized
                // profile.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath, false, System.Text.Encoding.UTF8);

                JsonSerializerSettings setting = new JsonSerializerSettings();
                setting.TypeNameHandling = TypeNameHandling.All;

                string mystr = JsonConvert.SerializeObject(jsonProfile, Formatting.Indented, setting);

                sw.Write(mystr);

                sw.Flush();
                sw.Close();

                return true;

            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// The path is the folder and the period file name joined with '/'; if the file cannot be
        /// loaded, nothing is added and false is returned.
        /// </summary>
        public static bool Add(T value, string folder, string fileName, PeriodType periodType, DateTime time)
        {
            string filePath = string.Format("{0}/{1}", folder, TimeSpanJsonProfile<T>.GetFileNameByDateTime(fileName, periodType, time));
            TimeSpanJsonProfile<T> jsonProfile;
            if (TimeSpanJsonProfile<T>.LoadProfile(filePath, out jsonProfile))
            {
                jsonProfile.Data.Add(value);
                return TimeSpanJsonProfile<T>.SaveProfile(filePath, jsonProfile);
            }
            return false;
        }

        public static bool Delete(T value, String folder, string fileName, PeriodType periodType, DateTime time)
        {
            String filePath = string.Format("{0}/{1}", folder, TimeSpanJsonProfile<T>.GetFileNameByDateTime(fileName, periodType, time));
            TimeSpanJsonProfile<T> jsonProfile;
            if (TimeSpanJsonProfile<T>.LoadProfile(filePath, out jsonProfile))
            {
                // Items match by their ToString() text, not by equality; only the first match is
                // removed, and the file is saved even when nothing matched.
                int idx = jsonProfile.Data.FindIndex(t => t.ToString() == value.ToString());
                if (idx >= 0)
                    jsonProfile.Data.RemoveAt(idx);
                return TimeSpanJsonProfile<T>.SaveProfile(filePath, jsonProfile);
            }
            return false;
        }
    }
}
