/*
 * Protobuf-net data form of a switch transfer function, carrying only the function type held by
 * DIXferFunction; implicit operators convert to and from TSwitchXferFunction.
 */
using ProtoBuf;
using XmasCE.Application.Core;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Documenting.DataInterface.XFerFunction
{
    [ProtoContract]
    public class DISwitchXferFunction : DIXferFunction
    {
        public DISwitchXferFunction()
        {
        }

        public DISwitchXferFunction(XferFunType functionType)
            : base(functionType)
        { 
        }

        #region operator conversions
        public static implicit operator TSwitchXferFunction(DISwitchXferFunction diInfo)
        {
            return new TSwitchXferFunction();           
        }

        /// <summary>
        /// Only FunType is carried over, and info must not be null here.
        /// </summary>
        public static implicit operator DISwitchXferFunction(TSwitchXferFunction info)
        {
            return new DISwitchXferFunction(info.FunType);
        }
        #endregion        
    }
}
