/*
 * Serializable form of a standard transfer function. The base holds the function type, and this
 * class adds an input and an output range, both marked required in the protobuf contract.
 */
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.DataInterface;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.XFerFunction
{
    [ProtoContract]
    public class DIStandardXferFunction : DIXferFunction
    {
        DITRange _inputInfo;
        /// <summary>
        /// 输入范围信息，对应转换函数
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public DITRange InputInfo
        {
            get { return _inputInfo; }
            set { _inputInfo = value; }
        }

        DITRange _outputInfo;
        /// <summary>
        /// 输出范围信息，对应转换函数
        /// </summary>
        [ProtoMember(2, IsRequired = true)]
        public DITRange OutputInfo
        {
            get { return _outputInfo; }
            set { _outputInfo = value; }
        }

        public DIStandardXferFunction()
        {
        }
        public DIStandardXferFunction(XferFunType functionType, DITRange input, DITRange output)
            : base(functionType)
        {
            InputInfo = input;
            OutputInfo = output;
        }

        /// <summary>
        /// Each range is converted through the DITRange operators, which map null to null and keep
        /// a pressure range's subtype.
        /// </summary>
        public static implicit operator TStandardXferFunction(DIStandardXferFunction diInfo)
        {
            return new TStandardXferFunction(diInfo.FunType, (TRange)diInfo.InputInfo, (TRange)diInfo.OutputInfo);
        }

        /// <summary>
        /// Uses the same range operators in reverse, so the two conversions mirror each other.
        /// </summary>
        public static implicit operator DIStandardXferFunction(TStandardXferFunction info)
        {
            return new DIStandardXferFunction(info.FunType, (DITRange)info.InputInfo, (DITRange)info.OutputInfo);
        }
    }
}
