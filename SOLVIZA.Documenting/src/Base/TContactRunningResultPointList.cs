/*
 * Keeps contact result points grouped by repeat: each list slot is one repeat, holding a
 * dictionary from the integer value of a SwitchStatus to the point recorded for that status.
 * Writers go through the two-key indexer, which grows the list on demand. Readers ask for one
 * point, count all points, convert the whole set into TResultContactPoint dictionaries, or scan
 * every repeat for the largest signed deviation. All of these share the single _List, which the
 * List property also hands out, so changes made through it are seen by every query.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using XmasCE.Application.Core;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Documenting.Base
{
    public class TContactRunningResultPointList
    {
        private List<Dictionary<int, TContactRunningResultPoint>> _List = new List<Dictionary<int, TContactRunningResultPoint>>(3);

        #region Properties

        public List<Dictionary<int, TContactRunningResultPoint>> List
        {
            get { return _List; }
        }

        /// <summary>
        /// Sums the entries of every non-null repeat dictionary, so padded empty repeats add
        /// nothing; repeats holding 2, 0 and 1 points give 3.
        /// </summary>
        public int ActualRunningResultPointCount
        {
            get
            {
                int count = 0;
                foreach (var point in _List)
                {
                    if (point != null)
                        count += point.Count;
                }
                return count;
            }
        }

        #endregion

        #region Constructor TContactRunningResultPointList()

        public TContactRunningResultPointList()
        {
        }

        #endregion

        #region method Dictionary<int, TContactRunningResultPoint> this[int index]

        /// <summary>
        /// Reading an index at or past the end returns null instead of throwing; repeatIndex must
        /// not be negative, because a negative value passes the check and List&lt;T&gt; then
        /// throws.
        /// </summary>
        public Dictionary<int, TContactRunningResultPoint> this[int repeatIndex]
        {
            get
            {
                if (repeatIndex < _List.Count)
                    return _List[repeatIndex];
                return null;
            }
            private set
            {
                // Inside the list the slot is replaced. Past the end, the gap is filled with empty
                // dictionaries so the value lands exactly at repeatIndex: with two slots, writing
                // index 4 adds empty slots 2 and 3, then the value at 4.
                if (repeatIndex < _List.Count)
                {
                    _List[repeatIndex] = value;
                }
                else
                { 
                    //逐步增加
                    for (int i = _List.Count; i < repeatIndex; i++)
                        _List.Add(new Dictionary<int, TContactRunningResultPoint>(2));
                    _List.Add(value);
                }
            }
        }

        #endregion

        #region method TContactRunningResultPoint this[int repeatIndex, SwitchStatus status]

        public TContactRunningResultPoint this[int repeatIndex, SwitchStatus status]
        {
            get
            {
                Dictionary<int, TContactRunningResultPoint> contactResultPointDic = this[repeatIndex];
                // Returns null when the repeat is missing or has no entry for the status; both
                // keys must exist to get a point.
                if (contactResultPointDic != null && contactResultPointDic.ContainsKey((int)status))
                    return contactResultPointDic[(int)status];
                return null;
            }
            set
            {
                Dictionary<int, TContactRunningResultPoint> contactResultPointDic = this[repeatIndex];
                // A repeat with no dictionary yet gets a new one, stored through the private
                // indexer so any gap before it is padded. An existing dictionary is updated in
                // place, overwriting any earlier point for the same status.
                if (contactResultPointDic == null)
                {
                    contactResultPointDic = new Dictionary<int, TContactRunningResultPoint>(2);
                    contactResultPointDic[(int)status] = value;
                    this[repeatIndex] = contactResultPointDic;
                }
                else
                {
                    contactResultPointDic[(int)status] = value;
                }
            }
        }

        #endregion

        #region method Clear()

        public void Clear()
        {
            _List.Clear();
        }

        #endregion

        #region method List<Dictionary<int, TResultContactPoint>> ConvertToList()

        /// <summary>
        /// Null repeats are skipped rather than kept as placeholders, so output positions can
        /// shift, while empty padded repeats stay as empty dictionaries; each stored point is
        /// replaced by its ContactResultPoint.
        /// </summary>
        public List<Dictionary<int, TResultContactPoint>> ConvertToList()
        {
            List<Dictionary<int, TResultContactPoint>> question = new List<Dictionary<int,TResultContactPoint>>(3);
            foreach (var item in _List)
            {
                if (item != null)
                {
                    Dictionary<int, TResultContactPoint> newItem = new Dictionary<int, TResultContactPoint>(item.Count);
                    foreach (var kv in item)
                    {
                        newItem[kv.Key] = kv.Value.ContactResultPoint;
                    }
                    question.Add(newItem);
                }
            }
            return question;
        }

        #endregion

        #region
        public TResultContactPointList ConvertToContactResultPointList()
        {
            List<Dictionary<int, TResultContactPoint>> pointDic = ConvertToList();
            // Returns null rather than an empty TResultContactPointList when no non-null repeat
            // exists.
            if (pointDic.Count > 0)
                return new TResultContactPointList(pointDic);
            else
                return null;
        }
        #endregion

        #region method GetMaxSetPoint(TValue setPoint, SwitchStatus status)

        /// <summary>
        /// For each repeat that has a point for status, takes ActionValue minus setPoint and keeps
        /// the signed value with the largest absolute size, the first one on ties. Deviations 0.2,
        /// -0.5 and 0.3 give -0.5, and no matching repeat gives null.
        /// </summary>
        public TValue GetMaxSetPointDiviation(TValue setPoint, SwitchStatus status)
        {
            TValue maxDiviation = (TValue)null;
            foreach (var item in List)
            {
                if (item != null && item.ContainsKey((int)status))
                {
                    TValue dtemp = item[(int)status].ContactResultPoint.ActionValue - setPoint;
                    if (maxDiviation == (TValue)null)
                        maxDiviation = dtemp;
                    if (Math.Abs((double)maxDiviation) < Math.Abs((double)dtemp))
                        maxDiviation = dtemp;
                }
            }
            return maxDiviation;
        }

        #endregion

        #region method TValue GetDifferentialGap()

        /// <summary>
        /// Same scan as the set-point search, but each repeat needs both a Detacted and an Acted
        /// point, and the gap is Detacted minus Acted; 10.4 and 10.1 give 0.3.
        /// </summary>
        public TValue GetMaxDifferentialGap()
        {
            TValue maxDiviation = (TValue)null;
            foreach (var item in List)
            {
                if (item != null && item.ContainsKey((int)SwitchStatus.Detacted) && item.ContainsKey((int)SwitchStatus.Acted))
                {
                    TValue dtemp = item[(int)SwitchStatus.Detacted].ContactResultPoint.ActionValue - item[(int)SwitchStatus.Acted].ContactResultPoint.ActionValue;
                    if (maxDiviation == (TValue)null)
                        maxDiviation = dtemp;
                    if (Math.Abs((double)maxDiviation) < Math.Abs((double)dtemp))
                        maxDiviation = dtemp;
                }
            }
            return maxDiviation;
        }

        #endregion


    }
}
