using XmasCE.Application.Core;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Search;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Instruments;
using ProtoBuf;
using System;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// 电气转换器定义。
    /// </summary>
    [ProtoContract]
    public class DIIPConverter : DIPressureInstrument
    {
        #region Constructor

        /// <summary>
        /// 构造函数估用于从数据接口对象还原对象。
        /// </summary>
        public DIIPConverter()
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
        public DIIPConverter(Guid id, string name, string sn, string note, string owner, string location, string model, CreationFlag creationFlag, InstrumentCategory category,
            DITRange input, DITRange output, DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID,
            int resultCount, DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime, DIPressureType pType)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, groupID,
            resultCount, searchKey, createTime, updateTime, pType)
        {
        }

        /// <summary>
        /// 构造函数，目的是用来转成DIIPConverter保存到数据库使用。
        /// </summary>
        /// <param name="instrument">电气转换器。</param>
        public DIIPConverter(IPConverter instrument)
            : base(instrument)
        {
        }
        #endregion

        #region Method
        /// <summary>
        /// Always yields an IPConverter. This record declares no members of its own, so everything
        /// it saves is held by DIPressureInstrument, and this subtype adds no fields to the binary
        /// layout.
        /// </summary>
        public override SOLVIZA.Documenting.Instruments.Instrument ConvertToInstrument()
        {
            return new IPConverter(this);
        }
        #endregion
    }
}
