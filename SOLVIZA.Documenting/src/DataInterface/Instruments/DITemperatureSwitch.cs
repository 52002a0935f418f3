using System;
using ProtoBuf;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.ChannelConfigs;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// DI 温度开关
    /// </summary>
    [ProtoContract]
    public class DITemperatureSwitch : DITemperatureInstrument
    {
        #region Declarations
        /// <summary>
        /// The deadbands default to 0. protobuf-net builds records through the parameterless
        /// constructor, so a member missing from the data keeps its field default.
        /// </summary>
        private double _deadbandMin = 0;
        private double _deadbandMax = 0;
        /// <summary>
        /// The setpoint is kept as a plain value plus a decimal count, split from the instrument's
        /// TValue. For example, a setpoint of 12.50 with 2 decimals is stored as 12.5 and 2.
        /// </summary>
        private double _setPoint;
        private int _setpointDecimals;
        private SwitchSetActionType _setActionType;
        private SwitchCategory _switchCategory;
        private uint _testTime;
        #endregion


        #region Property
        /// <summary>
        /// 开关点
        /// </summary>
        [ProtoMember(1)]
        public double SetPoint
        {
            // Tags 1 to 7 identify these members in stored data. Keep the numbers fixed when
            // renaming or reordering.
            get { return _setPoint; }
            set { _setPoint = value; }
        }

        /// <summary>
        /// 开关点小数位数
        /// </summary>
        [ProtoMember(2)]
        public int SetpointDecimals
        {
            get { return _setpointDecimals; }
            set { _setpointDecimals = value; }
        }

        /// <summary>
        /// 开关动作方式
        /// </summary>
        [ProtoMember(3)]
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }

        /// <summary>
        /// 开关类型
        /// </summary>
        [ProtoMember(4)]
        public SwitchCategory SwitchCategory
        {
            get { return default(SwitchCategory); }
            set { _switchCategory = default(SwitchCategory); }
        }

        /// <summary>
        /// 死区最小值
        /// </summary>
        [ProtoMember(5)]
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }

        /// <summary>
        /// 死区最大值
        /// </summary>
        [ProtoMember(6)]
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }

        /// <summary>
        /// 测试时间
        /// </summary>
        [ProtoMember(7)]
        public uint TestTime
        {
            get { return _testTime; }
            set { _testTime = value; }
        }

        #endregion    //Property


        #region Constructors
        /// <summary>
        /// DI温度开关
        /// </summary>
        public DITemperatureSwitch()
        {

        }
        /// <summary>
        /// DI温度开关
        /// </summary>
        /// <param name="id">标识</param>
        /// <param name="name">名称</param>
        /// <param name="sn">实例编号</param>
        /// <param name="note">备注</param>
        /// <param name="owner">开具方</param>
        /// <param name="location">校验地点</param>
        /// <param name="model">系列号</param>
        /// <param name="creationFlag">建立方式</param>
        /// <param name="category">仪器类型</param>
        /// <param name="input">输入量程</param>
        /// <param name="output">输出量程</param>
        /// <param name="xferFunction">传输特性</param>
        /// <param name="error">误差计算</param>
        /// <param name="testInfo">测量结果</param>
        /// <param name="groupID">组编号</param>
        /// <param name="resultCount">校验次数</param>
        /// <param name="searchKey">关键字</param>
        /// <param name="createTime">创建时间</param>
        /// <param name="updateTime">更新时间</param>
        /// <param name="isTC">传感器类型(true 为热电偶，false 为热电阻)</param>
        /// <param name="sensorName">传感器类型</param>
        /// <param name="sensorSN">传感器SN</param>
        /// <param name="innerCjc">模块内置补偿</param>
        /// <param name="fixedCjc">固定补偿</param>
        /// <param name="wire">传感器类型</param>
        /// <param name="cjcSensorName">外配补偿型号</param>
        /// <param name="cjcSensorSN">外配补偿SN</param>
        /// <param name="setpoint">开关点</param>
        /// <param name="setpointDecimals">开关点小数位数</param>
        /// <param name="setActionType">开关动作方式</param>
        /// <param name="dbMin">死区最小值</param>
        /// <param name="dbMax">死区最大值</param>
        /// <param name="testTime">测试时间</param>
        public DITemperatureSwitch(
            Guid id,    //标识
            string name,      //名称
            string sn,      //实例编号
            string note,    //备注
            string owner,   //开具方
            string location,    //校验地点
            string model,       //系列号
            CreationFlag creationFlag,  //建立方式
            InstrumentCategory category,//仪器类型
            DITRange input,   //输入量程
            DITRange output,  //输出量程
            DIXferFunction xferFunction, //传输特性
            DITError error,   //误差计算
            DITTestInfo testInfo, //测量结果
            Guid groupID,       //组编号
            int resultCount,    //校验次数
            DITaskFuzzySearchKey searchKey,    //关键字
            DateTime createTime,    //创建时间
            DateTime updateTime,    //更新时间
            bool isTC,  //传感器类型(true 为热电偶，false 为热电阻)
            string sensorName,  //传感器类型
            string sensorSN,    //传感器SN
            CJCType innerCjc,   //模块内置补偿
            float fixedCjc,    //固定补偿
            Wires wire,        //传感器类型
            string cjcSensorName,   //外配补偿型号
            string cjcSensorSN, //外配补偿SN
            double setpoint,    //开关点
            int setpointDecimals,   //开关点小数位数
            SwitchSetActionType setActionType,    //开关动作方式
            double dbMin,      //死区最小值
            double dbMax,      //死区最大值
            uint testTime  //测试时间
        )
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, isTC, sensorName, sensorSN, innerCjc, fixedCjc, wire, cjcSensorName, cjcSensorSN)
        {
            // Switch settings only. Sensor and cold-junction settings go to the base.
            this.SetPoint = setpoint;
            this.SetpointDecimals = setpointDecimals;
            this.SetActionType = setActionType;
            this.DeadbandMin = dbMin;
            this.DeadbandMax = dbMax;
            this.TestTime = testTime;
        }
        /// <summary>
        /// DI温度开关
        /// </summary>
        /// <param name="instrument"></param>
        public DITemperatureSwitch(TemperatureSwitch instrument)
            : base(instrument)
        {
            // The instrument's SetPoint is split here into its value and its decimal count.
            this.SetPoint = instrument.SetPoint.Value;
            this.SetpointDecimals = instrument.SetPoint.Decimals;
            this.SetActionType = instrument.SetActionType;
            this.DeadbandMin = instrument.DeadbandMin;
            this.DeadbandMax = instrument.DeadbandMax;
            this.TestTime = instrument.TestTime;
        }
        #endregion


        #region Convertors
        /// <summary>
        /// 转换获取 温度开关
        /// </summary>
        /// <returns>温度开关</returns>
        public override SOLVIZA.Documenting.Instruments.Instrument ConvertToInstrument()
        {
            // Each call builds a new TemperatureSwitch from this record.
            return new TemperatureSwitch(this);
        }
        #endregion
    }
}
