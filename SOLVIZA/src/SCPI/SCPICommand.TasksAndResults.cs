/*
 * Implements SCPI command handlers for stored tasks (DIInstrument records), their results and the
 * calibrator's live channel; each handler reads string parameters from CommandInfo.ParamInfo by
 * position and reports through ScpiListener.Entity.WriteToOutBuffer. Query handlers load records
 * from InstrumentTableManager or ResultTableManager, serialize them with protobuf-net,
 * Base64-encode the bytes and append a ushort checksum from CRCEntity.Sum taken over the raw
 * serialized bytes. Add handlers go the other way, decoding Base64 into bytes that the table
 * managers turn into records. Search handlers first turn a quoted condition string into a search
 * condition object through GetTaskSearchCondition or GetResultSearchCondition. Rejected input is
 * reported by AddMessageToErrorQueue with an ExecutionError code and a false return.
 */
using ProtoBuf;
using System;
using XmasCE.CRC;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SOLVIZA.Documenting.DataAccess;
using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Search;
using XmasCE.Protocols.SCPI;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting;
using SOLVIZA.UI.Base;
using SOLVIZA.Module.Base;

namespace SOLVIZA.SCPI
{
    #region 指令相关
    public partial class SCPICommand
    {
        /// <summary>
        /// Loads one task by the GUID in parameter 0 and writes "TypeName,ID,Base64,Checksum". A
        /// malformed GUID string makes the Guid constructor throw FormatException, which is not
        /// caught here.
        /// </summary>
        private static bool QueryTask(CommandInfo commandInfo)
        {
            DIInstrument instrument = null;
            string idStr = commandInfo.ParamInfo[0].Value;
            Guid id = new Guid(idStr);
            instrument = InstrumentTableManager.Load(id);
            MemoryStream memoryStream = new MemoryStream();
            // protobuf-net leaves the stream position at the end after writing, so the position
            // must be reset before the bytes can be read back.
            Serializer.Serialize(memoryStream, instrument);
            memoryStream.Position = 0;
            // The array is sized to the whole stream length, so the single Read copies every
            // serialized byte into it.
            byte[] data = new byte[memoryStream.Length];
            memoryStream.Read(data, 0, data.Length);
            string base64Data = System.Convert.ToBase64String(data);
            CRCEntity crc = new CRCEntity();
            // The checksum covers the raw protobuf bytes, not the Base64 text, so a receiver has
            // to decode the Base64 before it can compare checksums.
            ushort crcUShort = (ushort)crc.Sum(data);
            memoryStream.Close();
            memoryStream.Dispose();
            // GetType returns the runtime type, so a subclass of DIInstrument reports its own
            // class name. Base64 text contains no commas, so the four fields can be split on
            // commas.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2},{3}",instrument.GetType().Name ,instrument.ID,base64Data, crcUShort));

            return true;
        }

        /// <summary>
        /// 根据任务的GUID查询结果数量
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryResultCountByTask(CommandInfo commandInfo)
        {
            // The reply is the count as a plain decimal string with no type name or checksum.
            Guid id = new Guid(commandInfo.ParamInfo[0].Value);
            int count = ResultTableManager.GetResultCountByInstrument(id);
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0}", count));
            return true;
        }

