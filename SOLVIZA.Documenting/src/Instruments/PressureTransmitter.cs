/*
 * Pressure transmitter instrument on a pressure base. It adds a transmitter type and a HART
 * process type, and together these decide the output range. ResetOutputInfo applies that rule. A
 * HART device gets an output mirrored from the input, a 0–100 % range or a 4–20 mA range depending
 * on the process type, and a PA or FF device gets an output built from the input. Any other type,
 * including the default Analog, is left alone. Whenever the HART or PA/FF branch runs, the
 * transfer function is rebuilt from the ranges with its function type kept. Building from a
 * DIPressureTransmitter sets both types first and then calls ResetOutputInfo.
 */
using System;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.Instruments
{
    /// <summary>
    /// 压力变送器
    /// </summary>
    public class PressureTransmitter : PressureInstrument
    {
        #region Declarations
        /// <summary>
        /// 压力、差压变送器准确度组
        /// </summary>
        public static readonly float[] AccuracyArray = new[] { 0.05f, 0.1f, 0.2f, 0.5f, 1.0f, 1.5f, 2.0f, 2.5f };

        /// <summary>
        /// Defaults are Analog with a Pressure HART type, so ResetOutputInfo does nothing until
        /// TransmitterType becomes HART, PA or FF.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        private HARTProcessType _hartProcessType = HARTProcessType.Pressure;

        #endregion


        #region Properties
        /// <summary>
        /// 压力变送器
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            // A constant with no setter: every instance reports PressureTransmitter.
            get { return InstrumentCategory.PressureTransmitter; }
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
        #endregion


        #region Constructors
        /// <summary>
        /// 压力变送器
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
        /// <param name="xferFunction">传输特性</param>
        /// <param name="error">误差计算</param>
        /// <param name="testInfo">测量结果</param>
        /// <param name="groupID">组编号</param>
        /// <param name="resultCount">校验次数</param>
        /// <param name="searchKey">关键字</param>
        /// <param name="pType">压力类型</param>
        /// <param name="transmitterType">变送类型</param>
        /// <param name="hartProcessType">Hart变送器类型</param>
        public PressureTransmitter(
            string name,    //名称
            string sn,      //实例编号
            string note,    //备注
            string owner,   //开具方
            string location,    //校验地点
            string model,       //系列号
            CreationFlag creationFlag,   //建立方式
            TRange input,   //输入量程
            TRange output,  //输出量程
            TXferFunction xferFunction, //传输特性
            TError error,   //误差计算
            TTestInfo testInfo, //测量结果
            Guid groupID,   //组编号
            int resultCount,    //校验次数
            TaskFuzzySearchKey searchKey,    //关键字
            PressureType pType, //压力类型
            TransmitterType transmitterType,    //变送类型
            HARTProcessType hartProcessType     //Hart变送器类型
        )
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, pType)
        {
            // Only the two types are stored. ResetOutputInfo is not called here, so the output
            // range and transfer function passed in are kept as given.
            this.TransmitterType = transmitterType;
            this.HartProcessType = hartProcessType;
        }
        /// <summary>
        /// 压力变送器
        /// </summary>
        /// <param name="device">模板</param>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        public PressureTransmitter(PressureTransmitter device, string name, string sn)
            : base(device, name, sn)
        {
            // The template's types are copied. Name and SN come from the arguments through the
            // base.
            this.TransmitterType = device.TransmitterType;
            this.HartProcessType = device.HartProcessType;
        }
        #endregion


        #region Functions
        /// <summary>
        /// 设备编辑
        /// </summary>
        /// <param name="srcInstrument">被编辑设备</param>
        public override void Edit(Instrument srcInstrument)
        {
            // The two types are copied only from another PressureTransmitter. Any other source
            // leaves them unchanged.
            PressureTransmitter pt = srcInstrument as PressureTransmitter;
            if (pt != null)
            {
                this.TransmitterType = pt.TransmitterType;
                this.HartProcessType = pt.HartProcessType;
            }
            // Runs for every source after the type copy, so the shared instrument fields are
            // always updated.
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// 重置变送器输出量程
        /// </summary>
        public void ResetOutputInfo()
        {
            // Only HART, PA and FF change anything. With Analog or any other type, both
            // OutputRange and XferFunction stay as they were.
            if (TransmitterType == TransmitterType.HART)
            {
                switch (HartProcessType)
                {
                    // The output becomes a new TRange built from InputRange, so it follows the
                    // input's span and unit.
                    case HARTProcessType.Pressure:
                        this.OutputRange = new TRange(this.InputRange);
                        break;
                    // A percentage output of 0 to 100 with the unit "%", with -10 and 110 as the
                    // outer pair of values passed after it.
                    case HARTProcessType.Percentage:
                        this.OutputRange = new TRange("", 6, 0, 100, new TextualUnit("%"), "", -10, 110, 7);
                        break;
                    // These process types keep the current output range. Execution still reaches
                    // the rebuild below, so the transfer function is recreated from the unchanged
                    // ranges.
                    case HARTProcessType.Variable1:
                    case HARTProcessType.Variable2:
                    case HARTProcessType.Variable3:
                        break;
                    // Any other HART process type falls back to 4 to 20 mA, with 0 and 24 as the
                    // outer pair.
                    default:
                        this.OutputRange = new TRange("", 6, 4, 20, ElectricUnit.mA, "", 0, 24, 7);
                        break;
                }
                // Placed after the switch so it picks up the new OutputRange. The old function
                // type is kept and only the ranges change, which means XferFunction must already
                // be set when this runs.
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
            else if (TransmitterType == TransmitterType.PA || TransmitterType == TransmitterType.FF)
            {
                // PA and FF outputs mirror the input range, and the transfer function is rebuilt
                // for them in the same way as for HART.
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
        internal PressureTransmitter(DIPressureTransmitter diInstrument)
            : base(diInstrument)
        {
            // Both types must be assigned before ResetOutputInfo, which branches on them. The base
            // constructor has already run, so InputRange holds whatever it loaded.
            this.TransmitterType = diInstrument.TransmitterType;
            this.HartProcessType = diInstrument.HartProcessType;
            // Recomputes the output from the loaded types. For example, a HART transmitter with a
            // Percentage process type comes back with a 0–100 % output whatever output the base
            // constructor set.
            ResetOutputInfo();
        }

        /// <summary>
        /// 转换获取 DI设备
        /// </summary>
        /// <returns>DI设备</returns>
        public override SOLVIZA.Documenting.DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            // Each call builds a new DIPressureTransmitter from the current state.
            return new DIPressureTransmitter(this);
        }
        #endregion
    }
}
