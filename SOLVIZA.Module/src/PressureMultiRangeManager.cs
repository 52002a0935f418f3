using System;
using System.Collections.Generic;
using System.Linq;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using Settings = SOLVIZA.Core.Settings;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module
{
    /// <summary>
    /// Chooses the range of a multi-range pressure module. Index 128 (0x80) ranges automatically: the
    /// narrowest range that holds the reading is taken; another index fixes that range. All values are
    /// absolute and in SplitUnit.
    /// </summary>
    public class PressureMultiRangeManager
    {
        /// <summary>Range ends closer than this (in SplitUnit) are one split point.</summary>
        public const double Tolerance = 0.0001;
        public const int AutoIndex = 0x80;

        private PressureMultiRangeManager(TPressureRange[] rawRanges, PressureUnit splitUnit)
        {
            SplitUnit = splitUnit;
            RawRangesInRawUnit = rawRanges;
            RawRangesInFinalPUnit = rawRanges.Select(r => ToAbsoluteIn(r, splitUnit)).ToArray();
            MultiDisplayRangeCombineInAbs = new TPressureRange(RawRangesInFinalPUnit.Max(r => r.Digits),
                RawRangesInFinalPUnit.Min(r => r.LRV), RawRangesInFinalPUnit.Max(r => r.URV), splitUnit, string.Empty, PressureType.Absolute);
            SelectIndex = AutoIndex;
            SetOverRangeLimits();
        }

        /// <summary>Null where there is no range.</summary>
        public static PressureMultiRangeManager CreateManager(TPressureRange[] rawRanges, PressureUnit splitUnit)
        {
            if (rawRanges == null || rawRanges.Length == 0 || splitUnit == null)
                return null;
            return new PressureMultiRangeManager(rawRanges, splitUnit);
        }

        /// <summary>Told the index chosen by SetSelectRanges (a dual-range module switches itself).</summary>
        public Action<int> CallBack { get; set; }
        public event Action OnMultiRangeModuleRangeChanged;

        public PressureUnit SplitUnit { get; private set; }
        public TPressureRange[] RawRangesInRawUnit { get; private set; }
        public TPressureRange[] RawRangesInFinalPUnit { get; private set; }
        public TPressureRange MultiDisplayRangeCombineInAbs { get; private set; }
        /// <summary>The range in use, as the module reports it (its raw unit and type).</summary>
        public TPressureRange CurrentRange { get; private set; }
        public int SelectIndex { get; private set; }

        public double OverRangeHighLimitInkPaA { get; private set; }
        public double OverRangeHighHighLimitInkPaA { get; private set; }
        public double OverRangeLowLimitInkPaA { get; private set; }
        public double OverRangeLowLowLimitInkPaA { get; private set; }
        public double OverRangeHighLimitInkPaG { get; private set; }
        public double OverRangeHighHighLimitInkPaG { get; private set; }
        public double OverRangeLowLimitInkPaG { get; private set; }
        public double OverRangeLowLowLimitInkPaG { get; private set; }

        private static TPressureRange ToAbsoluteIn(TPressureRange range, PressureUnit unit)
        {
            TPressureRange result = new TPressureRange(range);
            TPressureRange.SetPUnitAndPType(result, unit, PressureType.Absolute, range);
            return result;
        }

        /// <summary>Over the whole span: above its top by the over-range shares, below zero absolute never.</summary>
        private void SetOverRangeLimits()
        {
            double urvkPa = Math.Max(PressureUnit.ConverttoKPa(MultiDisplayRangeCombineInAbs.URV, SplitUnit), 100);
            OverRangeHighLimitInkPaA = urvkPa + urvkPa * Settings.OverRangeProfile.PHighLimit;
            OverRangeHighHighLimitInkPaA = urvkPa + urvkPa * Settings.OverRangeProfile.PHighHighLimit;
            OverRangeLowLimitInkPaA = OverRangeLowLowLimitInkPaA = 0;
            OverRangeHighLimitInkPaG = Helper.PTypeConvert(OverRangeHighLimitInkPaA, PressureUnit.kPa, PressureType.Absolute, PressureType.Gauge);
            OverRangeHighHighLimitInkPaG = Helper.PTypeConvert(OverRangeHighHighLimitInkPaA, PressureUnit.kPa, PressureType.Absolute, PressureType.Gauge);
            OverRangeLowLimitInkPaG = OverRangeLowLowLimitInkPaG = Helper.PTypeConvert(0, PressureUnit.kPa, PressureType.Absolute, PressureType.Gauge);
        }

        /// <summary>128 ranges automatically, 0..n-1 fixes that range; other indexes are ignored.</summary>
        public void SetSelectRanges(int index)
        {
            if (index != AutoIndex && (index < 0 || index >= RawRangesInRawUnit.Length))
                return;
            SelectIndex = index;
            if (index != AutoIndex)
                SetCurrentRange(RawRangesInRawUnit[index]);
            if (CallBack != null)
                CallBack(index);
        }

        /// <summary>
        /// In automatic ranging, takes the narrowest range that holds the (absolute, kPa) reading, or
        /// the widest where none does. True where the range changed.
        /// </summary>
        public bool UpdateCurrentRange(double absPressurekPa)
        {
            if (SelectIndex != AutoIndex || double.IsNaN(absPressurekPa))
                return false;
            double value = PressureUnit.ConvertFromKPa(absPressurekPa, SplitUnit);
            int best = -1;
            for (int i = 0; i < RawRangesInFinalPUnit.Length; i++)
            {
                TPressureRange r = RawRangesInFinalPUnit[i];
                if (value >= r.LRV - Tolerance && value <= r.URV + Tolerance && (best < 0 || r.Span < RawRangesInFinalPUnit[best].Span))
                    best = i;
            }
            if (best < 0)
                best = Array.IndexOf(RawRangesInFinalPUnit, RawRangesInFinalPUnit.OrderBy(r => r.Span).Last());
            return SetCurrentRange(RawRangesInRawUnit[best]);
        }

        private bool SetCurrentRange(TPressureRange range)
        {
            if (CurrentRange == range)
                return false;
            CurrentRange = range;
            if (OnMultiRangeModuleRangeChanged != null)
                OnMultiRangeModuleRangeChanged();
            return true;
        }

        /// <summary>The options of the range choice: automatic first, then each range in the unit and type given.</summary>
        public string[] GetRangeSettings(PressureType type, PressureUnit unit)
        {
            List<string> options = new List<string> { "Auto" };
            foreach (TPressureRange raw in RawRangesInRawUnit)
            {
                TPressureRange r = new TPressureRange(raw);
                TPressureRange.SetPUnitAndPType(r, unit, type, raw);
                options.Add(r.RangeText);
            }
            return options.ToArray();
        }

        public void DistoryManager()
        {
            OnMultiRangeModuleRangeChanged = null;
            CallBack = null;
            CurrentRange = null;
        }
    }
}
