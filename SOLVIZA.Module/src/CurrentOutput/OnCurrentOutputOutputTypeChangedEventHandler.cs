/*
 * Declares a handler delegate that receives an OutputType value.
 */
using SOLVIZA.Module.Output;

namespace SOLVIZA.Module.CurrentOutput
{
    public delegate void OnCurrentOutputOutputTypeChangedEventHandler(OutputType outputType);
}
