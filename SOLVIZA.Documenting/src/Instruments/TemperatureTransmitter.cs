/*
 * Temperature transmitter instrument on a temperature base that carries the sensor and
 * cold-junction settings. It adds a transmitter type and a HART process type. ResetOutputInfo uses
 * these two values to pick the output range, then rebuilds the standard transfer function from the
 * input and output ranges, keeping its function type. HART devices get an output mirrored from the
 * input, a 0–100 % range, an unchanged range or 4–20 mA, depending on the process type. PA and FF
 * devices get an output built from the input, and Analog is left as it is. Unlike the pressure
 * transmitter, building from a DITemperatureTransmitter only copies the two types and does not
 * call ResetOutputInfo, so the output comes from the base conversion unchanged.
 */
using System;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// 温度变送器
    /// </summary>
    public class TemperatureTransmitter : TemperatureInstrument
    {
        #region Declarations
        /// <summary>
        /// Six accuracy classes from 0.5 to 4.0, the same set the limit switch uses.
        /// </summary>
        public static readonly float[] AccuracyArray = new[] { 0.5f, 1.0f, 1.5f, 2.0f, 2.5f, 4.0f };
        /// <summary>
        /// Analog by default, which makes ResetOutputInfo a no-op until the type becomes HART, PA
        /// or FF.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        private HARTProcessType _hartProcessType = HARTProcessType.Pressure;

        #endregion


        #region Properties
        /// <summary>
        /// 温度变送器
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            // A constant with no setter: every instance reports TemperatureTransmitter.
            get { return InstrumentCategory.TemperatureTransmitter; }
        }

        /// <summary>
        /// 变送类型
        /// </summary>
        public TransmitterType TransmitterType
        {
            get { return _transmitterType; }
            set { _transmitterType = value; }
        }

        /// <summary>
        /// Hart变送器的类型
        /// </summary>
        public HARTProcessType HartProcessType
        {
            get { return _hartProcessType; }
            set { _hartProcessType = value; }
        }
        #endregion    //Region


        #region Constructors
        /// <summary>
        /// 温度变送器
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        /// <param name="note">备注</param>
        /// <param name="owner">开具方</param>
        /// <param name="location">校验地点</param>
        /// <param name="model">系列号</param>
        /// <param name="creationFlag">建立方式</param>
        /// <param name="input">输入量程</param>
        /// <param name="output">输出量程</param>
        /// <param name="function">传输特性</param>
        /// <param name="error">误差计算</param>
        /// <param name="testInfo">测量结果</param>
        /// <param name="groupID">组编号</param>
        /// <param name="resultCount">校验次数</param>
        /// <param name="searchKey">关键字</param>
        /// <param name="isTC">传感器类型</param>
        /// <param name="sensorName">传感器类型</param>
        /// <param name="sensorSN">传感器SN</param>
        /// <param name="innerCjc">模块内置补偿</param>
        /// <param name="cjcType">补偿类型</param>
        /// <param name="cjcSensorName">外配补偿型号</param>
        /// <param name="cjcSensorSN">外配补偿SN</param>
        /// <param name="fixedCjc">固定补偿</param>
        /// <param name="wire">传感器类型</param>
        /// <param name="transmitterType">变送类型</param>
        /// <param name="hartProcessType">Hart变送器类型</param>
        public TemperatureTransmitter(
            string name,        //名称
            string sn,          //实例编号
            string note,        //备注
            string owner,       //开具方
            string location,    //校验地点
            string model,       //系列号
            CreationFlag creationFlag,  //建立方式
            TRange input,   //输入量程
            TRange output,  //输出量程
            TStandardXferFunction function,    //传输特性
            TError error,   //误差计算
            TTestInfo testInfo, //测量结果
            Guid groupID,       //组编号
            int resultCount,    //校验次数
            TaskFuzzySearchKey searchKey,    //关键字
            bool isTC,          //传感器类型
            string sensorName,  //传感器类型
            string sensorSN,    //传感器SN
            bool innerCjc,      //模块内置补偿
            CJCType cjcType,   //补偿类型
            string cjcSensorName,   //外配补偿型号
            string cjcSensorSN, //外配补偿SN
            float fixedCjc,    //固定补偿
            Wires wire,        //传感器类型
            TransmitterType transmitterType,    //变送类型
            HARTProcessType hartProcessType     //Hart变送器类型
        )
            : base(name, sn, note, owner, location, model, creationFlag, input, output, function, error, testInfo, groupID, resultCount, searchKey, isTC, sensorName, sensorSN, innerCjc, cjcType, fixedCjc, cjcSensorName, cjcSensorSN, wire)
        {
            // Only the two types are stored here. The output range and function passed in are
            // kept, because nothing recalculates them at construction.
            this.TransmitterType = transmitterType;
            this.HartProcessType = hartProcessType;
        }
        /// <summary>
        /// 温度变送器
        /// </summary>
        /// <param name="device">模板</param>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        public TemperatureTransmitter(TemperatureTransmitter device, string name, string sn)
            : base(device, name, sn)
        {
            // Copies the template's types after the base has taken the template's shared data
            // together with the new name and SN.
            this.TransmitterType = device.TransmitterType;
            this.HartProcessType = device.HartProcessType;
        }
        #endregion    //Constructor


        #region Functions
        /// <summary>
        /// 设备编辑
        /// </summary>
        /// <param name="srcInstrument">被编辑设备</param>
        public override void Edit(Instrument srcInstrument)
        {
            // The types change only when the source is also a TemperatureTransmitter. For any
            // other source they keep their current values.
            TemperatureTransmitter tt = srcInstrument as TemperatureTransmitter;
            if (tt != null)
            {
                this.TransmitterType = tt.TransmitterType;
                this.HartProcessType = tt.HartProcessType;
            }
            // Always runs after the type copy, so the shared fields follow the source for every
            // instrument type.
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// 重置变送器输出量程
        /// </summary>
        public void ResetOutputInfo()
        {
            // Only HART, PA and FF reach an assignment. For any other transmitter type, the method
            // returns with the ranges and function untouched.
            if (TransmitterType == TransmitterType.HART)
            {
                switch (HartProcessType)
                {
                    // The output becomes a new TRange built from InputRange, so it follows the
                    // input's span and unit.
                    case HARTProcessType.Pressure:
                        this.OutputRange = new TRange(this.InputRange);
                        break;
                    // A fixed 0 to 100 percentage output, with -10 and 110 as the outer pair.
                    case HARTProcessType.Percentage:
                        this.OutputRange = new TRange("", 6, 0, 100, new TextualUnit("%"), "", -10, 110, 7);
                        break;
                    // The output range is left alone for these types, but the break still leads to
                    // the transfer-function rebuild below.
                    case HARTProcessType.Variable1:
                    case HARTProcessType.Variable2:
                    case HARTProcessType.Variable3:
                        break;
                    // Any HART process type not listed above falls back to 4 to 20 mA, with 0 and
                    // 24 as the outer pair.
                    default:
                        this.OutputRange = new TRange("", 6, 4, 20, ElectricUnit.mA, "", 0, 24, 7);
                        break;
                }
                // Uses the range chosen above and keeps the previous function type, which means
                // XferFunction must be non-null before this call.
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
            else if (TransmitterType == TransmitterType.PA || TransmitterType == TransmitterType.FF)
            {
                // PA and FF mirror the input in the same way as the HART Pressure case, and the
                // transfer function is rebuilt to match.
                this.OutputRange = new TRange(this.InputRange);
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
        }
        #endregion


        #region Convertors
        /// <summary>
        /// 转换构造函数
        /// </summary>
        /// <param name="diInstrument">DI设备</param>
        internal TemperatureTransmitter(DITemperatureTransmitter diInstrument)
            : base(diInstrument)
        {
            // Only the two types are set. The output range and transfer function stay as the base
            // conversion produced them.
            this.TransmitterType = diInstrument.TransmitterType;
            this.HartProcessType = diInstrument.HartProcessType;
        }

        /// <summary>
        /// 转换获取 DI设备
        /// </summary>
        /// <returns>DI设备</returns>
        public override SOLVIZA.Documenting.DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            // Each call builds a new DITemperatureTransmitter from the current state.
            return new DITemperatureTransmitter(this);
        }
        #endregion
    }
}
