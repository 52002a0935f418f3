/*
 * Abstract protobuf base for stored transfer functions. ProtoInclude tags 100 to 102 select the
 * standard, switch or formula subtype when reading. Implicit operators map each stored subtype to
 * its module counterpart and back. Only the standard variant carries data across, namely its
 * function type and its input and output info; switch and formula functions are rebuilt empty.
 * Null or unrecognised input maps to null.
 */
using ProtoBuf;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Documenting.DataInterface.XFerFunction
{
    [ProtoContract]
    [ProtoInclude(100, typeof(DIStandardXferFunction))]
    [ProtoInclude(101, typeof(DISwitchXferFunction))]
    [ProtoInclude(102, typeof(DIFormulaXferFunction))]
    public abstract class DIXferFunction
    {
        private XferFunType _funType;
        /// <summary>
        /// IsRequired keeps the function type in the stream even when it holds the enum's default
        /// value.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public XferFunType FunType
        {
            get { return _funType; }
            set { _funType = value; }
        }

        public DIXferFunction()
        { }

        public DIXferFunction(XferFunType functionType)
        {
            FunType = functionType;
        }

        public static implicit operator SOLVIZA.Module.Functions.TXferFunction(DIXferFunction diInfo)
        {
            // The type tests run against the runtime subtype; a null argument fails every test and
            // yields null.
            if (diInfo is DISwitchXferFunction)
                return new SOLVIZA.Module.Functions.TSwitchXferFunction();
            else if (diInfo is DIStandardXferFunction)
            {
                DIStandardXferFunction standFunction = diInfo as DIStandardXferFunction;
                return new SOLVIZA.Module.Functions.TStandardXferFunction(standFunction.FunType, standFunction.InputInfo, standFunction.OutputInfo);
            }
            else if (diInfo is DIFormulaXferFunction)
                return new SOLVIZA.Module.Functions.TFormulaXferFunction();
            else
                return null;
        }

        public static implicit operator DIXferFunction(SOLVIZA.Module.Functions.TXferFunction info)
        {
            if (info is SOLVIZA.Module.Functions.TSwitchXferFunction)
                return new DISwitchXferFunction();
            else if (info is SOLVIZA.Module.Functions.TStandardXferFunction)
            {
                SOLVIZA.Module.Functions.TStandardXferFunction standFunction = info as SOLVIZA.Module.Functions.TStandardXferFunction;
                return new DIStandardXferFunction(standFunction.FunType, standFunction.InputInfo, standFunction.OutputInfo);
            }
            else if (info is SOLVIZA.Module.Functions.TFormulaXferFunction)
                return new DIFormulaXferFunction();
            else
                return null;
        }
    }
}
