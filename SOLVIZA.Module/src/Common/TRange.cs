/*
 * Holds the measuring range of a physical quantity: lower and upper range values, an outer pair of
 * limits they may move within, a unit, and the total and decimal digit counts used when formatting
 * the bounds. Decimals are derived from Digits minus the integer digits of the larger absolute
 * bound. The constructors, and the static SetUnit, SetDigits and SetLrvUrv helpers, recompute
 * Decimals whenever the bounds or the digits change. Every setter except DigitsLimit is protected,
 * so outside code can change a range after construction only through those static helpers.
 * TNoLimitRange runs the TRange constructors and then assigns the same fields again through the
 * protected setters.
 */
using System;
using System.Text;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// 物理量量程[LRV,URV]类
    /// </summary>
    public class TRange
    {
        /// <summary>
        /// 默认显示位数
        /// </summary>
        public const int DIGITS_LIMIT = 7;

        private string _name;
        private int _digits;
        private int _decimals;
        /// <summary>
        /// The TRange constructors store these with _lrv not greater than _urv. SetLrvUrv and the
        /// TNoLimitRange constructors assign them in the order they are passed.
        /// </summary>
        private double _lrv;
        private double _urv;
        private Unit _unit;
        private string _accuracy;
        /// <summary>
        /// These are the outer bounds that SetLrvUrv checks new LRV and URV values against.
        /// Constructors without an explicit limit pair use double.MinValue and double.MaxValue, so
        /// any finite value passes.
        /// </summary>
        private double _lrvLimit;
        private double _urvLimit;
        /// <summary>
        /// SetDigits uses this as the upper bound on Digits. IsUnitFit also uses it to set the
        /// smallest and largest magnitude it accepts.
        /// </summary>
        private int _digitsLimit;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return _name; }
            protected set { _name = value; }
        }

        /// <summary>
        /// 显示总位数
        /// </summary>
        public int Digits
        {
            get { return _digits; }
            protected set { _digits = value; }
        }

        /// <summary>
        /// 显示小数点后位数
        /// </summary>
        public int Decimals
        {
            get { return _decimals; }
            protected set { _decimals = value; }
        }

        /// <summary>
        /// 量程低限
        /// </summary>
        public double LRV
        {
            get { return _lrv; }
            protected set { _lrv = value; }
        }

        /// <summary>
        /// 量程上限
        /// </summary>
        public double URV
        {
            get { return _urv; }
            protected set { _urv = value; }
        }

        /// <summary>
        /// 单位
        /// </summary>
        public virtual Unit Unit
        {
            get { return _unit; }
            protected set { _unit = value; }
        }

        /// <summary>
        /// 精度
        /// </summary>
        public string Accuracy
        {
            get { return _accuracy; }
            protected set { _accuracy = value; }
        }

        /// <summary>
        /// 范围低限
        /// </summary>
        public double LrvLimit
        {
            get { return _lrvLimit; }
            protected set { _lrvLimit = value; }
        }

        /// <summary>
        /// 范围上限
        /// </summary>
        public double UrvLimit
        {
            get { return _urvLimit; }
            protected set { _urvLimit = value; }
        }

        /// <summary>
        /// 显示最大总位数
        /// </summary>
        public int DigitsLimit
        {
            get { return _digitsLimit; }
            // This is the only property with a public setter, so callers can widen or narrow the
            // digit limit after construction without going through the static helpers.
            set { _digitsLimit = value; }
        }

        /// <summary>
        /// 整数位数
        /// </summary>
        public int Integerbits
        {
            // The larger absolute bound is truncated to long before its digits are counted. For
            // LRV -250.7 and URV 80, the count is taken from 250.
            get { return TextConverter.Integerbits((long)Math.Max(Math.Abs(URV), Math.Abs(LRV))); }
        }

        /// <summary>
        /// 最大绝对值(URV与LRV间的最大绝对值)
        /// </summary>
        public double MaxAbsValue
        {
            // Returns the magnitude, not the signed bound. For LRV -40 and URV 20 the result is
            // 40.
            get { return Math.Abs(URV) > Math.Abs(LRV) ? Math.Abs(URV) : Math.Abs(LRV); }
        }

        /// <summary>
        /// 量程,即URV-LRV
        /// </summary>
        public double Span
        {
            // Taken as an absolute value so that a range stored with LRV above URV, which
            // SetLrvUrv permits, still yields a positive span. For 20 down to -40 the span is 60.
            get { return Math.Abs(URV - LRV); }
        }

        /// <summary>
        /// 单位名称
        /// </summary>
        public virtual string UnitName
        {
            get
            {
                // A null unit is shown as three question marks rather than throwing, so RangeText
                // and ToString stay usable.
                if (Unit == null) return "???";
                return string.Format("{0}", Unit.Name);
            }
        }

        /// <summary>
        /// 量程文本
        /// </summary>
        public virtual string RangeText
        {
            get
            {
                // Both bounds are formatted with the same Decimals, placed in parentheses and
                // followed by the unit name.
                return string.Format("({0}~{1}) {2}", TextConverter.Format(LRV, Decimals, false), TextConverter.Format(URV, Decimals, false), UnitName);

            }
        }

        /// <summary>
        /// 量程文本
        /// </summary>
        public virtual string RangeTextWithoutUnit
        {
            get
            {
                return string.Format("({0}~{1})", TextConverter.Format(LRV, Decimals, false), TextConverter.Format(URV, Decimals, false));
            }
        }

        /// <summary>
        /// Starts as NaN, meaning no numeric accuracy has been given. Only the protected setter
        /// changes it, so subclasses decide when it gets a value.
        /// </summary>
        private double _accuracyValue = double.NaN;
        /// <summary>
        /// 精度值
        /// </summary>
        public virtual double AccuracyValue
        {
            get { return _accuracyValue; }
            protected set { _accuracyValue = value; }
        }

        /// <summary>
        /// 初始化量程
        /// </summary>
        /// <param name="digits">总位数</param>
        /// <param name="lrv">量程下限</param>
        /// <param name="urv">量程上限</param>
        /// <param name="unit">单位</param>
        public TRange(int digits, double lrv, double urv, Unit unit, string accuracy = "")
            : this("", digits, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, DIGITS_LIMIT)
        {
        }

        /// <summary>
        /// Overloads without a limit pair default the limits to the full double range. Overloads
        /// without digitsLimit use DIGITS_LIMIT.
        /// </summary>
        public TRange(string name, int digits, double lrv, double urv, Unit unit, string accuracy, int digitsLimit)
            : this(name, digits, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, digitsLimit)
        {
        }

        public TRange(string name, int digits, double lrv, double urv, Unit unit, string accuracy, double lrvLimit, double urvLimit)
            : this(name, digits, lrv, urv, unit, accuracy, lrvLimit, urvLimit, DIGITS_LIMIT)
        {
        }

        public TRange(string name, int digits, double lrv, double urv, Unit unit, string accuracy, double lrvLimit, double urvLimit, int digitsLimit)
        {
            _name = name;
            _digits = digits;
            _lrv = lrv;
            _urv = urv;
            _unit = unit;
            _accuracy = accuracy;

            // Decimals come from the unswapped arguments, which gives the same result because only
            // the larger magnitude counts. With digits 7 and bounds -50 and 150, if Integerbits
            // yields 3 then Decimals is 4; if the integer part needs 7 or more digits, Decimals is
            // 0.
            int integerbits = TextConverter.Integerbits((long)Math.Max(Math.Abs(lrv), Math.Abs(urv)));
            _decimals = (integerbits < digits ? digits - integerbits : 0);

            _lrvLimit = lrvLimit;
            _urvLimit = urvLimit;
            _digitsLimit = digitsLimit;

            // Reorders the bounds so that LRV never exceeds URV. Decimals need no update here
            // because they depend only on the magnitudes.
            if (TextConverter.Compare(lrv, urv) > 0)
            {
                _urv = lrv;
                _lrv = urv;
            }

            // Applies the same reordering to the limits. LrvLimit still reads the unswapped
            // lrvLimit at this point, so the two assignments exchange the values.
            if (TextConverter.Compare(lrvLimit, urvLimit) > 0)
            {
                _urvLimit = LrvLimit;
                _lrvLimit = urvLimit;
            }
        }

        /// <summary>
        /// 初始化量程
        /// </summary>
        public TRange(TRange range)
            : this(range.Name, range.Digits, range.Decimals, range.LRV, range.URV, range.Unit, range.Accuracy, range.LrvLimit, range.UrvLimit, range.DigitsLimit)
        {
        }

        /// <summary>
        /// 初始化量程
        /// </summary>
        /// <param name="digits">总位数</param>
        /// <param name="decimals">小数点后位数</param>
        /// <param name="lrv">量程下限</param>
        /// <param name="urv">量程上限</param>
        /// <param name="unit">单位</param>
        public TRange(string name, int digits, int decimals, double lrv, double urv, Unit unit, string accuracy)
            : this(name, digits, decimals, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, DIGITS_LIMIT)
        {
        }

        /// <summary>
        /// Takes Decimals as given instead of deriving them, so a range copied through the TRange
        /// copy constructor keeps its exact formatting.
        /// </summary>
        public TRange(string name, int digits, int decimals, double lrv, double urv, Unit unit, string accuracy, double lrvLimit, double urvLimit, int digitsLimit)
        {
            _name = name;
            _digits = digits;
            _decimals = decimals;
            _lrv = lrv;
            _urv = urv;
            _unit = unit;
            _accuracy = accuracy;
            _lrvLimit = lrvLimit;
            _urvLimit = urvLimit;
            _digitsLimit = digitsLimit;

            if (TextConverter.Compare(lrv, urv) > 0)
            {
                _urv = lrv;
                _lrv = urv;
            }

            if (TextConverter.Compare(lrvLimit, urvLimit) > 0)
            {
                _urvLimit = LrvLimit;
                _lrvLimit = urvLimit;
            }
        }

        /// <summary>
        /// 得到量程的文本表现形式
        /// </summary>
        public override string ToString()
        {
            return RangeText;
        }

        /// <summary>
        /// 只读量程，为了不返回null
        /// </summary>
        public static readonly TRange Empty = new TRange(6, 0, 0, Unit.Empty, string.Empty);

        /// <summary>
        /// 是否为Null或Empty
        /// </summary>
        public static bool IsNullOrEmpty(TRange range)
        {
            // Compares by reference, since TRange does not overload ==. Only the shared Empty
            // instance counts as empty; a new range built with the same arguments does not.
            return (range == null || range == Empty);
        }

        /// <summary>
        /// 根据量程和单位进行有效性判断。1.单位有效性 2.转化单位后显示位数是否有效
        /// </summary>
        public static bool IsUnitFit(TRange range, Unit unit)
        {
            // Units of different runtime types are treated as different quantities and rejected
            // before any conversion is attempted.
            if (range == null || unit == null || range.Unit == null || unit.GetType().Equals(range.Unit.GetType()) == false)
            {
                return false;
            }

            // Measures the bounds as they would read after conversion into the target unit.
            double maxAbsValue = Math.Max(Math.Abs(Unit.Convert(range.LRV, range.Unit, unit)), Math.Abs(Unit.Convert(range.URV, range.Unit, unit)));

            // With the default DigitsLimit of 7, the threshold is 0.1 to the power 6, that is
            // 1e-6. A range whose converted bounds are both smaller in magnitude than this is
            // rejected.
            if (maxAbsValue < Math.Pow(0.1, range.DigitsLimit - 1))
            {
                return false;
            }

            // Rejects the unit when the integer part alone of the larger converted bound needs
            // more digits than DigitsLimit allows.
            if (TextConverter.Integerbits((long)maxAbsValue) > range.DigitsLimit)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 设置量程单位
        /// </summary>
        public static bool SetUnit(TRange range, Unit unit)
        {
            // The lock serialises SetUnit calls across all ranges through one static object.
            // SetDigits and SetLrvUrv do not take this lock.
            lock (syncObj)
            {
                // The shared Empty instance is never converted.
                if (range == Empty || unit == null)
                {
                    return false;
                }

                double value;
                // The instance Convert call only tests whether the current unit converts to the
                // new one. Its out value is discarded, and the static Unit.Convert below computes
                // the stored values.
                if (range.Unit != null && range.Unit.Convert(range.LRV, unit, out value))
                {
                    double newlrv = Unit.Convert(range.LRV, range.Unit, unit);
                    double newurv = Unit.Convert(range.URV, range.Unit, unit);
                    double newLrvLimit = Unit.Convert(range.LrvLimit, range.Unit, unit);
                    double newUrvLimit = Unit.Convert(range.UrvLimit, range.Unit, unit);
                    // Decimals are recomputed from the converted bounds while Digits stays fixed.
                    // With Digits 7, a range of 0 to 100 converted into a unit a thousand times
                    // smaller becomes 0 to 100000; if Integerbits goes from 3 to 6, Decimals drops
                    // from 4 to 1.
                    int integerbits = TextConverter.Integerbits((long)Math.Max(Math.Abs(newlrv), Math.Abs(newurv)));
                    int newdecimals = (integerbits < range.Digits ? range.Digits - integerbits : 0);

                    range.Decimals = newdecimals;
                    range.LRV = newlrv;
                    range.URV = newurv;
                    range.LrvLimit = newLrvLimit;
                    range.UrvLimit = newUrvLimit;

                    // The converted limits are reordered if the conversion left them inverted. LRV
                    // and URV are stored as converted, without this check.
                    if (TextConverter.Compare(range.LrvLimit, range.UrvLimit) > 0)
                    {
                        double limit = range.LrvLimit;
                        range.LrvLimit = range.UrvLimit;
                        range.UrvLimit = limit;
                    }

                    // The unit is replaced last, after every value has been converted out of the
                    // old unit.
                    range.Unit = unit;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A single lock object shared by every TRange instance.
        /// </summary>
        private static object syncObj = new object();

        /// <summary>
        /// 设置量程显示位数
        /// </summary>
        public static bool SetDigits(TRange range, int digits)
        {
            // Only an upper bound on digits is checked. The new Decimals follow from the new
            // Digits and the current bounds; for example, Digits 5 with three integer digits gives
            // Decimals 2.
            if (range == null || digits > range.DigitsLimit)
            {
                return false;
            }

            range.Digits = digits;
            range.Decimals = (range.Integerbits < range.Digits ? range.Digits - range.Integerbits : 0);
            return true;
        }

        /// <summary>
        /// 设置量程显示位数
        /// </summary>
        public static bool SetDigits(TRange range, int digits, int decimals)
        {
            // Digits and decimals are stored as given, with no check that decimals fits within
            // digits.
            if (range == null || digits > range.DigitsLimit)
            {
                return false;
            }

            range.Digits = digits;
            range.Decimals = decimals;
            return true;
        }

        /// <summary>
        /// 设置量程上限下限
        /// </summary>
        public static bool SetLrvUrv(TRange range, double lrv, double urv)
        {
            // Both new bounds must lie within [LrvLimit, UrvLimit]. The pair itself is not
            // reordered, so passing lrv above urv stores an inverted range.
            if (range == null
                || TextConverter.Compare(lrv, range.LrvLimit) < 0 || TextConverter.Compare(lrv, range.UrvLimit) > 0
                || TextConverter.Compare(urv, range.LrvLimit) < 0 || TextConverter.Compare(urv, range.UrvLimit) > 0)
            {
                return false;
            }
            range.LRV = lrv;
            range.URV = urv;
            // Integerbits reads the newly stored LRV and URV, so the bounds have to be assigned
            // before Decimals is recomputed.
            range.Decimals = (range.Integerbits < range.Digits ? range.Digits - range.Integerbits : 0);
            return true;
        }
    }

    /// <summary>
    /// 没有染排显示位数限制的量程
    /// </summary>
    public class TNoLimitRange : TRange
    {
        /// <summary>
        /// 初始化量程
        /// </summary>
        /// <param name="digits">总位数</param>
        /// <param name="lrv">量程下限</param>
        /// <param name="urv">量程上限</param>
        /// <param name="unit">单位</param>
        public TNoLimitRange(int digits, double lrv, double urv, Unit unit, string accuracy)
            : this("", digits, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, DIGITS_LIMIT)
        {
        }

        public TNoLimitRange(string name, int digits, double lrv, double urv, Unit unit, string accuracy, int digitsLimit)
            : this(name, digits, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, digitsLimit)
        {
        }

        public TNoLimitRange(string name, int digits, double lrv, double urv, Unit unit, string accuracy, double lrvLimit, double urvLimit)
            : this(name, digits, lrv, urv, unit, accuracy, lrvLimit, urvLimit, DIGITS_LIMIT)
        {
        }

        public TNoLimitRange(string name, int digits, double lrv, double urv, Unit unit, string accuracy, double lrvLimit, double urvLimit, int digitsLimit)
            : base(name, digits, lrv, urv, unit, accuracy, lrvLimit, urvLimit, digitsLimit)
        {

            // Repeats every assignment the base constructor made, but without its reordering, so
            // an lrv above urv or an inverted limit pair stays as it was passed.
            Name = name;
            Digits = digits;
            LRV = lrv;
            URV = urv;
            // This assignment goes through the virtual Unit property, so an override in a further
            // subclass runs during construction.
            Unit = unit;
            Accuracy = accuracy;

            // Decimals are derived the same way as in the base constructor, from the larger
            // magnitude of the two bounds.
            int integerbits = TextConverter.Integerbits((long)Math.Max(Math.Abs(lrv), Math.Abs(urv)));
            Decimals = (integerbits < digits ? digits - integerbits : 0);

            LrvLimit = lrvLimit;
            UrvLimit = urvLimit;
            // DigitsLimit is assigned through its public setter; the other assignments use the
            // protected setters.
            DigitsLimit = digitsLimit;
        }

        /// <summary>
        /// 初始化量程
        /// </summary>
        public TNoLimitRange(TRange range)
            : this(range.Name, range.Digits, range.Decimals, range.LRV, range.URV, range.Unit, range.Accuracy, range.LrvLimit, range.UrvLimit, range.DigitsLimit)
        {
        }

        /// <summary>
        /// 初始化量程
        /// </summary>
        /// <param name="digits">总位数</param>
        /// <param name="decimals">小数点后位数</param>
        /// <param name="lrv">量程下限</param>
        /// <param name="urv">量程上限</param>
        /// <param name="unit">单位</param>
        public TNoLimitRange(string name, int digits, int decimals, double lrv, double urv, Unit unit, string accuracy)
            : this(name, digits, decimals, lrv, urv, unit, accuracy, double.MinValue, double.MaxValue, DIGITS_LIMIT)
        {
        }

        public TNoLimitRange(string name, int digits, int decimals, double lrv, double urv, Unit unit, string accuracy, double lrvLimit, double urvLimit, int digitsLimit)
            : base(name, digits, decimals, lrv, urv, unit, accuracy, lrvLimit, urvLimit, digitsLimit)
        {
            // Stores the passed values again, which undoes the base constructor's reordering of
            // the bounds and limits and keeps Decimals exactly as given.
            Name = name;
            Digits = digits;
            Decimals = decimals;
            LRV = lrv;
            URV = urv;
            Unit = unit;
            Accuracy = accuracy;
            LrvLimit = lrvLimit;
            UrvLimit = urvLimit;
            DigitsLimit = digitsLimit;
        }
    }
}