        /// <summary>
        /// 根据任务ID和起始索引查询任务下的结果
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryResultHeadersByTask(CommandInfo commandInfo)
        {
            // Every exception in this handler, including a bad GUID or a non-numeric index, is
            // logged through LogError and turns into a false return with no error-queue entry.
            try
            {
                Guid id = new Guid(commandInfo.ParamInfo[0].Value);
                int startIndex = int.Parse(commandInfo.ParamInfo[1].Value);
                int endIndex = int.Parse(commandInfo.ParamInfo[2].Value);
                // An end index of zero or less is answered with D220 before any database access
                // takes place.
                if (endIndex <= 0)
                {
                    AddMessageToErrorQueue(ExecutionError.D220_ParameterDataError, commandInfo);
                    return false;
                }
                var results = ResultTableManager.LoadResultsByTaskID(id, startIndex, endIndex);
                MemoryStream memoryStream = new MemoryStream();
                Serializer.Serialize(memoryStream, results);
                memoryStream.Position = 0;
                byte[] data = new byte[memoryStream.Length];
                memoryStream.Read(data, 0, data.Length);
                string base64Data = System.Convert.ToBase64String(data);
                CRCEntity crc = new CRCEntity();
                ushort crcUShort = (ushort)crc.Sum(data);
                memoryStream.Close();
                memoryStream.Dispose();
                // The type name written is DITRsultInfoHeader, the element type of the serialized
                // list, and no ID field is included. This differs from the four-field
                // single-record reply.
                ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", typeof(DITRsultInfoHeader).Name, base64Data, crcUShort));
                return true;
            }
            catch (Exception ex)
            {
                ScpiListener.Entity.LogError(typeof(int), ex.Message+ ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 根据任务的GUID删除任务下的结果
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool DeleteTaskResults(CommandInfo commandInfo)
        {
            // Deletes by the task GUID in parameter 0 and writes nothing to the output buffer.
            string idstr = commandInfo.ParamInfo[0].Value;
            Guid id = new Guid(idstr);
            ResultTableManager.DeleteTaskResults(id);
            return true;
        }

        /// <summary>
        /// 根据结果的guid查询某条结果
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryTaskResult(CommandInfo commandInfo)
        {
            // Loads one result by GUID and replies "TypeName,Base64,Checksum", using the same
            // serialize, encode and checksum steps as QueryTask but without an ID field.
            Guid id = new Guid(commandInfo.ParamInfo[0].Value);
            DITResultInfo results = ResultTableManager.Load(id);
            MemoryStream memoryStream = new MemoryStream();
            Serializer.Serialize(memoryStream, results);
            memoryStream.Position = 0;
            byte[] data = new byte[memoryStream.Length];
            memoryStream.Read(data, 0, data.Length);
            string base64Data = System.Convert.ToBase64String(data);
            CRCEntity crc = new CRCEntity();
            ushort crcUShort = (ushort)crc.Sum(data);
            memoryStream.Close();
            memoryStream.Dispose();
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", results.GetType().Name, base64Data, crcUShort));
            return true;
        }

        /// <summary>
        /// 查询结果的数量
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryTaskResultCount(CommandInfo commandInfo)
        {
            // Counts all results with no filter and writes the number as text.
            int size = ResultTableManager.GetResultCount();
            ScpiListener.Entity.WriteToOutBuffer(size.ToString());
            return true;
        }

        #region 扩展指令

        /// <summary>
        /// True when the value both starts and ends with a double quote. For example "\"a,b\""
        /// matches, while a lone quote does not because the pattern needs two quote characters.
        /// IgnoreCase has no effect on this pattern.
        /// </summary>
        private static bool IsQuoStr(string value)
        {
            string pattern = "^\".*\"$";
            return Regex.IsMatch(value, pattern, RegexOptions.IgnoreCase);
        }


        /// <summary>
        /// 根据任务的GUID删除任务或结果
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool DeleteTaskOrResult(CommandInfo commandInfo)
        {
            // Only "TASK" in any letter case selects the task table; every other first parameter
            // selects the result table.
            if (commandInfo.ParamInfo[0].Value.ToUpper() == "TASK")
            {
                // Parameter 1 takes three forms: a quoted comma-separated GUID list, the word ALL
                // in any case, or a single bare GUID.
                string param = commandInfo.ParamInfo[1].Value;
                if (IsQuoStr(param))
                {
                    // For example "\"g1,g2\"" becomes ["g1","g2"] and each is deleted in order. If
                    // a later GUID is malformed, the deletes before it have already happened when
                    // the exception is thrown.
                    string[] ids = param.Trim('\"').Split(',');
                    for (int i = 0; i < ids.Length; i++)
                    {
                        var id = new Guid(ids[i]);
                        InstrumentTableManager.Delete(id);
                    }
                }
                else if (param.ToUpper() == "ALL")
                {
                    InstrumentTableManager.DeleteAll();
                }
                else
                {
                    var id = new Guid(param);
                    InstrumentTableManager.Delete(id);
                }
            }
            else
            {
                // This branch handles results and mirrors the task branch, with the same three
                // parameter forms.
                string param = commandInfo.ParamInfo[1].Value;
                if (IsQuoStr(param))
                {
                    string[] ids = param.Trim('\"').Split(',');
                    for (int i = 0; i < ids.Length; i++)
                    {
                        var id = new Guid(ids[i]);
                        ResultTableManager.Delete(id);
                    }
                }
                else if (param.ToUpper() == "ALL")
                {
                    ResultTableManager.DeleteAll();
                }
                else
                {
                    var id = new Guid(param);
                    ResultTableManager.Delete(id);
                }
            }
            return true;
        }


        /// <summary>
        /// 将生成好的任务添加进数据中
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool AddTask(CommandInfo commandInfo)
        {
            // Parameter 1 carries the Base64 record, and parameter 0 is passed along with the
            // decoded bytes to LoadInstrument. Invalid Base64 makes FromBase64String throw
            // FormatException.
            byte[] data = System.Convert.FromBase64String(commandInfo.ParamInfo[1].Value);
            DIInstrument instumrnet = InstrumentTableManager.LoadInstrument(commandInfo.ParamInfo[0].Value, data);
            // This is an upsert: a record whose ID is already stored is updated in place, and any
            // other record is added.
            if (InstrumentTableManager.IsGuidExist(instumrnet.ID))
            {
                InstrumentTableManager.Update(instumrnet);
            }
            else
            {
                InstrumentTableManager.Add(instumrnet);
            }
            return true;
        }

        /// <summary>
        /// 将生成好的结果添加进数据中
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool AddTaskResult(CommandInfo commandInfo)
        {
            // A result takes a single Base64 parameter and uses the same update-or-add rule as
            // AddTask.
            byte[] data = System.Convert.FromBase64String(commandInfo.ParamInfo[0].Value);
            DITResultInfo result = ResultTableManager.LoadInstrumentResult(data);
            if (ResultTableManager.IsGuidExist(result.ID))
            {
                ResultTableManager.Update(result);
            }
            else
            {
                ResultTableManager.Add(result);
            }
            return true;
        }

        /// <summary>
        /// 将传进的字符串转换为搜索条件对象
        /// </summary>
        /// <param name="paramStr"></param>
        /// <returns></returns>
        public static SCPITaskSearchCondition GetTaskSearchCondition(string paramStr)
        {
            // Parses conditions separated by ';', each written as "flag,value[,value...]". An
            // empty or null string yields a default condition with nothing enabled.
            SCPITaskSearchCondition searchCondition = new SCPITaskSearchCondition();
            if (!string.IsNullOrEmpty(paramStr))
            {
                string[] conditionArr = paramStr.Split(';');
                foreach (string conditionStr in conditionArr)
                {
                    // Empty or whitespace-only segments, such as the one after a trailing ';', are
                    // skipped.
                    if (string.IsNullOrEmpty(conditionStr.Trim()))
                        continue;
                    string[] conditionItem = conditionStr.Split(',');
                    // A non-numeric flag makes int.Parse throw. Unknown numeric flags fall through
                    // to default and are ignored.
                    int conditionFlag = int.Parse(conditionItem[0]);
                    switch (conditionFlag)
                    {
                        case 0://Category
                            // Categories accumulate across every segment with duplicates dropped.
                            // For example "0,1,2;0,2" gives Categorys [1,2].
                            for (int j = 1; j < conditionItem.Length; j++)
                            {
                                int category = int.Parse(conditionItem[j]);
                                if (!searchCondition.Categorys.Contains(category))
                                    searchCondition.Categorys.Add(category);
                            }
                            break;
                        case 1://CreateTime
                            // Both the start and the end of the range are optional. "1,,X" sets
                            // only the end, while "1,X" sets only the start. A segment with no
                            // second item throws IndexOutOfRangeException.
                            if (!string.IsNullOrEmpty(conditionItem[1]))
                            {
                                searchCondition.StartCreateTimeEnable = true;
                                searchCondition.StartCreateTime = DateTime.Parse(conditionItem[1]);
                            }
                            // The end bound is read only when the segment has exactly three items,
                            // so any extra items are ignored.
                            if (conditionItem.Length == 3 && !string.IsNullOrEmpty(conditionItem[2]))
                            {
                                searchCondition.EndCreateTimeEnable = true;
                                searchCondition.EndCreateTime = DateTime.Parse(conditionItem[2]);
                            }
                            break;
                        case 2://UpdateTime
                            if (!string.IsNullOrEmpty(conditionItem[1]))
                            {
                                searchCondition.StartUpdateTimeEnable = true;
                                searchCondition.StartUpdateTime = DateTime.Parse(conditionItem[1]);
                            }
                            if (conditionItem.Length == 3 && !string.IsNullOrEmpty(conditionItem[2]))
                            {
                                searchCondition.EndUpdateTimeEnable = true;
                                searchCondition.EndUpdateTime = DateTime.Parse(conditionItem[2]);
                            }
                            break;
                        case 3://LatestCount
                            // Scalar fields such as LatestCount are overwritten by later segments.
                            // For example "3,5;3,10" leaves LatestCount at 10.
                            searchCondition.LatestCount = Int32.Parse(conditionItem[1]);
                            break;
                        case 4://CreationFlag
                            searchCondition.CreationFlagEnable = true;
                            // The integer is cast to CreationFlag without any range check.
                            searchCondition.CreationFlag = (CreationFlag)int.Parse(conditionItem[1]);
                            break;
                        case 5://GroupID
                            searchCondition.GroupGuid = new Guid(conditionItem[1]);
                            searchCondition.GroupIdFlagEnable = true;
                            break;
                        default:break;
                    }
                }
            }
            return searchCondition;
        }

        /// <summary>
        /// 根据条件查询任务计数
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryTaskCountByCondition(CommandInfo commandInfo)
        {
            // Substring drops the first and last characters, usually the surrounding quotes, so
            // "\"3,10\"" becomes "3,10". A value shorter than two characters makes Substring throw
            // ArgumentOutOfRangeException.
            SCPITaskSearchCondition searchCondition = GetTaskSearchCondition(commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2));
            int count = InstrumentTableManager.GetSCPISearchCount(searchCondition);
            ScpiListener.Entity.WriteToOutBuffer(count.ToString());
            return true;
        }

        /// <summary>
        /// 根据条件查询任务集
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryTasksByCondition(CommandInfo commandInfo)
        {
            // The indices are validated before the condition string is parsed. A negative start or
            // a non-positive end is answered with D220, and a non-numeric index throws from
            // int.Parse.
            int startIndex = int.Parse(commandInfo.ParamInfo[1].Value);
            int endIndex = int.Parse(commandInfo.ParamInfo[2].Value);
            if (endIndex <= 0 || startIndex < 0)
            {
                AddMessageToErrorQueue(ExecutionError.D220_ParameterDataError, commandInfo);
                return false;
            }
            SCPITaskSearchCondition searchCondition = GetTaskSearchCondition(commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2));
            List<DITTaskHeader> results = InstrumentTableManager.GetSCPISearchTasks(searchCondition, startIndex, endIndex);
            MemoryStream memoryStream = new MemoryStream();
            Serializer.Serialize(memoryStream, results);
            memoryStream.Position = 0;
            byte[] data = new byte[memoryStream.Length];
            memoryStream.Read(data, 0, data.Length);
            string base64Data = System.Convert.ToBase64String(data);
            CRCEntity crc = new CRCEntity();
            ushort crcUShort = (ushort)crc.Sum(data);
            memoryStream.Close();
            memoryStream.Dispose();
            // The reply has the same three-field format as QueryResultHeadersByTask but names
            // DITTaskHeader.
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", typeof(DITTaskHeader).Name, base64Data, crcUShort));
            return true;
        }

        /// <summary>
        /// 将传进的字符串转换为任务下的结果搜索条件对象
        /// </summary>
        /// <param name="paramStr"></param>
        /// <returns></returns>
        private static SCPIResultSearchCondition GetResultSearchCondition(string paramStr)
        {
            // Follows the same ';' and ',' grammar as GetTaskSearchCondition, but with
            // result-specific flags 0 to 5.
            SCPIResultSearchCondition searchCondition = new SCPIResultSearchCondition();
            if (!string.IsNullOrEmpty(paramStr))
            {
                string[] conditionArr = paramStr.Split(';');
                foreach (string conditionStr in conditionArr)
                {
                    if (string.IsNullOrEmpty(conditionStr.Trim()))
                        continue;
                    string[] conditionItem = conditionStr.Split(',');
                    int conditionFlag = int.Parse(conditionItem[0]);
                    switch (conditionFlag)
                    {
                        case 0://ResultType
                            // ResultType, IsPassed, LatestCount and TaskID are assigned directly,
                            // with no Enable flag beside them.
                            searchCondition.ResultType = int.Parse(conditionItem[1]);
                            break;
                        case 1://IsPassed
                            searchCondition.IsPassed = int.Parse(conditionItem[1]);
                            break;
                        case 2://ExecuteTime
                            if (!string.IsNullOrEmpty(conditionItem[1]))
                            {
                                searchCondition.StartExecuteTimeEnable = true;
                                searchCondition.StartExecuteTime = DateTime.Parse(conditionItem[1]);
                            }
                            if (conditionItem.Length == 3 && !string.IsNullOrEmpty(conditionItem[2]))
                            {
                                searchCondition.EndExecuteTimeEnable = true;
                                searchCondition.EndExecuteTime = DateTime.Parse(conditionItem[2]);
                            }
                            break;
                        case 3://Operator
                            // Operator names are trimmed and deduplicated, so "3, a ,a" adds "a"
                            // only once.
                            for (int i = 1; i < conditionItem.Length; i++)
                            {
                                string oper = conditionItem[i].Trim();
                                if (!searchCondition.Operators.Contains(oper))
                                    searchCondition.Operators.Add(oper);
                            }
                            break;
                        case 4://LatestCount
                            searchCondition.LatestCount = Int32.Parse(conditionItem[1]);
                            break;
                        case 5://TaskID
                            searchCondition.TaskID = new Guid(conditionItem[1]);
                            break;
                        default: break;
                    }
                }
            }
            return searchCondition;
        }

        /// <summary>
        /// 根据条件查询结果计数
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryResultCountByCondition(CommandInfo commandInfo)
        {
            // This uses the same quote stripping, and the same short-string exception, as
            // QueryTaskCountByCondition.
            var searchCondition = GetResultSearchCondition(commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2));
            int count = ResultTableManager.GetSCPISearchCount(searchCondition);
            ScpiListener.Entity.WriteToOutBuffer(count.ToString());
            return true;
        }

