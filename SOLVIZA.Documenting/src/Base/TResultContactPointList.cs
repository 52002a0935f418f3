/*
 * Keeps contact-point test results grouped by repeat. Each list slot is one repeat and holds a
 * dictionary keyed by the integer value of a SwitchStatus. Points are stored through the two
 * indexers: the two-key indexer creates a repeat's dictionary when it is needed, and the private
 * setter pads the list so a repeat past the end can be written. The statistics methods walk the
 * repeats in order and skip repeats that lack the status they need. The implicit operators move
 * the whole structure to and from its serializable DITResultContactPointList form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmasCE.Application.Core;
using XmasCE.Formulae;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.DataInterface.Base;

namespace SOLVIZA.Documenting.Base
{
    public class TResultContactPointList
    {
        public List<Dictionary<int, TResultContactPoint>> List { get { return _List; } }
        public int Count { get { return _List.Count; } }
        /// <summary>
        /// Returns null for any repeatIndex at or beyond Count. A slot that was padded but never
        /// filled returns an empty dictionary instead.
        /// </summary>
        public Dictionary<int, TResultContactPoint> this[int repeatIndex]
        {
            get
            {
                if (repeatIndex < _List.Count)
                    return _List[repeatIndex];
                else
                    return null;
            }
            // Writing inside the list replaces the slot. Writing past the end first fills the gap
            // with empty dictionaries so the value lands exactly at repeatIndex. With Count 1 and
            // repeatIndex 3, slots 1 and 2 get empty dictionaries and the value goes to slot 3.
            private set
            {
                if (repeatIndex < _List.Count)
                    _List[repeatIndex] = value;
                else
                {
                    for (int i = _List.Count; i < repeatIndex; i++)
                        _List.Add(new Dictionary<int, TResultContactPoint>(2));

                    _List.Add(value);
                }
            }
        }
        /// <summary>
        /// Null means either the repeat does not exist or it has no point for that status.
        /// </summary>
        public TResultContactPoint this[int repeatIndex, SwitchStatus status]
        {
            get
            {
                Dictionary<int, TResultContactPoint> dict = this[repeatIndex];
                if (dict != null && dict.ContainsKey((int)status))
                    return dict[(int)status];
                else
                    return null;
            }
            set
            {
                Dictionary<int, TResultContactPoint> dict = this[repeatIndex];
                // dict is null only when repeatIndex is at or past Count, because padded slots
                // hold empty dictionaries. The new dictionary then goes through the private
                // setter, which pads the list up to repeatIndex.
                if (dict == null)
                {
                    dict = new Dictionary<int, TResultContactPoint>(2);
                    dict[(int)status] = value;
                    this[repeatIndex] = dict;
                }
                else
                    dict[(int)status] = value;
            }
        }

        /// <summary>
        /// The constructor from DITResultContactPointList relies on this initializer, while the
        /// other constructor replaces it with the caller's list.
        /// </summary>
        private List<Dictionary<int, TResultContactPoint>> _List = new List<Dictionary<int, TResultContactPoint>>(3);

        public TResultContactPointList(List<Dictionary<int, TResultContactPoint>> list)
        {
            _List = list;
        }
        /// <summary>
        /// Puts each stored point back under its repeat and status.
        /// </summary>
        public TResultContactPointList(DITResultContactPointList diList)
        {
            // A null ResultPoints leaves the list empty. Repeats that get no point stay as empty
            // padded slots.
            if (diList.ResultPoints != null)
                foreach (DITResultContactPoint diPoint in diList.ResultPoints)
                    this[diPoint.RepeatIndex, diPoint.SwStatus] = diPoint;
        }
        public void Clear()
        {
            _List.Clear();
        }
        /// <summary>
        /// Returns the signed deviation of ActionValue from setPoint with the largest magnitude,
        /// over the repeats that have the status, or null when none do. Deviations +0.2, -0.5 and
        /// +0.3 give -0.5. On equal magnitudes the earlier repeat is kept because the comparison is
        /// strict.
        /// </summary>
        public TValue GetMaxSetPointDiviation(TValue setPoint, SwitchStatus status)
        {
            TValue value = null;

            foreach (Dictionary<int, TResultContactPoint> dit in List)
            {
                if (dit != null && dit.ContainsKey((int)status))
                {
                    TValue d = dit[(int)status].ActionValue - setPoint;
                    if (value == null)
                        value = d;

                    if (Math.Abs(value.Value) < Math.Abs(d.Value))
                        value = d;
                }
            }
            return value;
        }
        /// <summary>
        /// For each repeat that holds both an APV and a RestorePV point, takes APV minus RestorePV
        /// and keeps the result with the largest magnitude, sign included. Repeats with only one of
        /// the two are skipped, and null is returned when no repeat has both.
        /// </summary>
        public TValue GetMaxDifferentialGap()
        {
            TValue value = null;

            foreach (Dictionary<int, TResultContactPoint> dit in List)
            {
                if (dit != null && dit.ContainsKey((int)SwitchStatus.APV) && dit.ContainsKey((int)SwitchStatus.RestorePV))
                {
                    TValue d = dit[(int)SwitchStatus.APV].ActionValue - dit[(int)SwitchStatus.RestorePV].ActionValue;
                    if (value == null)
                        value = d;

                    if (Math.Abs(value.Value) < Math.Abs(d.Value))
                        value = d;
                }
            }
            return value;
        }


        /// <summary>
        /// Averages the ActionValue of the status over the repeats that have it and reports the
        /// highest minus the lowest through maxDiff. Values 10.0, 10.4 and 9.8 give about 10.067
        /// and a maxDiff of 0.6. The result's decimals come from the last contributing point. With
        /// no match it returns null and maxDiff stays 0.
        /// </summary>
        public TValue GetSwitchingValueAvg(SwitchStatus status, out double maxDiff)
        {
            double value = 0;
            int ct = 0, decimals = 0;
            maxDiff = 0;
            double max = 0, min = 0;
            foreach (Dictionary<int, TResultContactPoint> dic in List)
            {
                if (dic != null && dic.ContainsKey((int)status))
                {
                    if (ct == 0)
                        max = min = dic[(int)status].ActionValue.Value;
                    else
                    {
                        if (max < dic[(int)status].ActionValue.Value)
                            max = dic[(int)status].ActionValue.Value;
                        if (min > dic[(int)status].ActionValue.Value)
                            min = dic[(int)status].ActionValue.Value;
                    }

                    // The running sum goes through TValue addition and back to double on each
                    // step.
                    value = (double)((TValue)value + dic[(int)status].ActionValue);
                    ct++;
                    decimals = dic[(int)status].ActionValue.Decimals;
                }
            }

            if (ct > 0)
            {
                maxDiff = Math.Abs(max - min);
                return new TValue(value / ct, decimals);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the SetValue of the first non-null point found, scanning repeats in list order
        /// and each repeat in its dictionary's enumeration order. Returns null if there is none.
        /// </summary>
        public TValue GetSetpointValue()
        {
            foreach (Dictionary<int, TResultContactPoint> dict in List)
            {
                if (dict == null)
                    continue;
                foreach (TResultContactPoint point in dict.Values)
                {
                    if (point != null)
                        return point.SetValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Flattens every point of every repeat into one list, in repeat order. An empty outer list
        /// gives null, but a list of only empty dictionaries gives an empty list. The capacity is
        /// set to the total point count.
        /// </summary>
        public List<DITResultContactPoint> ConvertToDIResultPoints()
        {
            int count = Count;
            if (count == 0)
                return null;
            List<DITResultContactPoint> list = new List<DITResultContactPoint>(_List.Sum(l => l == null ? 0 : l.Count));
            foreach (Dictionary<int, TResultContactPoint> dict in _List)
            {
                if (dict != null)
                {
                    foreach (TResultContactPoint p in dict.Values)
                    {
                        list.Add(p);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Each direction builds a new object through a constructor.
        /// </summary>
        public static implicit operator TResultContactPointList(DITResultContactPointList resultPointList)
        {
            return new TResultContactPointList(resultPointList);
        }
        public static implicit operator DITResultContactPointList(TResultContactPointList resultPointList)
        {
            return new DITResultContactPointList(resultPointList);
        }
    }

    /// <summary>
    /// Holds a contact value with its lower and upper bounds. The second constructor takes the
    /// three numbers from a DIElectricContactPoint.
    /// </summary>
    public class ElectricContactPoint
    {
        private double _contactValue;

        public double ContactValue
        {
            get { return _contactValue; }
            set { _contactValue = value; }
        }
        private double _contactLower;

        public double ContactLower
        {
            get { return _contactLower; }
            set { _contactLower = value; }
        }
        private double _contactUpper;

        public double ContactUpper
        {
            get { return _contactUpper; }
            set { _contactUpper = value; }
        }

        public ElectricContactPoint(double value, double lower, double upper)
        {
            ContactValue = value;
            ContactLower = lower;
            ContactUpper = upper;
        }
        public ElectricContactPoint(DIElectricContactPoint diPoint)
            : this(diPoint.ContactValue, diPoint.ContactLower, diPoint.ContactUpper)
        {

        }

    }
}
