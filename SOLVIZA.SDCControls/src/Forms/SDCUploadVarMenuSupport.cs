/*
 * Saves and reloads snapshots of a device menu's variable values as delimited text files in a
 * single upload folder. Each file holds a five-field metadata line (name, type, time, dd info,
 * notes), then a column-title line, then one row per variable. The save methods walk a menu's
 * DrawList, refresh each variable item, and collect its label, type, size, value, unit and
 * read/write command numbers before writing. The load methods skip the title line and return rows
 * either as raw string arrays or as parsed UploadVarDataInfo objects, while the listing methods
 * read only the metadata line. The file-name builders create the folder when it is missing, so a
 * path passed to the public SaveDataToFile should come from one of them, because that method does
 * not create the folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SDCModule;
using SDCModule.SDCDrawClass;
using SOLVIZA.Core;
using XmasCE.IO.Log;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// Stateless static helpers; every member works on the shared upload folder and the shared
    /// field delimiter, so files written by one method can be read back by the others.
    /// </summary>
    public class SDCUploadVarMenuSupport
    {
        /// <summary>
        /// Built from FilePath.SDCard when the type is initialized. ddLibraryListPath is derived
        /// from this value once, at the same time, so changing this field later does not update the
        /// list path.
        /// </summary>
        public static string ddLibraryFolderPath = FilePath.SDCard + "/HCF/DDL/Library";
        public static string ddLibraryListPath = ddLibraryFolderPath + "/DDList/DDList.csv";
        /// <summary>
        /// A relative path, so it resolves against the process's current directory. Every listing,
        /// naming and loading method in this class uses this one folder.
        /// </summary>
        private static string uploadFolderPath = "FlashDisk/SOLVIZA/userdata/hartUploadFile";
        /// <summary>
        /// Used both as the extension in built file names and, prefixed with "*", as the search
        /// pattern when listing files.
        /// </summary>
        private static string fileFormat = ".csv";
        /// <summary>
        /// Joins fields on write and is passed to Regex.Split as a pattern on read. It has no regex
        /// metacharacters, so it matches literally: "a,_b,_c" splits into three fields.
        /// </summary>
        private static string dataDelimiter = ",_";

        /// <summary>
        /// Maps the metadata parsed from each .csv file's first line to that file's full path, so a
        /// caller can reopen a file from the key it picked. Returns null when the folder is missing
        /// or holds no .csv files, and an empty dictionary when files exist but none has a
        /// five-field first line.
        /// </summary>
        public static Dictionary<UploadVarFileInfo, string> GetUploadFileInfoList()
        {
            DirectoryInfo uploadDir = new DirectoryInfo(uploadFolderPath);
            if (!uploadDir.Exists)
            {
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadFolderPath not Exists:" + uploadFolderPath);
                return null;
            }
            // With fileFormat ".csv" this gives "*.csv", so only files with that extension are
            // considered.
            string filter = "*" + fileFormat;
            FileInfo[] files = uploadDir.GetFiles(filter);
            if (files.Length > 0)
            {
                Dictionary<UploadVarFileInfo, string> uploadVarFileInfoList = new Dictionary<UploadVarFileInfo, string>();
                foreach (FileInfo fileInfo in files)
                {
                    string fileName = fileInfo.Name;
                    string fullName = fileInfo.FullName;
                    // Re-checks each listed file because it can be removed between the directory
                    // scan and this read. A file that is gone is logged and skipped rather than
                    // throwing.
                    if (!File.Exists(fullName))
                    {
                        LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFile not exist: " + fullName);
                        continue;
                    }
                    UploadVarFileInfo uploadVarFileInfo = new UploadVarFileInfo();
                    using (StreamReader fileReader = new StreamReader(fullName))
                    {
                        string firstFileline = fileReader.ReadLine();
                        // ReadLine returns null for an empty file, and the ?? turns that into "",
                        // which splits into one element. That file then fails the five-field check
                        // and is left out.
                        string[] fileInfoArray = Regex.Split(firstFileline ?? string.Empty, dataDelimiter);
                        // Extra fields past the fifth are ignored, and a short first line drops
                        // the file from the result with no log entry.
                        if (fileInfoArray.Length >= 5)
                        {
                            uploadVarFileInfo.name = fileInfoArray[0];
                            uploadVarFileInfo.type = fileInfoArray[1];
                            uploadVarFileInfo.time = fileInfoArray[2];
                            uploadVarFileInfo.ddInfo = fileInfoArray[3];
                            uploadVarFileInfo.notes = fileInfoArray[4];
                            uploadVarFileInfoList.Add(uploadVarFileInfo, fullName);
                        }
                    }
                }
                return uploadVarFileInfoList;
            }
            return null;
        }

        /// <summary>
        /// Builds "&lt;folder&gt;/&lt;name&gt;-&lt;ddInfo&gt;.csv" from the metadata and creates
        /// the folder first if needed. Example: name "P1" and ddInfo "26_34_03" give
        /// ".../P1-26_34_03.csv".
        /// </summary>
        public static string GetUploadVarFileName(UploadVarFileInfo uploadVarFileInfo)
        {
            if (!Directory.Exists(uploadFolderPath))
            {
                Directory.CreateDirectory(uploadFolderPath);
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "new Folder:" + uploadFolderPath);
            }
            return uploadFolderPath + "/" + uploadVarFileInfo.name + "-" + uploadVarFileInfo.ddInfo + fileFormat;
        }

        /// <summary>
        /// Reads only the first line. Returns null when the file does not exist or that line has
        /// fewer than five fields.
        /// </summary>
        public static UploadVarFileInfo GetUploadVarFileInfoByFileName(string path)
        {
            // Unlike GetUploadFileInfoList, this method writes no log entry for a missing file; it
            // only returns null.
            if (File.Exists(path))
            {
                UploadVarFileInfo uploadVarFileInfo = new UploadVarFileInfo();
                using (StreamReader fileReader = new StreamReader(path))
                {
                    string firstFileline = fileReader.ReadLine();
                    string[] fileInfoArray = Regex.Split(firstFileline ?? string.Empty, dataDelimiter);
                    // The metadata is logged only when all five fields are present, and the check
                    // below then rejects any shorter line.
                    if (fileInfoArray.Length >= 5)
                        LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFileInfo name:" + fileInfoArray[0] + " type:" +
                                    fileInfoArray[1] + " time:" + fileInfoArray[2] + " dd:" + fileInfoArray[3] + " notes:" + fileInfoArray[4]);
                    if (fileInfoArray.Length < 5)
                        return null;
                    uploadVarFileInfo.name = fileInfoArray[0];
                    uploadVarFileInfo.type = fileInfoArray[1];
                    uploadVarFileInfo.time = fileInfoArray[2];
                    uploadVarFileInfo.ddInfo = fileInfoArray[3];
                    uploadVarFileInfo.notes = fileInfoArray[4];
                    return uploadVarFileInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Always returns a list and never null: it is empty when the folder is missing, when it
        /// holds no .csv files, or when no file has a valid metadata line. It reads headers through
        /// GetUploadVarFileInfoByFileName, so the paths are not returned.
        /// </summary>
        public static List<UploadVarFileInfo> GetAllUploadFiles()
        {
            List<UploadVarFileInfo> uploadVarFileInfoList = new List<UploadVarFileInfo>();
            if (!Directory.Exists(uploadFolderPath))
            {
                return uploadVarFileInfoList;
            }
            string[] files = Directory.GetFiles(uploadFolderPath, "*" + fileFormat);
            if (files != null && files.Count() > 0)
            {
                for (int i = 0; i < files.Count(); i++)
                {
                    // A null result means the file vanished or its first line was short; either
                    // way the file is skipped.
                    UploadVarFileInfo uploadVarFileInfo = GetUploadVarFileInfoByFileName(files[i]);
                    if (uploadVarFileInfo != null)
                    {
                        uploadVarFileInfoList.Add(uploadVarFileInfo);
                    }
                }
            }
            return uploadVarFileInfoList;
        }

        /// <summary>
        /// Names the file after the device identity instead of the user metadata, and creates the
        /// folder first if needed.
        /// </summary>
        public static string GetUploadVarFileName(DeviceIdentity deviceID)
        {
            if (!Directory.Exists(uploadFolderPath))
            {
                Directory.CreateDirectory(uploadFolderPath);
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "new Folder:" + uploadFolderPath);
            }
            int type = deviceID.wDeviceType;
            if (deviceID.cUniversalRev < 7 && deviceID.wDeviceType > 255) type &= 0xff; // mask to single byte for rev 5 and 6 codes
            // Manufacturer is padded to six hex digits, type to four, and device revision to two.
            // Example: manufacturer 0x26, wDeviceType 0x1234 with cUniversalRev 5 (masked to
            // 0x34), device revision 3 give "/000026_0034_03.csv".
            return uploadFolderPath + string.Format("/{0:X6}_{1:X4}_{2:X2}", deviceID.wManufacturer, type, deviceID.cDeviceRev) + fileFormat;
        }

        /// <summary>
        /// Same identity-based name as the overload above, with the tag and a "-" placed in front.
        /// For example, tag "PT101" gives "/PT101-000026_0034_03.csv".
        /// </summary>
        public static string GetUploadVarFileName(string tag, DeviceIdentity deviceID)
        {
            if (!Directory.Exists(uploadFolderPath))
            {
                Directory.CreateDirectory(uploadFolderPath);
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "new Folder:" + uploadFolderPath);
            }
            int type = deviceID.wDeviceType;
            if (deviceID.cUniversalRev < 7 && deviceID.wDeviceType > 255) type &= 0xff; // mask to single byte for rev 5 and 6 codes
            return uploadFolderPath + string.Format("/{0}-{1:X6}_{2:X4}_{3:X2}", tag, deviceID.wManufacturer, type, deviceID.cDeviceRev) + fileFormat;
        }

        /// <summary>
        /// Turns every "_" into "/" for display; for example, "26_34_03" becomes "26/34/03". A null
        /// ddInfo throws NullReferenceException.
        /// </summary>
        public static string GeDDInfoDisplayString(string ddInfo)
        {
            return ddInfo.Replace(@"_", @"/");
        }

        /// <summary>
        /// Writes the nine-column layout used by SaveUploadVarMenuData. Each row in dataList is
        /// written as given, so its field count is not checked here.
        /// </summary>
        private static void SaveDataToFile(UploadVarFileInfo uploadVarFileInfo, List<string[]> dataList, string filePath)
        {
            LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), " SaveDataToFile: " + filePath);
            // Field order here must match the index order the loaders use when they read the
            // metadata line back.
            string[] fileInfo = { uploadVarFileInfo.name, uploadVarFileInfo.type, uploadVarFileInfo.time, uploadVarFileInfo.ddInfo, uploadVarFileInfo.notes };
            // Nine column titles. LoadUploadVarMenuDataFile(string, ref) accepts rows with seven
            // or more fields, but the UploadVarDataInfo loaders need ten, so they log and skip
            // these rows.
            string[] titleInfo = { "id", "label", "type", "size", "value", "uint", "mark", "readCmd", "writeCmd" };
            List<string[]> headList = new List<string[]>();
            headList.Add(fileInfo);
            headList.Add(titleInfo);
            // Passing false overwrites any existing file. With Encoding.UTF8 the writer emits a
            // byte-order mark, which StreamReader's default encoding detection consumes when the
            // file is read back.
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))//false: Overwrite; true: Append
            {
                foreach (string[] data in headList)
                {
                    writer.WriteLine(string.Join(dataDelimiter, data));
                }
                foreach (string[] data in dataList)
                {
                    writer.WriteLine(string.Join(dataDelimiter, data));
                }
            }
        }

        /// <summary>
        /// Writes the ten-column layout, adding unitID, that LoadUploadVarMenuDataFileEx and
        /// LoadUploadVarMenuDataFile(string) parse. The file is overwritten, and the folder in
        /// filePath must already exist.
        /// </summary>
        public static void SaveDataToFile(UploadVarFileInfo uploadVarFileInfo, List<UploadVarDataInfo> dataList, string filePath)
        {
            LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), " SaveDataToFile: " + filePath);
            string[] fileInfo = { uploadVarFileInfo.name, uploadVarFileInfo.type, uploadVarFileInfo.time, uploadVarFileInfo.ddInfo, uploadVarFileInfo.notes };
            string[] titleInfo = { "id", "label", "type", "size", "value", "uint", "mark", "readCmd", "writeCmd", "unitID" };
            List<string[]> headList = new List<string[]>();
            headList.Add(fileInfo);
            headList.Add(titleInfo);
            using (StreamWriter writer = new StreamWriter(filePath, false, Encoding.UTF8))//false: Overwrite; true: Append
            {
                foreach (string[] data in headList)
                {
                    writer.WriteLine(string.Join(dataDelimiter, data));
                }
                foreach (UploadVarDataInfo upVarDataInfo in dataList)
                {
                    // Column order matches the parse order in the loaders. IsMark.ToString()
                    // writes "True" or "False", which Convert.ToBoolean reads back without regard
                    // to case.
                    string[] data = { upVarDataInfo.SymbolID.ToString(), upVarDataInfo.Label, upVarDataInfo.StrType, upVarDataInfo.Size.ToString(), 
                                    upVarDataInfo.Value, upVarDataInfo.Unit, upVarDataInfo.IsMark.ToString(), upVarDataInfo.ReadCmd, upVarDataInfo.WriteCmd, upVarDataInfo.RelationsUnitID.ToString()};
                    writer.WriteLine(string.Join(dataDelimiter, data));
                }
            }
        }

        /// <summary>
        /// Returns true only when the file's dd info equals the given one, the row counts match,
        /// and each row's value column (index 4) equals the list's Value at the same position.
        /// Labels, IDs and units are not compared.
        /// </summary>
        public static bool CompareFileData(UploadVarFileInfo uploadVarFileInfo, List<UploadVarDataInfo> dataList, string filePath)
        {
            UploadVarFileInfo fileInfo = new UploadVarFileInfo();
            // The ref overload fills fileInfo from the file's metadata line. If that line is
            // short, fileInfo keeps the values of a freshly constructed object.
            List<string[]> uploadVarDataList = LoadUploadVarMenuDataFile(filePath, ref fileInfo);
            if (fileInfo.ddInfo != uploadVarFileInfo.ddInfo || uploadVarDataList.Count != dataList.Count)
                return false;
            int i = 0;
            foreach (string[] upVarData in uploadVarDataList)
            {
                // The match is positional, so the same values in a different row order count as a
                // mismatch.
                if (dataList[i].Value != upVarData[4])
                    return false;
                i++;
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as a position differs, and false when the lists match. A null list
        /// or unequal counts also return false. Example: values ["1","2"] against ["1","3"] return
        /// true at index 1. With compareAll, an IsMark change alone also returns true.
        /// </summary>
        public static bool CompareFileData(List<UploadVarDataInfo> dataList1, List<UploadVarDataInfo> dataList2, bool compareAll)
        {
            if (dataList1 == null || dataList2 == null || dataList1.Count != dataList2.Count)
                return false;
            for (int i = 0; i < dataList1.Count; i++)
            {
                if (compareAll)
                {
                    if (dataList1[i].Value != dataList2[i].Value || dataList1[i].IsMark != dataList2[i].IsMark)
                        return true;
                }
                else
                {
                    if (dataList1[i].Value != dataList2[i].Value)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null rather than an empty list for null or empty input. Otherwise each element
        /// is replaced by its own Clone(), so later edits to the copy's elements do not reach the
        /// input list's objects.
        /// </summary>
        public static List<UploadVarDataInfo> CloneUploadVarFileData(List<UploadVarDataInfo> dataList)
        {
            if (dataList == null || dataList.Count == 0)
                return null;
            List<UploadVarDataInfo> cloneDataList = new List<UploadVarDataInfo>();
            foreach (UploadVarDataInfo upVarDataInfo in dataList)
            {
                UploadVarDataInfo newUpVarDataInfo = upVarDataInfo.Clone();
                cloneDataList.Add(newUpVarDataInfo);
            }
            return cloneDataList;
        }

        /// <summary>
        /// Returns false only for a null menu or an empty DrawList. Otherwise it writes the file
        /// and returns true, even if no item qualified and only the two header lines are written.
        /// </summary>
        public static bool SaveUploadVarMenuData(SDCDrawBase uploadVarMenu, UploadVarFileInfo uploadVarFileInfo)
        {
            if (uploadVarMenu == null || uploadVarMenu.DrawList.Count == 0)
                return false;

            // Also creates the upload folder when it is missing, which SaveDataToFile relies on.
            string filePath = GetUploadVarFileName(uploadVarFileInfo);

            List<string[]> uploadVarDataList = new List<string[]>();
            int i = 0;
            foreach (SDCDrawBase item in uploadVarMenu.DrawList)
            {
                // Only variable items whose refresh succeeds are saved. The refresh runs before
                // the value is read, so the saved value reflects that refresh. Items whose refresh
                // fails are left out without a log entry.
                if (item.IsVariable() && item.DoRefreshActions() == RETURNCODE.SUCCESS)
                {
                    i++;
                    string readCmd = string.Empty;  //command sequence, used for refreshing
                    string writeCmd = string.Empty; //command sequence, used for sending value
                    // An item with no read or write command gets an empty string in that column.
                    GetReadWriteCmd(item, ref readCmd, ref writeCmd);
                    string displayValue = item.GetDisplayValue();
                    string displayUnit = string.Empty;

                    // Variable items take their value from ReadValue() in place of the display
                    // value read above, and they are the only items that get a unit.
                    if (item is SDCDrawVariable)//Get unit if this is a variable
                    {
                        displayValue = ((SDCDrawVariable)item).ReadValue();
                        displayUnit = ((SDCDrawVariable)item).GetUnit();
                        // The mark column is written as "true" for every saved row.
                        uploadVarDataList.Add(new string[] {item.SymbolID.ToString(), item.GetLabel(), item.GetVariableType().ToString(),
                                              item.GetVariableSize().ToString(), displayValue, displayUnit, "true", readCmd, writeCmd});
                    }
                    else
                    {
                        string variableType = string.Empty;
                        SDCDrawBit drawBit = item as SDCDrawBit;
                        if ((item as SDCDrawBit) != null)
                        {
                            variableType = "--";
                        }
                        else if ((item as SDCDrawBitEnum) != null)
                        {
                            variableType = "----";
                        }
                        else if ((item as SDCDrawEnum) != null)
                        {
                            variableType = "------";
                        }
                        else if ((item as SDCDrawIndex) != null)
                        {
                            variableType = "--------";
                        }
                        // Other variable items keep their display value and an empty unit; the row
                        // layout is the same as for SDCDrawVariable.
                        uploadVarDataList.Add(new string[] {item.SymbolID.ToString(), item.GetLabel(), item.GetVariableType().ToString(), 
                                                      item.GetVariableSize().ToString(), displayValue, displayUnit, "true", readCmd, writeCmd});
                    }
                }
            }

            SaveDataToFile(uploadVarFileInfo, uploadVarDataList, filePath);
            return true;
        }

        /// <summary>
        /// Same output as the overload above, except that values come from valueList by position
        /// among the accepted items, so the list must follow the order in which items pass the
        /// filter.
        /// </summary>
        public static bool SaveUploadVarMenuData(SDCDrawBase uploadVarMenu, List<string> valueList, UploadVarFileInfo uploadVarFileInfo)
        {
            if (uploadVarMenu == null || uploadVarMenu.DrawList.Count == 0)
                return false;

            string filePath = GetUploadVarFileName(uploadVarFileInfo);

            List<string[]> uploadVarDataList = new List<string[]>();
            int i = 0;
            foreach (SDCDrawBase item in uploadVarMenu.DrawList)
            {
                if (item.IsVariable() && item.DoRefreshActions() == RETURNCODE.SUCCESS)
                {
                    i++;
                    string readCmd = string.Empty;  //command sequence, used for refreshing
                    string writeCmd = string.Empty; //command sequence, used for sending value
                    GetReadWriteCmd(item, ref readCmd, ref writeCmd);
                    string displayValue = string.Empty;
                    // i has already been incremented for this item, so valueList[i - 1] pairs the
                    // i-th accepted item with the i-th entry. Example: with two entries, the third
                    // accepted item falls back to GetDisplayValue().
                    if (valueList.Count >= i)
                    {
                        displayValue = valueList[i - 1];                        
                    }
                    else
                        displayValue = item.GetDisplayValue();
                    string displayUnit = string.Empty;

                    if (item is SDCDrawVariable)//Get unit if this is a variable
                    {
                        displayUnit = ((SDCDrawVariable)item).GetUnit();
                        uploadVarDataList.Add(new string[] {item.SymbolID.ToString(), item.GetLabel(), item.GetVariableType().ToString(),
                                              item.GetVariableSize().ToString(), displayValue, displayUnit, "true", readCmd, writeCmd});
                    }
                    else
                    {
                        string variableType = string.Empty;
                        SDCDrawBit drawBit = item as SDCDrawBit;
                        if ((item as SDCDrawBit) != null)
                        {
                            variableType = "--";
                        }
                        else if ((item as SDCDrawBitEnum) != null)
                        {
                            variableType = "----";
                        }
                        else if ((item as SDCDrawEnum) != null)
                        {
                            variableType = "------";
                        }
                        else if ((item as SDCDrawIndex) != null)
                        {
                            variableType = "--------";
                        }
                        uploadVarDataList.Add(new string[] {item.SymbolID.ToString(), item.GetLabel(), item.GetVariableType().ToString(), 
                                                      item.GetVariableSize().ToString(), displayValue, displayUnit, "true", readCmd, writeCmd});
                    }
                }
            }
            SaveDataToFile(uploadVarFileInfo, uploadVarDataList, filePath);
            return true;
        }

        /// <summary>
        /// Returns each data row as its raw string array, with no parsing, and fills
        /// uploadVarFileInfo from the metadata line. Returns null when the file is missing and an
        /// empty list when the file has no data rows.
        /// </summary>
        public static List<string[]> LoadUploadVarMenuDataFile(string fileName, ref UploadVarFileInfo uploadVarFileInfo)
        {
            if (!File.Exists(fileName))
            {
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFile not exist: " + fileName);
                return null;
            }
            // A null reference is replaced with a new object so the header can be stored; the
            // caller sees that new object through the ref parameter.
            if (uploadVarFileInfo == null)
                uploadVarFileInfo = new UploadVarFileInfo();
            List<string[]> uploadVarDataList = new List<string[]>();
            using (StreamReader fileReader = new StreamReader(fileName))
            {
                string firstFileline = fileReader.ReadLine();
                string[] fileInfoArray = Regex.Split(firstFileline ?? string.Empty, dataDelimiter);
                // When the metadata line has fewer than five fields, the info object keeps
                // whatever it held before.
                if (fileInfoArray.Length >= 5)
                {
                    LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFileInfo name:" + fileInfoArray[0] + " type:" +
                                fileInfoArray[1] + " time:" + fileInfoArray[2] + " dd:" + fileInfoArray[3] + " notes:" + fileInfoArray[4]);
                    uploadVarFileInfo.name = fileInfoArray[0];
                    uploadVarFileInfo.type = fileInfoArray[1];
                    uploadVarFileInfo.time = fileInfoArray[2];
                    uploadVarFileInfo.ddInfo = fileInfoArray[3];
                    uploadVarFileInfo.notes = fileInfoArray[4];
                }
                //ignore second fileline----"id label type size value uint"
                string secondFileline = fileReader.ReadLine();
                // The title line has just been consumed, so the loop sees data rows only. ReadLine
                // inside the loop does not return null, because EndOfStream has been checked
                // first.
                while (!fileReader.EndOfStream)
                {
                    string fileLine = fileReader.ReadLine();
                    // Rows with at least seven fields are kept, so both the nine- and ten-column
                    // layouts pass. Shorter rows are logged and dropped.
                    string[] dataArray = Regex.Split(fileLine, dataDelimiter);
                    //id label  type size     value uint  mark readCmd writeCmd
                    if (dataArray.Length >= 7)
                    {
                        uploadVarDataList.Add(dataArray);
                    }
                    else
                    {
                        LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), fileLine + " Split len err: " + dataArray.Length);
                    }
                }
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarDataList count: " + uploadVarDataList.Count);
            }
            return uploadVarDataList;
        }

        /// <summary>
        /// Reads the ten-column layout into UploadVarDataInfo objects and fills uploadVarFileInfo
        /// from the metadata line. Rows that are short or fail to parse are logged and skipped, so
        /// the result can have fewer entries than the file has rows.
        /// </summary>
        public static List<UploadVarDataInfo> LoadUploadVarMenuDataFileEx(string fileName, ref UploadVarFileInfo uploadVarFileInfo)
        {
            if (!File.Exists(fileName))
            {
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFile not exist: " + fileName);
                return null;
            }
            if (uploadVarFileInfo == null)
                uploadVarFileInfo = new UploadVarFileInfo();
            List<UploadVarDataInfo> uploadVarDataList = new List<UploadVarDataInfo>();
            using (StreamReader fileReader = new StreamReader(fileName))
            {
                string firstFileline = fileReader.ReadLine();
                string[] fileInfoArray = Regex.Split(firstFileline ?? string.Empty, dataDelimiter);
                if (fileInfoArray.Length >= 5)
                {
                    LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFileInfo name:" + fileInfoArray[0] + " type:" +
                                fileInfoArray[1] + " time:" + fileInfoArray[2] + " dd:" + fileInfoArray[3] + " notes:" + fileInfoArray[4]);
                    uploadVarFileInfo.name = fileInfoArray[0];
                    uploadVarFileInfo.type = fileInfoArray[1];
                    uploadVarFileInfo.time = fileInfoArray[2];
                    uploadVarFileInfo.ddInfo = fileInfoArray[3];
                    uploadVarFileInfo.notes = fileInfoArray[4];
                }
                //ignore second fileline----"id label type size value uint"
                string secondFileline = fileReader.ReadLine();
                while (!fileReader.EndOfStream)
                {
                    string fileLine = fileReader.ReadLine();
                    string[] dataArray = Regex.Split(fileLine, dataDelimiter);
                    //id label  type size     value uint  mark readCmd writeCmd unitID
                    if (dataArray.Length >= 10)
                    {
                        try
                        {
                            // Parses the ID and unit ID as uint, the size as byte (so a size above
                            // 255 fails), and the mark with Convert.ToBoolean. Any failure drops
                            // just this row, and the loop continues.
                            uploadVarDataList.Add(new UploadVarDataInfo(uint.Parse(dataArray[0]), dataArray[1], dataArray[2], byte.Parse(dataArray[3]),
                                        dataArray[4], dataArray[5], Convert.ToBoolean(dataArray[6]), dataArray[7], dataArray[8], uint.Parse(dataArray[9])));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), " Parse err: " + ex.Message);
                        }
                    }
                    else
                    {
                        LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), fileLine + " Split len err: " + dataArray.Length);
                    }
                }
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarDataList count: " + uploadVarDataList.Count);
            }
            return uploadVarDataList;
        }

        /// <summary>
        /// Same row parsing as LoadUploadVarMenuDataFileEx, but the metadata line is read and
        /// discarded, so only the rows are returned.
        /// </summary>
        public static List<UploadVarDataInfo> LoadUploadVarMenuDataFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarFile not exist: " + fileName);
                return null;
            }
            List<UploadVarDataInfo> uploadVarDataList = new List<UploadVarDataInfo>();
            using (StreamReader fileReader = new StreamReader(fileName))
            {
                //ignore first fileline----"name type time dd notes"
                string firstFileline = fileReader.ReadLine();
                //ignore second fileline----"id label type size value uint"
                string secondFileline = fileReader.ReadLine();
                // As in the other loaders, only rows with ten or more fields are parsed; the
                // nine-column layout is skipped row by row.
                while (!fileReader.EndOfStream)
                {
                    string fileLine = fileReader.ReadLine();
                    string[] dataArray = Regex.Split(fileLine, dataDelimiter);
                    //id label  type size     value uint  mark readCmd writeCmd unitID
                    if (dataArray.Length >= 10)
                    {
                        try
                        {
                            uploadVarDataList.Add(new UploadVarDataInfo(uint.Parse(dataArray[0]), dataArray[1], dataArray[2], byte.Parse(dataArray[3]), 
                                        dataArray[4], dataArray[5], Convert.ToBoolean(dataArray[6]), dataArray[7], dataArray[8], uint.Parse(dataArray[9])));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), " Parse err: " + ex.Message);
                        }
                    }
                    else
                    {
                        LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), fileLine + " Split len err: " + dataArray.Length);
                    }
                }
                LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "uploadVarDataList count: " + uploadVarDataList.Count);
            }
            return uploadVarDataList;
        }

        /// <summary>
        /// Builds the in-memory edit list without writing a file. Items are filtered and given
        /// values the same way as in the valueList overload of SaveUploadVarMenuData, and each also
        /// gets a unit ID. Returns null for a null or empty menu.
        /// </summary>
        public static List<UploadVarDataInfo> GetUploadVarEditData(SDCDrawBase uploadVarMenu, List<string> valueList)
        {
            if (uploadVarMenu == null || uploadVarMenu.DrawList.Count == 0)
                return null;

            List<UploadVarDataInfo> UploadVarEditDataList = new List<UploadVarDataInfo>();
            int i = 0;
            // Maps the SymbolID of each STRING variable seen so far to its value. Variables with
            // no unit text use this map to borrow the value of their unit variable.
            Dictionary<uint, string> valueInfo = new Dictionary<uint, string>();
            foreach (SDCDrawBase item in uploadVarMenu.DrawList)
            {
                try
                {
                    if (item.IsVariable() && item.DoRefreshActions() == RETURNCODE.SUCCESS)
                    {
                        // The count rises before the duplicate check below, so a duplicated
                        // SymbolID still uses up a valueList position.
                        i++;
                        string readCmd = string.Empty;  //command sequence, used for refreshing
                        string writeCmd = string.Empty; //command sequence, used for sending value
                        GetReadWriteCmd(item, ref readCmd, ref writeCmd);
                        string displayValue = string.Empty;
                        if (valueList.Count >= i)
                        {
                            displayValue = valueList[i - 1];
                        }
                        else
                            displayValue = item.GetDisplayValue();
                        string displayUnit = string.Empty;
                        uint unitID = 0;
                        if (item is SDCDrawVariable)//Get unit if this is a variable
                        {
                            displayUnit = ((SDCDrawVariable)item).GetUnit();
                            unitID = ((SDCDrawVariable)item).GetUnitVariableID();
                            // The fallback finds the unit only if the STRING variable with that ID
                            // came earlier in DrawList. One that comes later leaves displayUnit
                            // empty.
                            if (string.IsNullOrEmpty(displayUnit) && unitID != 0)
                            {
                                if (valueInfo.ContainsKey(unitID))
                                {
                                    displayUnit = valueInfo[unitID];
                                }
                            }
                        }
                        if (item.GetVariableType() == variableType.STRING)
                        {
                            // The first value recorded for a SymbolID is kept; later duplicates do
                            // not replace it.
                            if (!valueInfo.ContainsKey(item.SymbolID))
                                valueInfo.Add(item.SymbolID, displayValue);
                        }
                        // The size is cast to byte, so a size above 255 keeps only its low eight
                        // bits; for example, 300 becomes 44.
                        UploadVarDataInfo upVarDataInfo = new UploadVarDataInfo(item.SymbolID, item.GetLabel(), item.GetVariableType(),
                                        (byte)item.GetVariableSize(), displayValue, displayUnit, true, readCmd, writeCmd, unitID);
                        // Duplicate SymbolIDs are dropped, so the first occurrence in DrawList
                        // wins. Each check scans the whole list built so far.
                        if (UploadVarEditDataList.Count > 0)
                        {
                            bool isExisted = false;
                            foreach (UploadVarDataInfo temp in UploadVarEditDataList)
                            {
                                if (temp.SymbolID == upVarDataInfo.SymbolID)
                                {
                                    isExisted = true;
                                    break;
                                }
                            }
                            if (!isExisted)
                                UploadVarEditDataList.Add(upVarDataInfo);
                        }
                        else
                            UploadVarEditDataList.Add(upVarDataInfo);
                    }
                }
                catch (Exception er)
                {
                    // An exception skips only the current item. If it happens after the counter
                    // rose, valueList positions for later items still count this item.
                    LogHelper.WriteDebug(typeof(SDCUploadVarMenuSupport), "GetUploadVarEditData err:" + er.Message + er.StackTrace);
                }
            }
            return UploadVarEditDataList;
        }

        /// <summary>
        /// Turns the read and write command numbers reported by the SDC instance into strings. A
        /// command of 0 leaves the string unchanged, which is empty when called from this class.
        /// The second number is appended after ";" only when it is non-zero. Returns true on every
        /// path.
        /// </summary>
        private static bool GetReadWriteCmd(SDCDrawBase item, ref string readCmd, ref string writeCmd)
        {
            int cmd = 0;
            int lmn = 0;
            SDCModule.SDCModule.SDCInstance.GetReadVariableCmd(item.GetItem(),ref cmd, ref lmn);
            // Example: cmd 9 with lmn 0 gives "9", and cmd 130 with lmn 2 gives "130;2".
            if (cmd != 0)
            {
                if (lmn == 0)
                    readCmd = cmd.ToString();
                else
                    readCmd = cmd.ToString() + ";" + lmn.ToString();
            }
            // Resetting both numbers keeps a value left by the read query from showing up as a
            // write command if the write query does not set them.
            cmd = 0;
            lmn = 0;
            SDCModule.SDCModule.SDCInstance.GetWriteVariableCmd(item.GetItem(),ref cmd, ref lmn);
            if (cmd != 0)
            {
                if (lmn == 0)
                    writeCmd = cmd.ToString();
                else
                    writeCmd = cmd.ToString() + ";" + lmn.ToString();
            }
            return true;
        }
    }
}
