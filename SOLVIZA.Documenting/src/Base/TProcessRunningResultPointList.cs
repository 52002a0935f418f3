/*
 * Keeps running result points in three fixed lists, one per repeat index (0, 1 and 2), and finds
 * each point by the running point it belongs to. Find gives a point's position in its repeat's
 * list. The running-point indexer reads that entry or, on assignment, replaces it or appends a new
 * one. ConvertToResultPointList turns the non-empty lists into a TResultProcessPointList. Example:
 * lists holding 2, 0 and 3 points give ActualRunningResultPointCount 5.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLVIZA.Documenting.Base
{
    public class TProcessRunningResultPointList
    {
        public int ActualRunningResultPointCount
        {
            get
            {
                int totalResultPointCount = 0;
                foreach (var list in _Lists)
                {
                    if (list != null)
                        totalResultPointCount += list.Count;
                }
                return totalResultPointCount;
            }
        }

        /// <summary>
        /// The array always has three slots, so valid repeat indexes are 0 to 2; the indexers and
        /// the conversion loop rely on this size.
        /// </summary>
        private List<TProcessRunningResultPoint>[] _Lists = { new List<TProcessRunningResultPoint>(), new List<TProcessRunningResultPoint>(), new List<TProcessRunningResultPoint>() };
        /// <summary>
        /// Any index outside 0..2 gives null instead of throwing, so every caller null-checks the
        /// result.
        /// </summary>
        public List<TProcessRunningResultPoint> this[int repeatIndex] { get { if (repeatIndex >= 0 && repeatIndex < _Lists.Length) return _Lists[repeatIndex]; return null; } }
        private TProcessRunningResultPoint this[int repeatIndex, int index]
        {
            get
            {
                var list = this[repeatIndex];
                if (list != null && index >= 0 && index <= list.Count)
                    return list[index];
                return null;
            }
            set
            {
                var list = this[repeatIndex];
                if (list != null && index >= 0 && index <= list.Count)
                    list[index] = value;
            }
        }
        public TProcessRunningResultPoint this[TRunningPoint runningPoint]
        {
            get
            {
                if (runningPoint != null)
                {
                    // When the point is absent, Find returns -1, and the two-index getter then
                    // returns null because -1 fails its index >= 0 test.
                    var index = Find(runningPoint);
                    return this[runningPoint.RepeatIndex, index];
                }
                return null;
            }
            set
            {
                var index = Find(runningPoint);
                // An existing entry for this running point is replaced in place, and a new one is
                // appended to its repeat's list. If the repeat index is outside 0..2, Find returns
                // -1 and the list lookup gives null, so nothing is stored.
                if (index >= 0) this[runningPoint.RepeatIndex, index] = value;
                else if (index == -1)
                {
                    var list = this[runningPoint.RepeatIndex];
                    if (list != null)
                        list.Add(value);
                }
            }
        }

        public void Clear()
        {
            foreach (var list in _Lists)
            {
                if (list != null)
                    list.Clear();
            }
        }

        public int Find(TRunningPoint runningPoint)
        {
            return Find(this[runningPoint.RepeatIndex], runningPoint);
        }

        public static int Find(List<TProcessRunningResultPoint> points, TRunningPoint runngingPoint)
        {
            int index = 0;
            if (points != null)
            {
                foreach (var point in points)
                {
                    // Matching uses == on the running point, and only the first match's position
                    // is returned.
                    if (point.RunningPoint == runngingPoint)
                        return index;
                    index++;
                }
            }
            return -1;
        }

        public TResultProcessPointList ConvertToResultPointList()
        {
            List<List<TResultProcessPoint>> resultLists = new List<List<TResultProcessPoint>>(3);
            for (var i = 0; i < 3; i++)
            {
                var lastList = this[i];
                // Empty repeats are skipped, so positions shift. Example: if repeat 0 is empty and
                // repeat 1 has points, repeat 1 becomes the first list of the result.
                if (lastList != null && lastList.Count > 0)
                {
                    var list = lastList.Select(runningResultPoint => runningResultPoint.ProcessResultPoint).ToList();
                    resultLists.Add(list);
                }
            }

            return new TResultProcessPointList(resultLists);
        }
    }
}
