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
    using MobileField.Device.DataModelV2;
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
            // An empty type defaults to "SNAP". An unknown type gives a null view and a parameter
            // error.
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
            // Start and count are parsed before the view is checked, so bad numbers report a
            // parameter error for any type.
            try
            {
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
                // Only the bare file name is passed on, e.g. "dir\run1.csv" becomes "run1".
                string fileName = commandInfo.ParamInfo[1].Value; //a file name is enough
                fileName = System.IO.Path.GetFileNameWithoutExtension(fileName.Trim());
                // An unknown type leaves view null. The resulting exception is caught and answers
                // "0" plus a general error.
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
            // Upper-casing makes the type case-insensitive. Only the first four letters count,
            // e.g. "Leakage" becomes "LEAK". Shorter names match no case and return null.
            name = name.ToUpper();

            //keep only the first four letters
            if (name.Length > 3) name = name.Substring(0, 4);
            // Views are initialized lazily on the first lookup.
            if (DataManagers.Views == null) DataManagers.StartInitializer();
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

            // A view is found by its DMName being equal to the resource string for the type; the
            // first match wins.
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
                // The reply is "1" or "0". A null view throws here and ends in "0" plus a general
                // error.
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
    }
}
