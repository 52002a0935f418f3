/*
 * SCPI handlers for stored results. They count, list and delete results, and read a result's data
 * or image file in Base64 chunks. Each handler turns its first parameter into a data view through
 * GetIDataView, which uses "SNAP" when the parameter is empty and keeps only the first four
 * letters, so "LEAKTEST" and "LEAK" pick the same view. GetResultFilePath uses the same type
 * prefixes to choose a folder and find a file by name, and it also backs the length and
 * chunked-data commands.
 */
namespace SOLVIZA.SCPI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
	using System.Linq;
    using System.Text;
    using SOLVIZA.Core.DataManager;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.Pressure;
    using SOLVIZA.Resources;
    using SOLVIZA.UI.Base;
    using XmasCE.Application.Core;
    using XmasCE.IO.Profile;
    using XmasCE.Protocols.SCPI;

    /// <summary>
    /// SCPICommand
    /// </summary>
    public partial class SCPICommand
    {
		#region [SCPI: Get Result Count]
        private static bool GetResultCount(CommandInfo commandInfo)
        {
            // An empty type selects the snapshot view. An unknown type gives a null view and a
            // ParameterError.
            IDataView view = GetIDataView(
                string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) ? "SNAP" : commandInfo.ParamInfo[0].Value);
            if (view != null)
            {
                ScpiListener.Entity.WriteToOutBuffer(view.GetResultCount().ToString());
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                return false;
            }
        }

        #endregion

        #region [SCPI: Get Result Info]
        /// <summary>
        /// SCPI:RESULT? //返回结果文件信息
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetResultInfos(CommandInfo commandInfo)
        {
            IDataView view = GetIDataView(
                string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) ? "SNAP" : commandInfo.ParamInfo[0].Value);
            int start = 0;
            int count = 0;
            try
            {
                // Start and count are parsed before the view is checked, so bad numbers give a
                // ParameterError even for an unknown type.
                start = int.Parse(commandInfo.ParamInfo[1].Value);
                count = int.Parse(commandInfo.ParamInfo[2].Value);
            }
            catch
            {
                AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                return false;
            }
            var results = new List<string>();
            if (view != null)
            {
                results = view.GetResultInfos(start, count);
                string spliter = String.Format(",{0}", '\u00a0');
                ScpiListener.Entity.WriteToOutBuffer(string.Join(spliter, results.ToArray()));
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.ParameterError, commandInfo);
                return false;
            }
        }

        #endregion

        #region [SCPI: Delete Result] For TESTComm
        /// <summary>
        /// 删除指定的结果文件
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool DeleteResult(CommandInfo commandInfo)
        {
            try
            {
                IDataView view = GetIDataView(
                    string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) ? "SNAP" : commandInfo.ParamInfo[0].Value);
                // Any directory part and extension are stripped, so "x/Run1.csv" and "Run1" delete
                // the same result.
                string fileName = commandInfo.ParamInfo[1].Value; //a file name is enough
                fileName = System.IO.Path.GetFileNameWithoutExtension(fileName.Trim());
                // For an unknown type the view is null and this call throws. The catch then logs
                // the exception, replies "0" and queues GeneralExecutionError.
                bool deleteSucceed = view.DeleteResult(fileName) ;
                ScpiListener.Entity.WriteToOutBuffer(deleteSucceed ? "1" : "0");
                return true;
            }

            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteInfo(typeof(SCPICommand), ex.ToString());
                ScpiListener.Entity.WriteToOutBuffer("0");
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);

                return false;
            }
        }

        private static IDataView GetIDataView(string name)
        {
            // The name is upper-cased, then cut to four letters when longer. Names shorter than
            // four letters match no case and return null.
            name = name.ToUpper();

            //keep only the first four letters
            if (name.Length > 3) name = name.Substring(0, 4);
            // Views are initialized lazily on the first lookup; they load on another thread.
            if (DataManagers.Views == null) DataManagers.StartInitializer();
            while (DataManagers.Views == null) System.Threading.Thread.Sleep(50);
            // Each prefix maps to a localized view name from StringsManager. The view is then
            // found by comparing that name with DMName.
            string mdName = string.Empty;
            switch (name)
            {
                case "SNAP":
                    mdName = StringsManager.GetString("Snapshot");
                    break;
                case "LEAK":
                     mdName = StringsManager.GetString("LeakTest");
                     break;
                case "DATA":
                     mdName = StringsManager.GetString("DataLogger");
                     break;
                case "PSVT":
                     mdName = StringsManager.GetString("SafetyValveTest");
                    break;
                case "AIRT":
                    mdName = StringsManager.GetString("Airtightness_Test");
                    break;
                default:
                    return null;
            }

            foreach(IDataView view in DataManagers.Views)
            {
                if (view.DMName == mdName)
                {
                    return view;
                }
            }

            return null;
        }

        /// <summary>
        /// SCPI:RESULT! //删除所有结果文件
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool DeleteAllResult(CommandInfo commandInfo)
        {
            try
            {
                IDataView view = GetIDataView(
                    string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) ? "SNAP" : commandInfo.ParamInfo[0].Value);
                // An unknown type throws here, and the catch handles it the same way as in
                // DeleteResult.
                bool deleteSucceed = view.DeleteAllResult();
                ScpiListener.Entity.WriteToOutBuffer(deleteSucceed ? "1" : "0");
                return true;
            }

            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteInfo(typeof(SCPICommand), ex.ToString());
                ScpiListener.Entity.WriteToOutBuffer("0");
                AddMessageToErrorQueue(ExecutionError.GeneralExecutionError, commandInfo);

                return false;
            }
        }

        #endregion

        #region [SCPI: Result File Length / Data]
        /// <summary>
        /// DATamanager:LENGth? [type,]DATA|IMAGe,name: the size in bytes of a result's data file or
        /// image file.
        /// </summary>
        private static bool GetResultFileLength(CommandInfo commandInfo)
        {
            string path = GetResultFilePath(commandInfo);
            if (path == null)
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
            // The reply is the file size in bytes, which a client can use to plan the offsets for
            // DATa? chunks.
            ScpiListener.Entity.WriteToOutBuffer(new FileInfo(path).Length.ToString());
            return true;
        }

        /// <summary>
        /// DATamanager:DATa? [type,]DATA|IMAGe,name,offset,count: count bytes of that file from
        /// offset, in Base64 (fewer at the end of the file).
        /// </summary>
        private static bool GetResultFileData(CommandInfo commandInfo)
        {
            string path = GetResultFilePath(commandInfo);
            if (path == null)
            {
                AddMessageToErrorQueue(CustomError.FileNameNotFound, commandInfo);
                return false;
            }
            try
            {
                long offset = long.Parse(commandInfo.ParamInfo[3].Value);
                int count = int.Parse(commandInfo.ParamInfo[4].Value);
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // An offset equal to the file length is accepted and gives an empty Base64
                    // reply. An offset past the end, or a negative offset or count, queues
                    // ParameterOutOfRange.
                    if (offset < 0 || count < 0 || offset > fs.Length)
                    {
                        AddMessageToErrorQueue(CustomError.ParameterOutOfRange, commandInfo);
                        return false;
                    }
                    fs.Seek(offset, SeekOrigin.Begin);
                    // The buffer is capped at the bytes left in the file. For example, a 100-byte
                    // file with offset 90 and count 20 returns 10 bytes. Only the bytes actually
                    // read are encoded.
                    byte[] data = new byte[Math.Min(count, fs.Length - offset)];
                    int read = fs.Read(data, 0, data.Length);
                    ScpiListener.Entity.WriteToOutBuffer(Convert.ToBase64String(data, 0, read));
                }
                return true;
            }
            catch (Exception ex)
            {
                XmasCE.IO.Log.LogHelper.WriteInfo(typeof(SCPICommand), ex.ToString());
                AddMessageToErrorQueue(CustomError.Unable_To_Read_File, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// The file that [type,]DATA|IMAGe,name names, or null when the type has no view or the file
        /// is not there. A snapshot's data is its header.
        /// </summary>
        private static string GetResultFilePath(CommandInfo commandInfo)
        {
            string type = string.IsNullOrEmpty(commandInfo.ParamInfo[0].Value) ? "SNAP" : commandInfo.ParamInfo[0].Value;
            // The view lookup only validates the type here, and the view itself is not used. It
            // also guarantees the type has at least four letters for the Substring below.
            if (GetIDataView(type) == null)
                return null;
            // Only a second parameter starting with "IMAG" selects the image folder. Any other
            // value selects the data folder, and for snapshots that is the header folder.
            bool image = commandInfo.ParamInfo[1].Value.ToUpper().StartsWith("IMAG");
            string folder;
            switch (type.ToUpper().Substring(0, 4))
            {
                case "SNAP": folder = image ? Core.FilePath.Snapshots : Core.FilePath.SnapshotHeaders; break;
                case "LEAK": folder = image ? Core.FilePath.LeakTestImage : Core.FilePath.LeakTestData; break;
                case "DATA": folder = image ? Core.FilePath.DataLoggerImage : Core.FilePath.DataLoggerData; break;
                case "PSVT": folder = image ? Core.FilePath.SafetyValveTestImage : Core.FilePath.SafetyValveTestData; break;
                // Only an "AIRT" type can reach the default case, because the other four prefixes
                // are handled above.
                default: folder = image ? Core.FilePath.AirTightnessImage : Core.FilePath.AirTightnessData; break;
            }
            string name = Path.GetFileNameWithoutExtension(commandInfo.ParamInfo[2].Value.Trim());
            if (!Directory.Exists(folder))
                return null;
            // The name is matched with any extension, and the first file the directory listing
            // returns is used.
            string[] files = Directory.GetFiles(folder, name + ".*");
            return files.Length > 0 ? files[0] : null;
        }
        #endregion
    }
}
