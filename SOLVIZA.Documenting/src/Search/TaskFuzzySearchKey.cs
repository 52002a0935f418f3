using System.Collections.Generic;
using SOLVIZA.Documenting.DataInterface.Search;

namespace SOLVIZA.Documenting.Search
{
    /// <summary>
    /// The words a task is found by: its name, serial number, owner, location and note, and the
    /// operators who tested it with the count of their results. Stored as DITaskFuzzySearchKey.
    /// </summary>
    public class TaskFuzzySearchKey
    {
        public string Name { get; set; }
        public string SN { get; set; }
        public string Owner { get; set; }
        public string Location { get; set; }
        public string Note { get; set; }
        public Dictionary<string, int> OperatorDic { get; set; }

        public TaskFuzzySearchKey(DITaskFuzzySearchKey diInfo)
        {
            Name = diInfo.Name;
            SN = diInfo.SN;
            Owner = diInfo.Owner;
            Location = diInfo.Location;
            Note = diInfo.Note;
            OperatorDic = diInfo.OperatorDic;
        }
    }
}
