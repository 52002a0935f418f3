/*
 * Builds an in-memory index of a DD library folder and answers lookups from it. The folder holds
 * factory folders, each holding model folders, each holding .fm8/.fm6 files. The lazily created
 * singleton's constructor runs the whole scan, so anything added on disk later is not seen.
 * Factory codes come from folder names ending in six hex digits, and for each model only one file
 * per two-character name prefix is kept. Lookups uppercase their keys to match the uppercased
 * index and return copies, so callers can change the lists without touching the cache.
 */
using SOLVIZA.SDCControls.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using XmasCE.IO.Log;

namespace SOLVIZA.SDC.UI
{
    public class DDFacModelUtils
    {
        /// <summary>
        /// Double-checked locking on obj lets the scan in init run only once, even when several
        /// threads ask for the instance at the same time.
        /// </summary>
        public static DDFacModelUtils Entity
        {
            get
            {
                if (_entity == null)
                {
                    lock (obj)
                    {
                        if (_entity == null)
                        {
                            _entity = new DDFacModelUtils();
                        }
                    }
                }
                return _entity;
            }
        }

        /// <summary>
        /// Factory folder names in their on-disk case, after filtering; a factory with no model
        /// folders stays here but gets no dictionary entry.
        /// </summary>
        List<string> facList = null;
        /// <summary>
        /// Maps an uppercased factory code to its model folder names sorted by name; models with no
        /// matching files are still listed.
        /// </summary>
        Dictionary<string, List<string>> ModelsOfFacDic = null;
        /// <summary>
        /// Key is "FACTORY-MODEL" uppercased, e.g. factory "00a1b2" with model "m1" gives
        /// "00A1B2-M1"; only models with at least one selected file get an entry.
        /// </summary>
        Dictionary<string, List<FileInfo>> DDListofPath = null;

        private DDFacModelUtils()
        {
            init();
        }
        private void init()
        {
            // Both dictionaries exist before the early return below, so lookups on a missing or
            // empty library return empty lists.
            ModelsOfFacDic = new Dictionary<string, List<string>>();
            DDListofPath = new Dictionary<string, List<FileInfo>>();

            facList = getDirFiles(SDCUploadVarMenuSupport.ddLibraryFolderPath);

            if (facList == null || facList.Count == 0)
            {
                LogHelper.WriteDebug(GetType(), "get dd fileList err! ");
                return;
            }
            LogHelper.WriteDebug(GetType(), "fileList count: " + facList.Count.ToString());

            // These two exact, case-sensitive names are dropped here because the hex filter below
            // would keep them.
            if (facList.Contains("000000"))
                facList.Remove("000000");

            if (facList.Contains("0000f9"))
                facList.Remove("0000f9");

            // Anchored only at the end, so any name whose last six characters are hex digits
            // passes, including one longer than six characters.
            Regex hexDigitPattern = new Regex(@"[0-9A-Fa-f]{6}$", RegexOptions.Compiled);
            facList = facList.Where(path => hexDigitPattern.IsMatch(Path.GetFileName(path))).ToList();

            LogHelper.WriteDebug(GetType(), "ddFacList count: " + facList.Count.ToString());

            for (int i = 0; i < facList.Count; i++)
            {
                string ddFacPath = Path.Combine(SDCUploadVarMenuSupport.ddLibraryFolderPath, facList[i]);
                List<string> modelStrList = getDirFiles(ddFacPath);
                List<string> filteredDir = (from j in modelStrList orderby j select j).ToList();

                if (filteredDir == null || filteredDir.Count == 0)
                    continue;

                var tempDDfacListCount = facList.ElementAt(i);
                var factoryListKey = tempDDfacListCount.ToUpper();

                // Keys are uppercased, so if two folder names differ only in case, the first one
                // seen wins.
                if (!ModelsOfFacDic.ContainsKey(factoryListKey))
                    ModelsOfFacDic.Add(factoryListKey, filteredDir);


                for (int j = 0; j < filteredDir.Count; j++)
                {
                    string ddModelPath = Path.Combine(ddFacPath, filteredDir[j]);

                    List<FileInfo> ddFilteredFiles = FilterAndSortDDFiles(ddModelPath);

                    string tempDicKey = string.Format("{0}-{1}", facList[i], filteredDir[j]).ToUpper();

                    // An empty result or a case-only duplicate key leaves the model out of
                    // DDListofPath, and GetDDList then returns an empty list for it.
                    if (ddFilteredFiles.Count > 0 && !DDListofPath.ContainsKey(tempDicKey))
                        DDListofPath.Add(tempDicKey, ddFilteredFiles);

                }

            }

            LogHelper.WriteDebug(GetType(), string.Format("ModelsOfFacDic:{0},DDFileList:{1}", ModelsOfFacDic.Count, DDListofPath.Count));
        }

