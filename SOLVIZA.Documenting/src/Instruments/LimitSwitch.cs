/*
 * Limit switch instrument built on a loop base. It fixes the category to LimitSwitch and adds a
 * switch point, action type, switch category, deadband bounds and test time to the shared
 * instrument data. The full constructor passes the input range as both input and output, and it
 * always gives the base a new TSwitchXferFunction, so the caller supplies no transfer function.
 * The template constructor, Edit and the internal DI constructor each copy the same six switch
 * fields. ConvertToDIInstrument wraps the object in a DILimitSwitch.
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
    /// 限位开关
    /// </summary>
    public class LimitSwitch : LoopInstrument, ISwitchInstrument
    {
        #region Declarations
        /// <summary>
        /// 准确度组
        /// </summary>
        public static readonly float[] AccuracyArray = new[] { 0.5f, 1.0f, 1.5f, 2.0f, 2.5f, 4.0f };

        /// <summary>
        /// The deadband bounds start at 0, so an instance that never sets them still has defined
        /// values. Every constructor below overwrites both.
        /// </summary>
        private double _deadbandMin = 0;
        private double _deadbandMax = 0;
        private uint _testTime;
        /// <summary>
        /// Kept as a TValue; the DI form holds it differently, and the internal constructor reaches
        /// it through an explicit cast.
        /// </summary>
        private TValue _setPoint;
        private SwitchSetActionType _setActionType;
        private SwitchCategory _switchCategory;
        #endregion


        #region Properties
        /// <summary>
        /// 限位开关
        /// </summary>
        public override InstrumentCategory InstrumentCategory
        {
            // The getter has no setter and returns a constant, so every LimitSwitch reports
            // LimitSwitch whatever data it was built from.
            get { return InstrumentCategory.LimitSwitch; }
        }

        /// <summary>
        /// 测试时间
        /// </summary>
        public uint TestTime
        {
            get { return _testTime; }
            set { _testTime = value; }
        }

        /// <summary>
        /// 开关点
        /// </summary>
        public TValue SetPoint
        {
            get { return _setPoint; }
            set { _setPoint = value; }
        }

        /// <summary>
        /// 开关动作方式
        /// </summary>
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }

        /// <summary>
        /// 开关类型
        /// </summary>
        public SwitchCategory SwitchCategory
        {
            get { return _switchCategory; }
            set { _switchCategory = value; }
        }

        /// <summary>
        /// 死区最小值
        /// </summary>
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }

        /// <summary>
        /// 死区最大值
        /// </summary>
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }
        #endregion


        #region Constructors
        /// <summary>
        /// 限位开关
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        /// <param name="note">备注</param>
        /// <param name="owner">开具方</param>
        /// <param name="location">校验地点</param>
        /// <param name="model">系列号</param>
        /// <param name="creationFlag">建立方式</param>
        /// <param name="input">输入量程</param>
        /// <param name="error">误差计算</param>
        /// <param name="testInfo">测量结果</param>
        /// <param name="groupID">组编号</param>
        /// <param name="resultCount">校验次数</param>
        /// <param name="searchKey">关键字</param>
        /// <param name="setpoint">开关点</param>
        /// <param name="setActionType">开关动作方式</param>
        /// <param name="switchCategory">开关类型</param>
        /// <param name="dbMin">死区最小值</param>
        /// <param name="dbMax">死区最大值</param>
        /// <param name="testTime">测量时间</param>
        public LimitSwitch(
            string name,    //名称
            string sn,      //实例编号
            string note,    //备注
            string owner,   //开具方
            string location,    //校验地点
            string model,       //系列号
            CreationFlag creationFlag,  //建立方式
            TRange input,   //输入量程
            TError error,   //误差计算
            TTestInfo testInfo, //测量结果
            Guid groupID,       //组编号
            int resultCount,    //校验次数
            TaskFuzzySearchKey searchKey,    //关键字
            TValue setpoint,    //开关点
            SwitchSetActionType setActionType,    //开关动作方式
            SwitchCategory switchCategory,   //开关类型
            double dbMin,      //死区最小值
            double dbMax,      //死区最大值
            uint testTime       //测量时间
        )
            : base(name, sn, note, owner, location, model, creationFlag, input, input, new TSwitchXferFunction(), error, testInfo, groupID, resultCount, searchKey)
        {
            // The switch fields are assigned only after the base constructor returns. During base
            // construction they still hold their field defaults, 0 for the deadband and default
            // enum values.
            this.SetPoint = setpoint;
            this.SetActionType = setActionType;
            this.SwitchCategory = switchCategory;
            this.DeadbandMin = dbMin;
            this.DeadbandMax = dbMax;
            this.TestTime = testTime;
        }
        /// <summary>
        /// 限位开关
        /// </summary>
        /// <param name="device">模板</param>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        public LimitSwitch(LimitSwitch device, string name, string sn)
            : base(device, name, sn)
        {
            // Name and SN come from the arguments through the base, and the six switch fields are
            // taken from the template as they are.
            this.SetPoint = device.SetPoint;
            this.SetActionType = device.SetActionType;
            this.SwitchCategory = device.SwitchCategory;
            this.DeadbandMin = device.DeadbandMin;
            this.DeadbandMax = device.DeadbandMax;
            this.TestTime = device.TestTime;
        }
        #endregion


        #region Functions
        /// <summary>
        /// 设备编辑
        /// </summary>
        /// <param name="srcInstrument">被编辑设备</param>
        public override void Edit(Instrument srcInstrument)
        {
            // Switch fields are copied only when the source is a LimitSwitch. Any other instrument
            // type skips this block, so only the shared fields change.
            LimitSwitch srcSwitch = srcInstrument as LimitSwitch;
            if (srcSwitch != null)
            {
                this.SetPoint = srcSwitch.SetPoint;
                this.SetActionType = srcSwitch.SetActionType;
                this.SwitchCategory = srcSwitch.SwitchCategory;
                this.DeadbandMin = srcSwitch.DeadbandMin;
                this.DeadbandMax = srcSwitch.DeadbandMax;
                this.TestTime = srcSwitch.TestTime;
            }
            // Runs last and for any source type, so the shared part is updated even when the
            // switch block above was skipped.
            base.Edit(srcInstrument);
        }
        #endregion


        #region Convertors
        /// <summary>
        /// 转换构造函数
        /// </summary>
        /// <param name="diInstrument">DI设备</param>
        internal LimitSwitch(DILimitSwitch diInstrument)
            : base(diInstrument)
        {
            // Relies on an explicit conversion from the DI set point to TValue; the other five
            // fields are copied unchanged.
            this.SetPoint = (TValue)diInstrument.SetPoint;
            this.SetActionType = diInstrument.SetActionType;
            this.SwitchCategory = diInstrument.SwitchCategory;
            this.DeadbandMin = diInstrument.DeadbandMin;
            this.DeadbandMax = diInstrument.DeadbandMax;
            this.TestTime = diInstrument.TestTime;
        }

        /// <summary>
        /// 转换获取 DI设备
        /// </summary>
        /// <returns>DI设备</returns>
        public override SOLVIZA.Documenting.DataInterface.Instruments.DIInstrument ConvertToDIInstrument()
        {
            // Each call builds a new DILimitSwitch from the current state of this object.
            return new DILimitSwitch(this);
        }
        #endregion
    }
}