        /// <summary>
        /// 根据条件查询结果集
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryResultsByCondition(CommandInfo commandInfo)
        {
            // Validation here follows the same rules as QueryTasksByCondition.
            int startIndex = int.Parse(commandInfo.ParamInfo[1].Value);
            int endIndex = int.Parse(commandInfo.ParamInfo[2].Value);
            if (endIndex <= 0 || startIndex < 0)
            {
                AddMessageToErrorQueue(ExecutionError.D220_ParameterDataError, commandInfo);
                return false;
            }
            var searchCondition = GetResultSearchCondition(commandInfo.ParamInfo[0].Value.Substring(1, commandInfo.ParamInfo[0].Value.Length - 2));
            List<DITRsultInfoHeader> results = ResultTableManager.GetSCPISearchResults(searchCondition, startIndex, endIndex);
            MemoryStream memoryStream = new MemoryStream();
            Serializer.Serialize(memoryStream, results);
            memoryStream.Position = 0;
            byte[] data = new byte[memoryStream.Length];
            memoryStream.Read(data, 0, data.Length);
            string base64Data = System.Convert.ToBase64String(data);
            CRCEntity crc = new CRCEntity();
            ushort crcUShort = (ushort)crc.Sum(data);
            memoryStream.Close();
            memoryStream.Dispose();
            ScpiListener.Entity.WriteToOutBuffer(string.Format("{0},{1},{2}", typeof(DITRsultInfoHeader).Name, base64Data, crcUShort));
            return true;
        }

