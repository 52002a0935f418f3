using System;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Module.Common;
using ProtoBuf;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.Search;

namespace SOLVIZA.Documenting.DataInterface.Instruments
{
    /// <summary>
    /// Protobuf contract with no members of its own. All of its serialized state lives in
    /// DIFlowInstrument.
    /// </summary>
    [ProtoContract]
    public class DITurbineFlowmeter : DIFlowInstrument
    {
        /// <summary>
        /// A parameterless constructor is needed by protobuf-net to create the object before
        /// filling members during deserialization.
        /// </summary>
        public DITurbineFlowmeter()
        {
        }
        /// <summary>
        /// Create a new DITurbineFlowmeter object.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <param name="name">Name.</param>
        /// <param name="sn">Serial number.</param>
        /// <param name="note">Note.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="location">Location.</param>
        /// <param name="model">Model.</param>
        /// <param name="creationFlag">Creation flag.</param>
        /// <param name="category">Category.</param>
        /// <param name="input">Input range.</param>
        /// <param name="output">Output range.</param>
        /// <param name="xferFunction">Transfer function.</param>
        /// <param name="error">Error.</param>
        /// <param name="testInfo">Test information.</param>
        /// <param name="groupID">Group identifier.</param>
        /// <param name="resultCount">Result count.</param>
        /// <param name="searchKey">Search key.</param>
        /// <param name="createTime">Creation time.</param>
        /// <param name="updateTime">Update time.</param>
        /// <param name="decimalNum">Number of decimals.</param>
        public DITurbineFlowmeter(Guid id, String name, String sn, String note, String owner, String location, 
            String model, CreationFlag creationFlag, InstrumentCategory category, DITRange input, DITRange output, 
            XFerFunction.DIXferFunction xferFunction, DITError error, DITTestInfo testInfo, Guid groupID, int resultCount, 
            DITaskFuzzySearchKey searchKey, DateTime createTime, DateTime updateTime, int decimalNum)
            : base(id, name, sn, note, owner, location, model, creationFlag, category, input, output, xferFunction, error, testInfo, 
            groupID, resultCount, searchKey, createTime, updateTime, decimalNum)
        {
        }

        /// <summary>
        /// Create a new DITurbineFlowmeter object by an instance of TurbineFlowmeter.
        /// </summary>
        /// <param name="instrument">Instance of TurbineFlowmeter.</param>
        public DITurbineFlowmeter(Documenting.Instruments.TurbineFlowmeter instrument)
            : base(instrument)
        {
        }
        /// <summary>
        /// Converts back to the domain TurbineFlowmeter. Together with the constructor taking a
        /// TurbineFlowmeter, this forms the round trip between the domain and exchange forms.
        /// </summary>
        public override Documenting.Instruments.Instrument ConvertToInstrument()
        {
            return new Documenting.Instruments.TurbineFlowmeter(this);
        }
    }
}
