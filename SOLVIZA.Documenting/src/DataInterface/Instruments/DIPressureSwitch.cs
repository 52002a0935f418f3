/*
 * Storage form of a pressure switch. It adds the set point value and its decimal count, the set
 * action type, the switch category, and the lower and upper deadband to the inherited
 * pressure-instrument data, serialized under protobuf tags 1 to 6. There are three constructors:
 * an empty one for deserialization, one taking every field, and one that reads a PressureSwitch
 * business object. That last one splits the switch's set point into a separate value and decimal
 * count. ConvertToInstrument builds a PressureSwitch from these fields again.
 */
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using ProtoBuf;
using System;
using System.Data.SQLite;
using XmasCE.Application.Core;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// 微压开关定义。
    /// </summary>
    [ProtoContract]
    public class DIPressureSwitch : DIPressureInstrument
    {
        #region Property

        /// <summary>
        /// 设定点。
        /// </summary>
        private double _setPoint;
        /// <summary>
        /// Only the numeric part of the set point is stored here; its decimal count goes in a
        /// separate tag.
        /// </summary>
        [ProtoMember(1)]
        public double SetPoint
        {
            get { return _setPoint; }
            set { _setPoint = value; }
        }

        /// <summary>
        /// 设定点小数点位数。
        /// </summary>
        private int _setpointDecimals;
        /// <summary>
        /// Paired with SetPoint; the two together keep how many decimals the set point is shown
        /// with.
        /// </summary>
        [ProtoMember(2)]
        public int SetpointDecimals
        {
            get { return _setpointDecimals; }
            set { _setpointDecimals = value; }
        }

        /// <summary>
        /// 设定点类型，默认使用增加类型。
        /// </summary>
        private SwitchSetActionType _setActionType;
        /// <summary>
        /// The field has no initializer, so it holds the enum's zero value until a constructor or
        /// deserialization assigns it.
        /// </summary>
        [ProtoMember(3)]
        public SwitchSetActionType SetActionType
        {
            get { return _setActionType; }
            set { _setActionType = value; }
        }

        private SwitchCategory _switchCategory;
        /// <summary>
        /// Tag 4 holds the switch category taken from the business object.
        /// </summary>
        [ProtoMember(4)]
        public SwitchCategory SwitchCategory
        {
            get { return _switchCategory; }
            set { _switchCategory = value; }
        }

        /// <summary>
        /// Defaults to 0 when the data has no value for it.
        /// </summary>
        private double _deadbandMin = 0;
        [ProtoMember(5)]
        public double DeadbandMin
        {
            get { return _deadbandMin; }
            set { _deadbandMin = value; }
        }
        /// <summary>
        /// Defaults to 0. Nothing checks that DeadbandMin is not greater than DeadbandMax.
        /// </summary>
        private double _deadbandMax = 0;
        [ProtoMember(6)]
        public double DeadbandMax
        {
            get { return _deadbandMax; }
            set { _deadbandMax = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// 构造函数估用于从数据接口对象还原对象。
        /// </summary>
        public DIPressureSwitch()
        {
        }

        /// <summary>
        /// 构造函数估用于从数据接口对象还原对象。
        /// </summary>
        /// <param name="id">标识。</param>
        /// <param name="name">仪表名称。</param>
        /// <param name="sn">仪表序列号。</param>
        /// <param name="note">备注。</param>
        /// <param name="owner">仪表产权。</param>
        /// <param name="location">仪表位置。</param>
        /// <param name="model">规格型号。</param>
        /// <param name="creationFlag">台账生成方式标志（0：导入，1：手动）。</param>
        /// <param name="category">类别。</param>
        /// <param name="input">输入数据。</param>
        /// <param name="output">输出数据。</param>
        /// <param name="xferFunction">数据接口传统数学函数。</param>
        /// <param name="error">数据接口误差。</param>
        /// <param name="testInfo">数据接口检定信息。</param>
        /// <param name="groupID">检定组ID。</param>
        /// <param name="resultCount">检定结果数量。</param>
        /// <param name="searchKey">数据接口检定检索条件。</param>
        /// <param name="createTime">创建时间。</param>
        /// <param name="updateTime">更改时间。</param>
        /// <param name="pType">压力类型。</param>
        /// <param name="setpoint">设定点。</param>
        /// <param name="setpointDecimals">设定点小数点位数。</param>
        /// <param name="setActionType">设定点类型，默认使用增加类型。</param>
        /// <param name="switchCategory">开关类型。</param>
        /// <param name="dbMin">死区最小值。</param>
        /// <param name="dbMax">死区最大值。</param>
        public DIPressureSwitch(Guid id, string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag, InstrumentCategory category,
            DITRange input, DITRange output, DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, DITaskFuzzySearchKey searchKey,
            DateTime createTime, DateTime updateTime, DIPressureType pType, double setpoint, int setpointDecimals, SwitchSetActionType setActionType, SwitchCategory switchCategory,
            double dbMin, double dbMax)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime, pType)
        {
            // The switch-specific arguments are stored as given after the base class has stored
            // the shared instrument data.
            this.SetPoint = setpoint;
            this.SetpointDecimals = setpointDecimals;
            this.SetActionType = setActionType;
            this.SwitchCategory = switchCategory;
            this.DeadbandMin = dbMin;
            this.DeadbandMax = dbMax;
        }

        /// <summary>
        /// 构造函数，目的是用来转成DIPressureSwitch保存到数据库使用。
        /// </summary>
        /// <param name="instrument">压力开关。</param>
        public DIPressureSwitch(PressureSwitch instrument)
            : base(instrument)
        {
            // SetPoint is read without a null check. Its Value and Decimals are stored separately
            // so the set point can be rebuilt with the same decimal count.
            this.SetPoint = instrument.SetPoint.Value;
            this.SetpointDecimals = instrument.SetPoint.Decimals;
            // Action type, category and deadband are copied straight from the business object
            // without conversion.
            this.SetActionType = instrument.SetActionType;
            this.SwitchCategory = instrument.SwitchCategory;
            this.DeadbandMin = instrument.DeadbandMin;
            this.DeadbandMax = instrument.DeadbandMax;
        }
        #endregion

        #region Method
        /// <summary>
        /// Reverses the conversion done by the PressureSwitch constructor overload.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            // The PressureSwitch constructor reads the fields stored above to rebuild the business
            // object.
            return new PressureSwitch(this);
        }
        #endregion

    }
}
