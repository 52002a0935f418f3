using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Core.DataManager
{
    /// <summary>
    /// A data-view plug-in that DataManagers loads: its button on the data manager screen, its
    /// screen, and the stored results it keeps.
    /// </summary>
    public interface IDataView
    {
        /// <summary>
        /// Views reporting false are not loaded.
        /// </summary>
        bool DMVisible { get; }
        string DMName { get; }
        Image DMImage { get; }
        Image DMActiveImage { get; }
        int DM_Max { get; }
        int DMIndex { get; set; }
        string ProgressText { get; }
        void DMShow();
        int GetResultCount();
        List<string> GetResultInfos(int start, int count);
        bool DeleteResult(string name);
        bool DeleteAllResult();
    }
}
