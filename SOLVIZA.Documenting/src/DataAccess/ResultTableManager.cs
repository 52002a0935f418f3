/*
 * Gives the rest of the program one static entry point for stored test results, and keeps each
 * instrument's cached summary in step with the result rows. Reads and searches go straight to
 * ResultTable, which owns the SQL for the result table. Add, the two Delete overloads and
 * DeleteTaskResults also load the related DIInstrument through InstrumentTableManager. They adjust
 * its ResultCount and its SearchKey.OperatorDic, a map from operator name to the number of results
 * that operator has, and save it back. The delete methods get their SQL text from ResultTable and
 * run it through TSQLiteHelper.ExcuteCommand, which wraps the list in one transaction. The result
 * write and the instrument update are separate calls, so they are not part of one transaction.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Instruments;
using System.Data.SQLite;
using SOLVIZA.Documenting.Helper;
using SOLVIZA.Documenting.Base;
using ProtoBuf;
using SOLVIZA.Documenting.Search;

namespace SOLVIZA.Documenting.DataAccess
{
    public class ResultTableManager
    {
        /// <summary>
        /// 获取结果总数
        /// </summary>
        /// <returns>结果总数</returns>
        public static int GetResultCount()
        {
            // The count comes from ResultTable itself, not from the per-instrument ResultCount
            // caches that the write methods maintain.
            return ResultTable.GetTotalCount();
        }


        /// <summary>
        /// Answered by ResultTable for one instrument ID, not by reading that instrument's cached
        /// ResultCount.
        /// </summary>
        public static int GetResultCountByInstrument(Guid instrumentID)
        {
            return ResultTable.GetResultCountByInstrument(instrumentID);
        }
                
        /// <summary>
        /// 查询ID是否已经存在
        /// </summary>
        /// <param name="id"></param>
        /// <returns>已存在,true;不存在,false</returns>
        public static bool IsGuidExist(Guid id)
        {
            // Delegates to ResultTable.IsGuidExit, whose name is spelled that way, so callers can
            // test an ID before adding a result with it.
            return ResultTable.IsGuidExit(id);
        }

        /// <summary>
        /// 加载对应ID的结果信息
        /// </summary>
        /// <param name="id">结果ID</param>
        /// <returns>返回结果</returns>
        public static DITResultInfo Load(Guid id)
        {
            // Returns the full DITResultInfo; the Delete(Guid) overload relies on it to get
            // InstrumentID and Operator before deleting.
            return ResultTable.Load(id);
        }


        /// <summary>
        /// 加载对应ID的结果
        /// </summary>
        /// <param name="taskID">任务ID</param>
        /// <returns>结果数据</returns>
        public static List<DITRsultInfoHeader> LoadResultsByTaskID(Guid taskID)
        {
            // Returns header records only (DITRsultInfoHeader), not full results; call Load with a
            // header's ID to get the full data.
            return ResultTable.LoadResultsByTaskID(taskID);
        }

        /// <summary>
        /// 加载对应ID的结果
        /// </summary>
        /// <param name="taskID">任务ID</param>
        /// <param name="start">起始索引</param>
        /// <param name="count">返回的结果数量</param>
        /// <returns>结果数据</returns>
        public static List<DITRsultInfoHeader> LoadResultsByTaskID(Guid taskID, int start, int count)
        {
            // Paged form of the task query: start is the number of rows to skip and count is the
            // page size, so start 20 and count 10 asks for the third page of ten.
            return ResultTable.LoadResultsByTaskID(taskID, start, count);
        }

        /// <summary>
        /// 添加结果记录
        /// </summary>
        /// <param name="result"></param>
        public static void Add(DITResultInfo result)
        {
            // The result row is written first; the instrument cache below is updated only
            // afterwards and in a separate call.
            ResultTable.Add(result);

            //添加检测记录，更新仪器中检测结果的搜索源

            //得到结果对应的仪器，增加对应Result的仪器数量
            DIInstrument iInfo = InstrumentTableManager.Load(result.InstrumentID);
            // When InstrumentID matches no stored instrument, the result stays added and no
            // counter changes.
            if (iInfo!=null)
            {
                iInfo.ResultCount += 1;

                //增加操作员记录
                if (!String.IsNullOrEmpty(result.Operator))
                {
                    // The dictionary can be null, for example after DeleteTaskResults sets it to
                    // null, so it is created on first use.
                    if (iInfo.SearchKey.OperatorDic == null)
                        iInfo.SearchKey.OperatorDic = new Dictionary<string, int>();

                    // Counts results per operator: the first result by operator "A" adds "A" with
                    // 1, and a second one raises it to 2.
                    if (iInfo.SearchKey.OperatorDic.ContainsKey(result.Operator))
                        iInfo.SearchKey.OperatorDic[result.Operator]++;
                    else
                        iInfo.SearchKey.OperatorDic.Add(result.Operator, 1);
                }
                //保存
                InstrumentTableManager.Update(iInfo);
            }
        }


        /// <summary>
        /// 更新结果
        /// </summary>
        /// <param name="result">要更新的结果</param>
        public static void Update(DITResultInfo result)
        {
            ResultTable.Update(result);
        }


        /// <summary>
        /// 删除结果
        /// 
        /// </summary>
        /// <param name="id">结果Id</param>
        public static void Delete(Guid id)
        {
            // Loads the full record first because the other overload needs InstrumentID and
            // Operator to update the cache; an unknown ID does nothing.
            DITResultInfo result = ResultTableManager.Load(id);
            if (result != null)
                ResultTableManager.Delete(result);
        }


        /// <summary>
        /// 删除对应ID的结果
        /// </summary>
        /// <param name="result">要删除的结果信息</param>
        public static void Delete(DITResultInfo result)
        {
            List<string> commands = new List<string>();

            // The delete runs as a one-item command list, so it goes through the transactional
            // ExcuteCommand overload.
            commands.Add(ResultTable.DeleteCommandText(result.ID));

            int count = TSQLiteHelper.ExcuteCommand(commands);

            //更新仪器中缓存的任务数量跟搜索源
            DIInstrument iInfo = InstrumentTableManager.Load(result.InstrumentID);
            if (iInfo != null)
            {
                iInfo.ResultCount -=1;
                // Operator bookkeeping is skipped when the result has no operator or the
                // dictionary is null or empty; only ResultCount is then reduced.
                if(!String.IsNullOrEmpty(result.Operator) && 
                    iInfo.SearchKey.OperatorDic!=null && 
                    iInfo.SearchKey.OperatorDic.Keys != null &&
                    iInfo.SearchKey.OperatorDic.Keys.Count > 0)
                {
                    if (iInfo.SearchKey.OperatorDic.ContainsKey(result.Operator))
                    {
                        // Mirrors Add: an operator with count 2 drops to 1, and one with count 1
                        // is removed, so the map holds only operators that still have results.
                        if (iInfo.SearchKey.OperatorDic[result.Operator] > 1)
                            iInfo.SearchKey.OperatorDic[result.Operator]--;
                        else
                            iInfo.SearchKey.OperatorDic.Remove(result.Operator);
                    }
                }
                InstrumentTableManager.Update(iInfo);
            }
        }

        /// <summary>
        /// 删除对应任务的所有结果
        /// </summary>
        /// <param name="taskID">任务ID</param>
        public static void DeleteTaskResults(Guid taskID)
        {
            List<string> commands = new List<string>();

            // All results of the task are removed with a single statement from
            // ResultTable.DeleteTaskResultsCommandText.
            commands.Add(ResultTable.DeleteTaskResultsCommandText(taskID));

            int count = TSQLiteHelper.ExcuteCommand(commands);

            //更新任务中缓存的任务数量跟搜索源
            DIInstrument iInfo = InstrumentTableManager.Load(taskID);
            if (iInfo != null)
            {
                // The cached count and operator map are reset outright, not reduced one result at
                // a time.
                iInfo.ResultCount = 0;
                iInfo.SearchKey.OperatorDic = null;
                InstrumentTableManager.Update(iInfo);
            }
        }

        /// <summary>
        /// 删除所有结果
        /// </summary>
        public static void DeleteAll()
        {
            List<string> commands = new List<string>();
            // Runs the statement from ResultTable.DeleteAllCommandText through the same
            // transactional command-list path as the other deletes.
            commands.Add(ResultTable.DeleteAllCommandText());

            int count = TSQLiteHelper.ExcuteCommand(commands);

            //重置仪器中缓存的结果数量跟搜索源
            InstrumentTable.ResetResultCountSearchKey();
        }

        /// <summary>
        /// 搜索结果数量
        /// </summary>
        /// <param name="condication">搜索条件</param>
        /// <returns>搜索数量</returns>
        public static int GetSCPISearchCount(SCPIResultSearchCondition condication)
        {
            // Pair this with GetSCPISearchResults: this gives the total number of matches, for
            // example to work out how many pages there are.
            return ResultTable.GetSCPISearchCount(condication);
        }

        /// <summary>
        /// 返回搜索的结果
        /// </summary>
        /// <param name="condication">搜索条件</param>
        /// <param name="offset">起始位置</param>
        /// <param name="count">结果数量</param>
        /// <returns></returns>
        public static List<DITRsultInfoHeader> GetSCPISearchResults(SCPIResultSearchCondition condication,
                                                                 int offset,
                                                                 int count)
        {
            // offset rows are skipped and at most count headers are returned, so offset 40 and
            // count 20 gives matches 41 to 60.
            return ResultTable.GetSCPISearchResults(condication, offset, count);
        }
        
        /// <summary>
        /// 获取多个结果
        /// </summary>
        /// <param name="ids">结果Guid数组</param>
        /// <returns>结果信息数组</returns>
        public static DITResultInfo[] LoadResults(string[] ids)
        {
            // IDs are passed as strings, not Guids, and ResultTable resolves them.
            return ResultTable.LoadResults(ids);
        }

        /// <summary>
        /// 从二进制数据中获取ResultInfo
        /// </summary>
        /// <param name="data">二进制数据</param>
        /// <returns>解析出来的ResultInfo</returns>
        public static DITResultInfo LoadInstrumentResult(byte[] data)
        {
            // Builds a DITResultInfo from bytes the caller already holds; the conversion is done
            // inside ResultTable.
            return ResultTable.LoadInstrumentResult(data);
        }
    }
}
