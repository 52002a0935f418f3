using System.Collections.Generic;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// The result points of a process test, one list for each repeat that has points.
    /// </summary>
    public class TResultProcessPointList
    {
        private List<List<TResultProcessPoint>> _List;

        public int Count { get { return _List.Count; } }

        /// <summary>
        /// The points of a repeat, or null past the last repeat.
        /// </summary>
        public List<TResultProcessPoint> this[int repeatIndex]
        {
            get { return repeatIndex >= 0 && repeatIndex < _List.Count ? _List[repeatIndex] : null; }
        }

        /// <summary>
        /// The points of a repeat that were run in the direction, in their order; null past the
        /// last repeat.
        /// </summary>
        public List<TResultProcessPoint> this[int repeatIndex, ProcessDirection direction]
        {
            get
            {
                List<TResultProcessPoint> points = this[repeatIndex];
                return points == null ? null : points.FindAll(p => p.ProcessDirection == direction);
            }
        }

        public TResultProcessPointList(List<List<TResultProcessPoint>> lists)
        {
            _List = lists;
        }

        /// <summary>
        /// Rebuilds the repeats from the stored points, which carry their repeat index.
        /// </summary>
        public TResultProcessPointList(DITResultProcessPointList diList)
        {
            _List = new List<List<TResultProcessPoint>>(3);
            SortedDictionary<int, List<TResultProcessPoint>> repeats = new SortedDictionary<int, List<TResultProcessPoint>>();
            if (diList.ResultPoints != null)
            {
                foreach (DITResultProcessPoint diPoint in diList.ResultPoints)
                {
                    TResultProcessPoint point = diPoint;
                    if (!repeats.ContainsKey(point.RepeatIndex))
                        repeats.Add(point.RepeatIndex, new List<TResultProcessPoint>());
                    repeats[point.RepeatIndex].Add(point);
                }
            }
            _List.AddRange(repeats.Values);
        }

        public List<DITResultProcessPoint> ConvertToDIResultPoints()
        {
            List<DITResultProcessPoint> list = new List<DITResultProcessPoint>();
            foreach (List<TResultProcessPoint> points in _List)
                foreach (TResultProcessPoint point in points)
                    list.Add(point);
            return list;
        }

        public static implicit operator TResultProcessPointList(DITResultProcessPointList resultPointList)
        {
            return resultPointList == null ? null : new TResultProcessPointList(resultPointList);
        }

        public static implicit operator DITResultProcessPointList(TResultProcessPointList resultPointList)
        {
            return resultPointList == null ? null : new DITResultProcessPointList(resultPointList);
        }
    }
}