        /// <summary>
        /// 根据任务ID或结果ID查询任务或对应的结果
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool QueryTasksOrResultsByIDs(CommandInfo commandInfo)
        {
            // The quotes are trimmed unconditionally, so a bare unquoted list such as "g1,g2" is
            // also accepted.
            string str = commandInfo.ParamInfo[1].Value;
            string[] ids = str.Trim('\"').Split(',');
            List<string> results = new List<string>();
            // The comparison here is lower-case "task", matched in any case. Any other value loads
            // results instead.
            if (commandInfo.ParamInfo[0].Value.ToLower() == "task")
            {
                DIInstrument[] instruments = InstrumentTableManager.LoadTasks(ids);
                foreach (DIInstrument instrument in instruments)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    Serializer.Serialize(memoryStream, instrument);
                    memoryStream.Position = 0;
                    byte[] data = new byte[memoryStream.Length];
                    memoryStream.Read(data, 0, data.Length);
                    string base64Data = System.Convert.ToBase64String(data);
                    CRCEntity crc = new CRCEntity();
                    ushort crcUShort = (ushort)crc.Sum(data);
                    memoryStream.Close();
                    memoryStream.Dispose();
                    // Each record is encoded on its own as "TypeName,ID,Base64,Checksum", the same
                    // form QueryTask uses.
                    results.Add(string.Format("{0},{1},{2},{3}", instrument.GetType().Name, instrument.ID, base64Data, crcUShort));
                }
            }
            else
            {
                DITResultInfo[] infos = ResultTableManager.LoadResults(ids);
                foreach (DITResultInfo info in infos)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    Serializer.Serialize(memoryStream, info);
                    memoryStream.Position = 0;
                    byte[] data = new byte[memoryStream.Length];
                    memoryStream.Read(data, 0, data.Length);
                    string base64Data = System.Convert.ToBase64String(data);
                    CRCEntity crc = new CRCEntity();
                    ushort crcUShort = (ushort)crc.Sum(data);
                    memoryStream.Close();
                    memoryStream.Dispose();
                    results.Add(string.Format("{0},{1},{2},{3}", info.GetType().Name, info.ID, base64Data, crcUShort));
                }
            }
            // Records are joined with ';', which appears in neither Base64 nor the other fields.
            // When no records are found, an empty string is written.
            ScpiListener.Entity.WriteToOutBuffer(string.Join(";", results.ToArray()));
            return true;
        }

        /// <summary>
        /// 获得所有分组ID
        /// </summary>
        /// <returns></returns>
        private static bool QueryGroupIDs(CommandInfo commandInfo)
        {
            List<DITGroup> results = new List<DITGroup>();
            // The groups are loaded from index 0 through the current group count, and each is
            // wrapped in a DITGroup so that its ID can be read.
            results.AddRange(GroupTableManager.LoadGroups(0, GroupTableManager.GetGroupCount()).ConvertAll<DITGroup>(g =>new DITGroup(g)));
            // The reply is the group IDs joined by ';'.
            ScpiListener.Entity.WriteToOutBuffer(string.Join(";",results.Select(g=>g.ID).ToArray()));
            return false;
        }

        #endregion

        #region 演示命令
        /// <summary>
        /// 主控是否连接上Calibration
        /// </summary>
        /// <returns></returns>
        private static bool IsCalibratorMode
        {
            // True only while the channel manager is in Maintenance mode.
            get { return UI.Base.ChannelManager.Entity.Mode == ManagerMode.Maintenance; }
        }

        /// <summary>
        /// 主控是否检测到Calibration
        /// </summary>
        /// <returns></returns>
        private static bool IsMCHOnline
        {
            // Checks whether the first current channel exists. Indexing element 0 requires the
            // CurrentChannels collection to hold at least one entry.
            get { return UI.Base.ChannelManager.Entity.CurrentChannels[0] != null; }
        }

        /// <summary>
        /// 读取上下游通道测量结果
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetCalibratorMeasureValue(CommandInfo commandInfo)
        {
            // Because && short-circuits, the channel is only inspected while in Maintenance mode.
            // Failing either check is answered with D201.
            if (IsCalibratorMode && IsMCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                string mv = string.Empty;
                switch (channel.FunctionType)
                {
                    case FunctionType.NullFunction:
                    case FunctionType.Connections:
                    case FunctionType.NonPowered:
                    case FunctionType.Contact:
                    case FunctionType.PWMOutput:
                    case FunctionType.PulseCount:
                    case FunctionType.SIOSwitch:
                    case FunctionType.ExternalSwitch3:
                    case FunctionType.JBox:
                    case FunctionType.FrequencyGenerator:
                    case FunctionType.Characterize:
                    case FunctionType.Current:
                    case FunctionType.Voltage:
                    case FunctionType.MilliVoltage:
                    case FunctionType.Frequency:
                    case FunctionType.Pulse:
                    case FunctionType.HARTCurrent:
                        // Reply format: "FunctionType,PVText,UnitId".
                        mv = string.Format("{0},{1},{2}", channel.FunctionType.ToString(), channel.PVText, channel.PV.Unit.Id);
                        break;
                    case FunctionType.Switch:
                        // A Switch reports only its current status, read through a cast to
                        // EMSwitchChannel, as "Switch,Status".
                        mv = string.Format("{0},{1}", channel.FunctionType.ToString(), (channel as SOLVIZA.Module.ElectricM.Channels.EMSwitchChannel).CurrentStatus.ToString());
                        break;
                    default:
                        // Function types not listed above get D200 and a false return, and nothing
                        // is written.
                        AddMessageToErrorQueue(ExecutionError.D200_CommandNotExecuted, commandInfo);
                        return false;
                }
                ScpiListener.Entity.WriteToOutBuffer(mv);
                return true;
            }
            AddMessageToErrorQueue(ExecutionError.D201_CalibratorIsBusy, commandInfo);
            return false;
        }

        /// <summary>
        /// Works like GetCalibratorMeasureValue but also appends the sensor's raw value and its
        /// unit. Current, Voltage, MilliVoltage, Frequency, Pulse and HARTCurrent are not listed
        /// here, so they fall to D200.
        /// </summary>
        private static bool GetCalibratorUpperMeasureValue(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                var channel = UI.Base.ChannelManager.Entity.CurrentChannels[0];
                string mv = string.Empty;
                switch (channel.FunctionType)
                {
                    case FunctionType.NullFunction:
                    case FunctionType.Connections:
                    case FunctionType.NonPowered:
                    case FunctionType.Contact:
                    case FunctionType.PWMOutput:
                    case FunctionType.PulseCount:
                    case FunctionType.SIOSwitch:
                    case FunctionType.ExternalSwitch3:
                    case FunctionType.JBox:
                    case FunctionType.FrequencyGenerator:
                    case FunctionType.Characterize:
                        // Reply format: "FunctionType,PVText,UnitId,RawValueText,RawUnitId".
                        mv = string.Format("{0},{1},{2},{3},{4}", channel.FunctionType.ToString(), channel.PVText, channel.PV.Unit.Id, channel.SensorRawVar.ValueText, channel.SensorRawVar.Unit.Id);
                        break;
                    case FunctionType.Switch:
                        mv = string.Format("{0},{1}", channel.FunctionType.ToString(), (channel as SOLVIZA.Module.ElectricM.Channels.EMSwitchChannel).CurrentStatus.ToString());
                        break;
                    default:
                        AddMessageToErrorQueue(ExecutionError.D200_CommandNotExecuted, commandInfo);
                        return false;
                }
                ScpiListener.Entity.WriteToOutBuffer(mv);
                return true;
            }
            else
            {
                AddMessageToErrorQueue(ExecutionError.D201_CalibratorIsBusy, commandInfo);
                return false;
            }
        }

        /// <summary>
        /// 获取MCH的功能类型
        /// </summary>
        /// <param name="commandInfo"></param>
        /// <returns></returns>
        private static bool GetCalibratorMeasureFunction(CommandInfo commandInfo)
        {
            if (IsCalibratorMode && IsMCHOnline)
            {
                SOLVIZA.Module.BaseChannels.BaseChannel channel =  UI.Base.ChannelManager.Entity.CurrentChannels[0];
                // Writes only the enum name of the channel's function type.
                ScpiListener.Entity.WriteToOutBuffer(channel.FunctionType.ToString());
                return true;
            }
            AddMessageToErrorQueue(ExecutionError.D201_CalibratorIsBusy, commandInfo);
            return false;
        }

        #endregion

    }
    #endregion
}
