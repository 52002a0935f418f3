/*
 * Turns pressure ranges into switch points at their lower and upper ends. Points from several
 * ranges whose values agree within PressureMultiRangeManager.Tolerance are merged into one point
 * that lists all its source ranges. GetSplitPoints makes the pair of points for one range, and
 * MergeSplitPoints converts a whole list to one unit, sorts it and groups near-equal values. Both
 * conversion and merging change the passed points in place.
 */
using System;
using System.Collections.Generic;
using XmasCE.Application.Core;

namespace SOLVIZA.Module
{
    public class SplitPoint
    {
        /// <summary>
        /// 切换点的单位
        /// </summary>
        public PressureUnit PUnit { get; private set; }

        /// <summary>
        /// 某个切换点的值(标称值)
        /// </summary>
        public double StandValue { get; private set; }
        /// <summary>
        /// Returns the same list object as the public field _StandRawRangeList, so additions
        /// through either are seen by both.
        /// </summary>
        public List<Common.TPressureRange> StandRawRangeList { get { return _StandRawRangeList; } }

        /// <summary>
        /// The constructor is protected, so code outside subclasses gets points only through
        /// GetSplitPoints.
        /// </summary>
        protected SplitPoint() { }

        /// <summary>
        /// 切换显示单位
        /// </summary>
        public void ConvertToUnit(PressureUnit targetUnit)
        {
            if (targetUnit == null)
                return;
            // Only StandValue is converted; the ranges in StandRawRangeList keep their own units.
            if (PUnit != targetUnit)
            {
                StandValue = Unit.Convert(StandValue, PUnit, targetUnit);
                PUnit = targetUnit;
            }
        }

        /// <summary>
        /// 将目标量程转为切换点, 如果没有目标单位，则使用量程本身单位.
        /// </summary>
        /// <returns>切换点集合,0点为量程下限，1点为量程上限</returns>
        public static SplitPoint[] GetSplitPoints(Common.TPressureRange rawRange,
            PressureUnit targetUnit)
        {
            if (rawRange == null)
                return null;
            SplitPoint start = new SplitPoint();
            SplitPoint end = new SplitPoint();
            // Index 0 holds the LRV point and index 1 the URV point. Each point has its own list,
            // and both lists hold the same range.
            SplitPoint[] splitPoints = { start, end };
            start._StandRawRangeList.Add(rawRange);
            end._StandRawRangeList.Add(rawRange);
            if (targetUnit == null)
            {
                end.PUnit = start.PUnit = rawRange.PUnit;
                start.StandValue = rawRange.LRV;
                end.StandValue = rawRange.URV;
            }
            else
            {
                end.PUnit = start.PUnit = targetUnit;
                start.StandValue = Unit.Convert(rawRange.LRV, rawRange.PUnit, targetUnit);
                end.StandValue = Unit.Convert(rawRange.URV, rawRange.PUnit, targetUnit);
            }
            return splitPoints;
        }

        public List<Common.TPressureRange> _StandRawRangeList = new List<Common.TPressureRange>();

        /// <summary>
        /// 将功能的一组切换点转为标称值一致的切换点. 若未传入目标单位，则返回null
        /// </summary>
        public static List<SplitPoint> MergeSplitPoints(
            List<SplitPoint> rawList,
            PressureUnit targetUnit)
        {
            if (rawList == null || rawList.Count <= 0 || targetUnit == null)
                return null;
            // A single point is converted and the input list itself is returned, not a new list.
            if (rawList.Count == 1)
            {
                rawList[0].ConvertToUnit(targetUnit);
                return rawList;
            }
            List<SplitPoint> result = new List<SplitPoint>();
            foreach (SplitPoint point in rawList)
            {
                point.ConvertToUnit(targetUnit);
            }

            // The sort is in place, so the caller's list order changes too.
            rawList.Sort(
                delegate(SplitPoint x, SplitPoint y)
                {
                    if (x.StandValue < y.StandValue)
                        return -1;
                    else if (x.StandValue > y.StandValue)
                        return 1;
                    else
                        return 0;
                }
                );
            for (int i = 0; i < rawList.Count; i++)
            {
                SplitPoint p1 = rawList[i];
                for (int j = i + 1; j < rawList.Count; j++)
                {
                    SplitPoint p2 = rawList[j];
                    // Each later point is compared with the group's first point p1, not with the
                    // previous point. With a tolerance of 1, the values 0, 0.8 and 1.6 put 0.8 in
                    // the group of 0, and 1.6 starts a new group.
                    if (p2.StandValue <= p1.StandValue + PressureMultiRangeManager.Tolerance &&
                        p2.StandValue >= p1.StandValue - PressureMultiRangeManager.Tolerance)
                    {
                        // The merged points' ranges are added to p1's list. Setting i to j lets
                        // the outer loop's increment skip the merged points.
                        p1.StandRawRangeList.AddRange(p2.StandRawRangeList.ToArray());
                        i = j;
                    }
                    else
                    {
                        // Because the list is sorted, the first point outside the tolerance ends
                        // the group.
                        break;
                    }
                }

                result.Add(p1);
            }
            return result;
        }

        static Comparison<SplitPoint> sSplitComparer;

    }
}
