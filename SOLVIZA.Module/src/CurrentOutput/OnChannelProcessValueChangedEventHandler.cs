/*
 * Declares a handler delegate that takes the affected CurrentOutputModule instance.
 */
namespace SOLVIZA.Module.CurrentOutput
{
    public delegate void OnChannelProcessValueChangedEventHandler(CurrentOutputModule module);
}