        public List<string> GetFacList()
        {
            return new List<string>(facList);
        }

        public List<string> GetModelsList(string facCode)
        {
            List<string> modelsList = null;

            try
            {
                // A null facCode throws here; it is logged and the caller still gets an empty
                // list.
                ModelsOfFacDic.TryGetValue(facCode.ToUpper(), out modelsList);
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(GetType(), string.Format("GetModelsList:{0}\r\n{1}  ", ex.Message, ex.StackTrace) + facCode);
                return new List<string>(modelsList ?? new List<string>());
            }
            return new List<string>(modelsList ?? new List<string>());

        }
        public List<FileInfo> GetDDList(string facCode, string model)
        {
            List<FileInfo> ddFilesList = null;
            try
            {
                // Builds the key the same way as init, so facCode and model match in any case.
                DDListofPath.TryGetValue(string.Format("{0}-{1}", facCode, model).ToUpper(), out ddFilesList);
            }
            catch (Exception ex)
            {
                LogHelper.WriteDebug(GetType(), string.Format("GetDDList:{0}\r\n{1}  ", ex.Message, ex.StackTrace) + facCode + model);
                return new List<FileInfo>(ddFilesList ?? new List<FileInfo>());
            }
            return new List<FileInfo>(ddFilesList ?? new List<FileInfo>());

        }

        public void test()
        {
        }
        string getCode(string rawStr)
        {
            if (rawStr.LastIndexOf("0x") != -1)
                return rawStr.Substring(rawStr.LastIndexOf("0x") + 2).Trim(new char[] { ')' });
            return rawStr;
        }
        /// <summary>
        /// Returns the names of immediate subfolders, not files, by cutting the parent path and the
        /// one separator after it off each full path.
        /// </summary>
        private List<String> getDirFiles(String path)
        {
            if (!Directory.Exists(path))
            {
                return new List<string>();
            }
            else
            {
                try
                {
                    return (from i in Directory.GetDirectories(path) select i.Substring(path.Length + 1)).ToList();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteInfo(typeof(DDFacModelUtils), "getDirFiles: " + ex.Message + ex.StackTrace);
                }

            }
            // A missing folder, or one that can't be listed, gives an empty list.
            return new List<string>();
        }
        private List<FileInfo> FilterAndSortDDFiles(string directoryPath)
        {
            List<FileInfo> sortedFilteredList = new List<FileInfo>();
            try
            {
                // The extension match ignores case, so ".FM8" counts the same as ".fm8".
                var filteredFiles = from f in new DirectoryInfo(directoryPath).GetFiles()
                                    where f.Extension.Equals(".fm8", StringComparison.OrdinalIgnoreCase) || f.Extension.Equals(".fm6", StringComparison.OrdinalIgnoreCase)
                                    select f;

                // Groups by the first two characters of the name, e.g. "0102.fm6" falls in group
                // "01".
                var groupedFiles = filteredFiles.GroupBy(f => Path.GetFileNameWithoutExtension(f.Name).Substring(0, 2));

                // LINQ ordering is stable, so the second sort decides first (extension digit, 8
                // before 6) and ties keep the higher hex version first. Example: "0102.fm6",
                // "0103.fm6" and "0101.fm8" give "0101.fm8", although its version 0x01 is the
                // lowest.
                sortedFilteredList = groupedFiles.Select(group => group.OrderByDescending(f => ExtractVersionNumber(f.Name)).OrderByDescending(f => int.Parse(f.Extension.Substring(3))).First()).ToList();
            }
            catch (Exception ex)
            {
                // A name shorter than two characters, or one without hex at positions 2–3, throws
                // during ToList; the list stays empty, so that model gets no files at all.
                LogHelper.WriteInfo(typeof(DDFacModelUtils), "FilterAndSortDDFiles: " + ex.Message + ex.StackTrace);

            }
            return sortedFilteredList;
        }
        /// <summary>
        /// Reads characters 2 and 3 of the file name as hex, e.g. "01A3.fm8" gives 0xA3 = 163.
        /// </summary>
        int ExtractVersionNumber(string fileName)
        {
            string versionStr = fileName.Substring(2, 2);
            return int.Parse(versionStr, System.Globalization.NumberStyles.HexNumber);
        }


        private static object obj = new object();
        private static DDFacModelUtils _entity = null;

    }
}
