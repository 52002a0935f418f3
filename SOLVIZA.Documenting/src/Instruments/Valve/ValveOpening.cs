/*
 * Valve opening instrument on a valve base. It adds a transmitter type and a HART process type
 * that drive the output range through two ResetOutputInfo overloads. Both overloads mirror the
 * input for the HART Pressure type and for PA or FF, use 0–100 % for HART Percentage, and leave
 * Analog alone. They differ in the other HART cases. The parameterless overload returns early for
 * Variable1 to Variable5, without a rebuild, and falls back to 4–20 mA for any remaining type. The
 * overload that takes a range returns early only for Variable4 and Variable5 and uses the supplied
 * process range for every remaining type. Building from a DIValveOpening calls the parameterless
 * overload once the types are set.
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

namespace SOLVIZA.Documenting.Instruments.Valve
{
    /// <summary>
    /// 阀门开度
    /// </summary>
    public class ValveOpening : ValveInstrument
    {
        #region Declarations
        /// <summary>
        /// 阀门准确度组
        /// </summary>
        public static readonly float[] AccuracyArray = new[] { 0.05f, 0.1f, 0.2f, 0.5f, 1.0f, 1.5f, 2.0f, 2.5f };

        /// <summary>
        /// Analog by default, so neither overload changes anything until the type becomes HART, PA
        /// or FF.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        private HARTProcessType _hartProcessType = HARTProcessType.Pressure;

        #endregion


        #region Properties
        /// <summary>
        /// 阀门开度
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            // A constant with no setter: every instance reports ValveOpeningMeter.
            get { return InstrumentCategory.ValveOpeningMeter; }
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
        /// 阀门开度实例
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
        /// <param name="transmitterType">变送类型</param>
        /// <param name="hartProcessType">Hart变送器类型</param>
        public ValveOpening(
            string name,    //名称
            string sn,      //实例编号
            string note,    //备注
            string owner,   //开具方
            string location,    //校验地点
            string model,       //系列号
            CreationFlag creationFlag,  //建立方式
            TRange input,   //输入量程
            TRange output,  //输出量程
            TXferFunction xferFunction, //传输特性
            TError error,   //误差计算
            TTestInfo testInfo, //测量结果
            Guid groupID,       //组编号
            int resultCount,    //校验次数
            TaskFuzzySearchKey searchKey,    //关键字
            TransmitterType transmitterType,    //变送类型
            HARTProcessType hartProcessType     //Hart变送器类型
        )
            : base(name, sn, note, owner, location, model, creationFlag, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey)
        {
            // Stores only the two types. The ranges and transfer function passed in are kept until
            // a ResetOutputInfo overload is called.
            this.TransmitterType = transmitterType;
            this.HartProcessType = hartProcessType;
        }

        /// <summary>
        /// 阀门开度实例
        /// </summary>
        /// <param name="device">模板</param>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        public ValveOpening(ValveOpening device, string name, string sn)
            : base(device, name, sn)
        {
            // The template's types are copied, and name and SN come from the arguments through the
            // base.
            this.TransmitterType = device.TransmitterType;
            this.HartProcessType = device.HartProcessType;
        }

        #endregion  //Constructors


        #region Functions
        /// <summary>
        /// 设备编辑
        /// </summary>
        /// <param name="srcInstrument">被编辑设备</param>
        public override void Edit(Instrument srcInstrument)
        {
            // The two types are copied only from another ValveOpening, and other sources leave
            // them untouched.
            ValveOpening srcValve = srcInstrument as ValveOpening;
            if (srcValve != null)
            {
                this.TransmitterType = srcValve.TransmitterType;
                this.HartProcessType = srcValve.HartProcessType;
            }
            // Always runs last, so the shared fields are updated whatever the source type.
            base.Edit(srcInstrument);
        }

        /// <summary>
        /// 重置变送器输出量程
        /// </summary>
        public void ResetOutputInfo()
        {
            // Non-HART types other than PA and FF fall through both branches and change nothing.
            if (TransmitterType == TransmitterType.HART)
            {
                switch (HartProcessType)
                {
                    // The output becomes a new TRange built from InputRange, so it matches the
                    // input's span and unit.
                    case HARTProcessType.Pressure:
                        this.OutputRange = new TRange(this.InputRange);
                        break;
                    case HARTProcessType.Percentage:
                        this.OutputRange = new TRange("", 6, 0, 100, new TextualUnit("%"), "", -10, 110, 7);
                        break;
                    // Five variable types are listed here, against three in the transmitter
                    // classes.
                    case HARTProcessType.Variable1:
                    case HARTProcessType.Variable2:
                    case HARTProcessType.Variable3:
                    case HARTProcessType.Variable4:
                    case HARTProcessType.Variable5:
                        // Returns instead of breaking, so for these types both the output range
                        // and the transfer function stay as they were. A Variable2 valve, for
                        // example, keeps its existing function untouched.
                        return;
                    default:
                        // Any HART process type not listed falls back to 4 to 20 mA, with 0 and 24
                        // as the outer pair.
                        this.OutputRange = new TRange("", 6, 4, 20, ElectricUnit.mA, "", 0, 24, 7);
                        break;
                }
                // Reached only after the Pressure, Percentage and fallback cases. It keeps the old
                // function type and takes the new ranges, so XferFunction must be non-null here.
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
            else if (TransmitterType == TransmitterType.PA || TransmitterType == TransmitterType.FF)
            {
                this.OutputRange = new TRange(this.InputRange);
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
        }

        /// <summary>
        /// 重置变送器输出量程
        /// </summary>
        /// <param name="ProcessRange">Process量程</param>
        public void ResetOutputInfo(TRange ProcessRange)
        {
            // Takes the process range from the caller instead of a fixed 4–20 mA fallback. The
            // PA/FF branch and the Analog no-op are the same as in the parameterless overload.
            if (TransmitterType == TransmitterType.HART)
            {
                switch (HartProcessType)
                {
                    case HARTProcessType.Pressure:
                        this.OutputRange = new TRange(this.InputRange);
                        break;
                    case HARTProcessType.Percentage:
                        this.OutputRange = new TRange("", 6, 0, 100, new TextualUnit("%"), "", -10, 110, 7);
                        break;
                    // Only Variable4 and Variable5 exit early here. Variable1 to Variable3 fall
                    // into the default case and take the supplied range.
                    case HARTProcessType.Variable4:
                    case HARTProcessType.Variable5:
                        return;
                    // Covers Variable1 to Variable3 and any other unlisted HART type. For example,
                    // a Variable1 valve gets ProcessRange as its output, followed by a
                    // transfer-function rebuild.
                    default:
                        // ProcessRange is assigned as passed, without building a new TRange the
                        // way the Pressure case does.
                        this.OutputRange = ProcessRange;
                        break;
                }
                // Rebuilds from the chosen output range with the previous function type, which
                // means XferFunction must already exist.
                this.XferFunction = new TStandardXferFunction(this.XferFunction.FunType, this.InputRange, this.OutputRange);
            }
            else if (TransmitterType == TransmitterType.PA || TransmitterType == TransmitterType.FF)
            {
                // For PA and FF, the supplied ProcessRange is not used: the output mirrors the
                // input, as in the other overload.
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
        internal ValveOpening(DIValveOpening diInstrument)
            : base(diInstrument)
        {
            // The types must be assigned before the reset below, which branches on them, and the
            // base has already loaded the input range.
            this.TransmitterType = diInstrument.TransmitterType;
            this.HartProcessType = diInstrument.HartProcessType;
            // Uses the parameterless overload. A loaded HART valve with a Variable type therefore
            // keeps the output the base set, while a Percentage type is reset to 0–100 %.
            ResetOutputInfo();
        }

        /// <summary>
        /// 转换获取 DI设备
        /// </summary>
        /// <returns>DI设备</returns>
        public override SOLVIZA.Documenting.DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            // Each call builds a new DIValveOpening from the current state.
            return new DIValveOpening(this);
        }
        #endregion
    }
}
