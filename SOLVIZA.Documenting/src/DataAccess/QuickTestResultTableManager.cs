/*
 * Public static entry point for quick test results that passes loads, counts, adds and updates
 * straight to QuickTestResultTable. Deletes take SQL text from that table and run it as a one-item
 * list through TSQLiteHelper.ExcuteCommand. Unlike instrument deletion, no other table is touched.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Documenting.DataInterface.QuickTest;
using SOLVIZA.Documenting.Helper;

namespace SOLVIZA.Documenting.DataAccess
{
    public class QuickTestResultTableManager
    {
        #region Quick Test Data Interfaces

        public static int GetResultCount()
        {
            return QuickTestResultTable.GetTotalCount();
        }

        public static bool IsGuidExist(Guid id)
        {
            return QuickTestResultTable.IsGuidExit(id);
        }

        public static DIQuickTestResult Load(Guid id)
        {
            return QuickTestResultTable.Load(id);
        }

        public static List<DIQuickTestResultHeader> LoadResults(int start, int count)
        {
            return QuickTestResultTable.LoadResults(start, count);
        }


        public static void Add(DIQuickTestResult result)
        {
            QuickTestResultTable.Add(result);
        }

        public static void Update(DIQuickTestResult result)
        {
            QuickTestResultTable.Update(result);
        }

        /// <summary>
        /// An ID with no row simply affects no rows.
        /// </summary>
        public static void Delete(Guid id)
        {
            List<string> sqlTextList = new List<string>();
            sqlTextList.Add(QuickTestResultTable.DeleteCommandText(id));
            int effectiveRows = TSQLiteHelper.ExcuteCommand(sqlTextList);
        }
        /// <summary>
        /// A single command removes every row whose id is in ids.
        /// </summary>
        public static void DeleteResults(string[] ids)
        {
            List<string> sqlTextList = new List<string>();
            sqlTextList.Add(QuickTestResultTable.DeleteCommandTexts(ids));
            int effectiveRows = TSQLiteHelper.ExcuteCommand(sqlTextList);
        }

        public static void DeleteAll()
        {
            List<string> sqlTextList = new List<string>();
            sqlTextList.Add(QuickTestResultTable.DeleteAllCommandText());
            int effectiveRows = TSQLiteHelper.ExcuteCommand(sqlTextList);
        }
        #endregion
    }
}
