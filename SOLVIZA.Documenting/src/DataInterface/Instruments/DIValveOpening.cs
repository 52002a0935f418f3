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
using SOLVIZA.Documenting.Instruments.Valve;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// DI 阀门开度
    /// </summary>
    [ProtoContract]
    public class DIValveOpening : DIValveInstrument
    {
        #region Declarations
        /// <summary>
        /// protobuf-net creates records through the parameterless constructor, so these defaults
        /// apply to read records too, and a member absent from the data keeps them. Tags 1 and 2
        /// identify the members in stored data, so they must stay fixed.
        /// </summary>
        private TransmitterType _transmitterType = TransmitterType.Analog;
        private HARTProcessType _hartProcessType = HARTProcessType.Pressure;
        #endregion


        #region Property
        /// <summary>
        /// 变送类型
        /// </summary>
        [ProtoMember(1)]
        public TransmitterType TransmitterType
        {
            get { return _transmitterType; }
            set { _transmitterType = value; }
        }

        /// <summary>
        /// Hart变送器的类型
        /// </summary>
        [ProtoMember(2)]
        public HARTProcessType HartProcessType
        {
            get { return _hartProcessType; }
            set { _hartProcessType = value; }
        }

        #endregion    //Property


        #region Constructors
        /// <summary>
        /// DI 阀门开度
        /// </summary>
        public DIValveOpening()
        {
        }
        /// <summary>
        /// DI 阀门开度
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
        /// <param name="transmitterType">变送类型</param>
        /// <param name="hartProcessType">Hart变送器类型</param>
        public DIValveOpening(
            Guid id,    //标识
            string name,    //名称
            string sn,      //实例编号
            string note,    //备注
            string owner,   //开具方
            string location,    //校验地点
            string model,       //系列号
            CreationFlag creationFlag,  //建立方式
            InstrumentCategory category,    //仪器类型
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
            TransmitterType transmitterType,    //变送类型
            HARTProcessType hartProcessType    //Hart变送器类型
        )
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID, resultCount, searchKey, createTime, updateTime)
        {
            // Only the transmitter settings are stored here. Every shared field, including both
            // timestamps, goes to the base.
            this.TransmitterType = transmitterType;
            this.HartProcessType = hartProcessType;
        }
        /// <summary>
        /// DI 阀门开度
        /// </summary>
        /// <param name="instrument"></param>
        public DIValveOpening(ValveOpening instrument)
            : base(instrument)
        {
            // Reads the transmitter settings from the instrument. The base reads the shared
            // fields.
            this.TransmitterType = instrument.TransmitterType;
            this.HartProcessType = instrument.HartProcessType;
        }
        #endregion


        #region Convertors
        /// <summary>
        /// 转换获取 阀门开度
        /// </summary>
        /// <returns>阀门开度</returns>
        public override SOLVIZA.Documenting.Instruments.Instrument ConvertToInstrument()
        {
            // The returned ValveOpening runs ResetOutputInfo in its constructor, so its output
            // range can differ from the one held in this record.
            return new ValveOpening(this);
        }
        #endregion
    }
}
