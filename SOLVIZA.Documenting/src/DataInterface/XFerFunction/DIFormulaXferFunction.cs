/*
 * Describes a formula-based transfer function for protobuf storage: an input range and formula and
 * an output range and formula, as required fields 1 to 4, on top of the function type kept by the
 * DIXferFunction base. Implicit operators link it to TFormulaXferFunction.
 */
using SOLVIZA.Documenting.DataAccess;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.XFerFunction
{
    [ProtoContract]
    public class DIFormulaXferFunction :DIXferFunction
    {
        /// <summary>
        /// Starts as an empty string, not null, so a default-constructed instance serializes a
        /// value for this required field.
        /// </summary>
        private string _InputFormula = string.Empty;
        /// <summary>
        /// Auto-property with field number 1; the backing field declared just above belongs to
        /// InputFormula, not to this property.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public DITRange InputInfo { get; set; }
    
        [ProtoMember(2, IsRequired = true)]
        public string InputFormula
        {
            get { return _InputFormula; }
            set { _InputFormula = value; }
        }
        [ProtoMember(3, IsRequired = true)]
        public DITRange OutputInfo { get; set; }
         
        private string _OutputFormula = string.Empty;
        [ProtoMember(4, IsRequired = true)]
        public string OutputFormula
        {
            get { return _OutputFormula; }
            set { _OutputFormula = value; }
        }
        public DIFormulaXferFunction()
        { }
        /// <summary>
        /// Passes functionType to the base class and stores the ranges and formulas as given, with
        /// no checks.
        /// </summary>
        public DIFormulaXferFunction(XferFunType functionType, DITRange input,DITRange output,string inputFormula,string outputFormula):base(functionType)
        {
            InputInfo =input;
            OutputInfo=output;
            InputFormula = inputFormula;
            OutputFormula = outputFormula;
        }
        /// <summary>
        /// Each conversion returns a newly constructed instance built with its parameterless
        /// constructor.
        /// </summary>
        public static implicit operator TFormulaXferFunction(DIFormulaXferFunction diInfo)
        {
            return new TFormulaXferFunction();
        }
        public static implicit operator DIFormulaXferFunction(TFormulaXferFunction info)
        {
            return new DIFormulaXferFunction();
        }

    }
}
