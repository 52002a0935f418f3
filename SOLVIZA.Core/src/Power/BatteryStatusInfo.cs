/*
 * Holds one battery reading set whose setters are mostly internal, and derives flags and display
 * text from the raw values. Setting IsBatteryOnline to false forces IsBatteryOk to false. That in
 * turn zeroes the capacities, temperature, current, voltage and failure count, so the derived
 * flags read as empty rather than stale.
 */
using System;

using XmasCE.Conversion;

namespace SOLVIZA.Core.Power
{
    public class BatteryStatusInfo
    {
        private bool isACOnline = false;
        private bool isBatteryOnline = false;
        private bool isBatteryOk = false;

        /// <summary>
        /// Status bits used below: 0x40 clear means charging, and 0x20 set means full.
        /// </summary>
        private int failedCount = 0;//电池芯片初始化/读取失败计数
        private int specificationInfo = 0;//规格信息(USHORT='电池规格':SpecificationInfo)
        private ushort status = 0;//电池状态
        private int sn = 0;//电池序列号(USHORT='序列号':LowByte:百位,十位,个位; HighByte:千位)
        private DateTime manufactureDate = DateTime.UtcNow;//出厂日期
        private UInt16 remainingCapacity = 0;//剩余容量(USHORT='剩余容量': RemainingCapacity; mA/100mA)
        private UInt16 fullCapacity = 0;//完全容量(USHORT='完全容量': FullCapacity)
        //电池寿命(Percent=RemainingCapacity/FullCapacity) (FBP格式1位小数,FP格式整数)
        //电池寿命过低: Percent<3.0% (RemainingCapacity<150)
        private int voltage = 0;//电池电压(USHORT='电池电压': Voltage)
        private int current = 0;//电池电流(SHORT='电池电流': Current; mA)
        private float temperature = 0;//电池温度(USHORT='电池温度': Temperature)
        private uint cycleCount = 0;//充放电次数(USHORT='循环计数': CycleCount)
        private int availableRunTime = 0;//可用运行时间(s)(USHORT='可用运行时间': AvailableRunTime)
        #region FBA4 Special
        private int remainingTimeForChargingToFull = 0;
        #endregion

        public bool IsACOnline
        {
            get { return isACOnline; }
            internal set { isACOnline = value; }
        }

        public bool IsBatteryOnline
        {
            get { return isBatteryOnline; }
            // Only a real change acts, and going offline also clears IsBatteryOk.
            internal set
            {
                if (isBatteryOnline != value)
                {
                    isBatteryOnline = value;
                    if (!isBatteryOnline) IsBatteryOk = false;
                }
            }
        }

        public bool IsBatteryOk
        {
            get { return isBatteryOk; }
            // Setting false zeroes the readings every time, even when the value was already false.
            set
            {
                isBatteryOk = value;
                if (!isBatteryOk)
                {
                    RemainingCapacity = 0;
                    FullCapacity = 0;
                    Temperature = 0;
                    Current = 0;
                    Voltage = 0;
                    failedCount = 0;
                }
            }
        }

        public int FailedCount
        {
            get { return failedCount; }
            // The count wraps instead of growing: storing 6 leaves 0.
            set
            {
                failedCount = value;
                if (failedCount > 5) failedCount = 0;
            }
        }

        public int SpecificationInfo
        {
            get { return specificationInfo; }
            internal set { specificationInfo = value; }
        }

        public ushort Status
        {
            get { return status; }
            internal set { status = value; }
        }

        public bool IsCharging
        {
            get { return (Status & 0x40) == 0; }
        }

        public bool IsFullyCharged
        {
            // LifePercent is 100 for any ratio of 97% or more and at most 96 otherwise, so
            // LifePercent > 97 holds exactly when the ratio is at least 97%.
            get { return ((Status & 0x20) == 0x20) || (LifePercent > 97); }
        }

        public int SerialNumber
        {
            get { return sn; }
            internal set { sn = value; }
        }

        public System.DateTime ManufactureDate
        {
            get { return manufactureDate; }
            internal set { manufactureDate = value; }
        }

        public UInt16 RemainingCapacity
        {
            get { return remainingCapacity; }
            internal set { remainingCapacity = value; }
        }

        public string RemainingCapacityText
        {
            get
            {
                // {0:d} prints the plain integer, for example 4500.
                return String.Format("{0:d}", this.RemainingCapacity);
            }
        }

        public byte LifePercent
        {
            get { return GetLifePercent(this.RemainingCapacity, this.FullCapacity); }
        }

        /// <summary>
        /// Returns 0 when fullCapacity is 0, which avoids dividing by zero.
        /// </summary>
        public static byte GetLifePercent(UInt16 remainingCapacity, UInt16 fullCapacity)
        {
            if (fullCapacity != 0)
            {
                // Rounds to one decimal, then the byte cast truncates. For example, 4840/5000
                // gives 96.8 and returns 96, and 4860/5000 gives 97.2 and returns 100; remaining
                // above full also gives 100.
                float life = (float)Math.Round(((double)(remainingCapacity * 100f / fullCapacity)), 1);
                if (life >= 97)
                    return (byte)(100);
                else
                    return (byte)life;
            }
            else
                return 0;
        }

        public UInt16 FullCapacity
        {
            get { return fullCapacity; }
            internal set { fullCapacity = value; }
        }

        public string FullCapacityText
        {
            get
            {
                return String.Format("{0:d}", this.FullCapacity);
            }
        }

        public bool IsLifeTooLow
        {
            // A capacity of 0, as left by clearing, does not count; only 1 to 149 does.
            get { return RemainingCapacity > 0 && RemainingCapacity < 150; }
        }

        public bool IsLowVoltage
        {
            // Voltage is read as thousandths of a volt, so 3299 gives 3.299 and counts as low; a
            // cleared 0 also counts as low.
            get { return (this.Voltage / 1000f) < 3.3; }
        }

        public int Voltage
        {
            get { return voltage; }
            internal set { voltage = value; }
        }

        public string VoltageText
        {
            // For example, 3700 gives "3.70".
            get { return string.Format("{0:f2}", this.Voltage * 0.001F); }
        }

        public int Current
        {
            get { return current; }
            internal set { current = value; }
        }

        public string CurrentText
        {
            get
            {
                // A positive current fills the first field and a negative one fills the second:
                // 500 gives "500/0" and -300 gives "0/-300".
                int charge = this.Current > 0 ? this.Current : 0;
                int discharge = this.Current < 0 ? this.Current : 0;
                return string.Format("{0:d}/{1:d}",
                    charge, discharge);
            }
        }

        public float Temperature
        {
            get { return temperature; }
            internal set { temperature = value; }
        }

        public string TemperatureText
        {
            get { return TextConverter.Format(this.Temperature, 2); }
        }

        public uint CycleCount
        {
            get { return cycleCount; }
            internal set { cycleCount = value; }
        }

        public int AvailableRunTime
        {
            get { return availableRunTime; }
            internal set { availableRunTime = value; }
        }
        #region FBA4 Special
        /// <summary>
        /// 充电到满还需时间(FBA4特有)
        /// </summary>
        public int RemainingTimeForChargingToFull
        {
            get { return remainingTimeForChargingToFull; }
            internal set { remainingTimeForChargingToFull = value; }
        }
        #endregion
    }
}
