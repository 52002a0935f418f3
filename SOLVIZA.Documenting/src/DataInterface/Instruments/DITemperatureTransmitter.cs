/*
 * Storage form of a temperature transmitter. It adds the transmitter type and the HART process
 * variable to the inherited temperature-instrument data and serializes them under protobuf tags 1
 * and 2. There are three constructors: an empty one for deserialization, one with the full field
 * list that passes the sensor and CJC settings on to the base, and one that copies a
 * TemperatureTransmitter business object. ConvertToInstrument turns the stored data back into a
 * TemperatureTransmitter.
 */
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;
using SOLVIZA.Documenting.Instruments;
using ProtoBuf;
using System;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// 温度变送器定义。
    /// </summary>
    [ProtoContract]
    public class DITemperatureTransmitter : DITemperatureInstrument
    {
        #region Property

        /// <summary>
        /// Defaults to Analog when neither the data nor a constructor sets a type.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;

        /// <summary>
        /// 变送器类型属性。
        /// </summary>
        [ProtoMember(1)]
        public TransmitterType TransmitterType
        {
            // Serialized as tag 1 of this subtype's own contract.
            get { return _transmitterType; }
            set { _transmitterType = value; }
        }

        /// <summary>
        /// hart过程变量
        /// </summary>
        private HARTProcessType _hartProcessType = HARTProcessType.Unknow;
        /// <summary>
        /// Defaults to HARTProcessType.Unknow; it is serialized as tag 2.
        /// </summary>
        [ProtoMember(2)]
        public HARTProcessType HartProcessType
        {
            // Kept even for non-HART transmitter types; nothing here clears it when
            // TransmitterType changes.
            get { return _hartProcessType; }
            set { _hartProcessType = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// 构造函数估用于从数据接口对象还原对象。
        /// </summary>
        public DITemperatureTransmitter()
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
        /// <param name="isTC">是否使用分度表检定。</param>
        /// <param name="sensorName">待检传感器名称。</param>
        /// <param name="sensorSN">待检传感器序列号。</param>
        /// <param name="cjcType">CJC类型。</param>
        /// <param name="fixedCjc">CJC固定值。</param>
        /// <param name="wire">接线方式。</param>
        /// <param name="cjcSensorName">CJC传感器名称。</param>
        /// <param name="cjcSensorSN">CJC传感器序列号。</param>
        /// <param name="transmitterType">变送器类型属性。</param>
        public DITemperatureTransmitter(Guid id, string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag, InstrumentCategory category,
            DITRange input, DITRange output, DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID,
            int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime,
            bool isTC, string sensorName, string sensorSN,
            CJCType cjcType, float fixedCjc, Wires wire, string cjcSensorName, string cjcSensorSN, TransmitterType transmitterType, HARTProcessType hartProcessType)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID,
            resultCount, searchKey, createTime, updateTime, isTC, sensorName, sensorSN, cjcType, fixedCjc, wire, cjcSensorName, cjcSensorSN)
        {
            // The base class stores the sensor and CJC arguments first; only the two
            // transmitter-specific values are assigned here.
            this.TransmitterType = transmitterType;
            this.HartProcessType = hartProcessType;
        }

        /// <summary>
        /// 构造函数，目的是用来转成DITemperatureTransmitter保存到数据库使用。
        /// </summary>
        /// <param name="instrument">温度变送器。</param>
        public DITemperatureTransmitter(TemperatureTransmitter instrument)
            : base(instrument)
        {
            // Both values are copied as is from the business object; the base constructor has
            // already copied the shared fields.
            this.TransmitterType = instrument.TransmitterType;
            this.HartProcessType = instrument.HartProcessType;
        }
        #endregion

        #region Method
        /// <summary>
        /// Reverses the conversion done by the business-object constructor overload.
        /// </summary>
        public override Instrument ConvertToInstrument()
        {
            // Builds the business object from these stored fields.
            return new TemperatureTransmitter(this);
        }
        #endregion
    }
}
