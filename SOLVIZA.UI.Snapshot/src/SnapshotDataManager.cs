/*
 * Exposes snapshot results on the SD card through IDataView: fixed display properties, a dialog,
 * and file-based counting, reading and deletion. The result count is the number of files in the
 * snapshots folder, and that count bounds the positions read from the headers folder listing. A
 * result is addressed by a base name shared by its .png picture and its .json header.
 */
using SOLVIZA.Core;
using SOLVIZA.Core.DataManager;
using SOLVIZA.Resources;
using System.Collections.Generic;
using SOLVIZA.Core.Snapshot;
using XmasCE.IO.Log;
using System;
using System.Drawing;
using System.IO;

namespace SOLVIZA.UI.Snapshot
{
    /// <summary>
    /// 照相管理器
    /// </summary>
    public class SnapshotDataManager : IDataView
    {
        #region IDataView

        public bool DMVisible
        {
            get { return true; }
        }

        public string DMName
        {
            get { return StringsManager.GetString("Snapshot"); }
        }

        public Image DMImage
        {
            get { return ImagesManager.Setup.File; }
        }

        public Image DMActiveImage
        {
            get { return ImagesManager.Setup.File_Active; }
        }

        public int DM_Max
        {
            get { return Entity.Max; }
        }

        /// <summary>
        /// The setter stores any value without range checks.
        /// </summary>
        private int _index = 0;

        public int DMIndex
        {
            get
            {
                return _index;
            }
            set { _index = value; }
        }

        public void DMShow()
        {
            // The using block disposes the form once the modal dialog closes.
            using (SnapshotMgrForm f = new SnapshotMgrForm())
            {
                f.ShowDialog();
            }
        }

        public int GetResultCount()
        {
            // The count is 0 when the SD card folder is missing or when listing the snapshots
            // folder throws, in which case the message is logged.
            if (Directory.Exists(FilePath.SDCard))
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(FilePath.Snapshots);
                    var files=dir.GetFiles();
                    return files.Length;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteInfo(typeof(int), ex.Message);
                    return 0;
                }

            }
            else
                return 0;
        }

        public List<string> GetResultInfos(int start, int count)
        {
            int n = GetResultCount();
            // A start equal to the count still passes and yields an empty list, while a larger
            // start returns null.
            if (start > n)
                return null;
            List<string> heads;

            if (Directory.Exists(FilePath.SDCard))
            {

                heads = new List<string>();
                DirectoryInfo dir = new DirectoryInfo(FilePath.SnapshotHeaders);
                var files = dir.GetFiles();
                string head = string.Empty;
                // Every pass uses up one of count, but only in-range positions are read. For
                // example, with 5 snapshots, start 3 and count 4, files 3 and 4 are read and the
                // last two passes add nothing, so 2 entries are returned.
                while (count > 0)
                {
                    if (start < n)
                    {
                        FileInfo info = files[start];
                        start++;
                        StreamReader sr = new StreamReader(info.FullName);
                        heads.Add(sr.ReadToEnd());
                        sr.Close();
                    }
                    count--;
                }
            }
            else
            {
                return null;
            }
            return heads;
        }

        public bool DeleteResult(string name)
        {
            try
            {
                string picFile = FilePath.Snapshots + @"/" + name + ".png";
                string headFile = FilePath.SnapshotHeaders + @"/" + name + ".json";
                // Missing files are skipped, so the result is true even when neither file existed.
                if (File.Exists(picFile))
                    File.Delete(picFile);
                if (File.Exists(headFile))
                    File.Delete(headFile);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(typeof(int), ex.Message);
                return false;
            }

        }

        public bool DeleteAllResult()
        {
            try
            {
                // The recursive delete removes only the snapshots folder and leaves the headers
                // folder as it is.
                if (Directory.Exists(FilePath.Snapshots))
                    Directory.Delete(FilePath.Snapshots,true);

                // Once the folder is gone, the count reads 0.
                return GetResultCount() == 0;
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(typeof(int), ex.Message);
                return false;
            }
        }

        public string ProgressText
        {
            get { return ""; }
        }
        #endregion

    }
}
