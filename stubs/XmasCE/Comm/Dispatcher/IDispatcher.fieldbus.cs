// Stand-in for the outside framework's XmasCE.Comm.Dispatcher.IDispatcher, written by the fieldbus
// helper so that FieldbusService can hold the module's dispatcher (the Core helper owns
// Comm.Dispatcher and writes its members; to be joined).
namespace XmasCE.Comm.Dispatcher
{
    public partial interface IDispatcher
    {
    }
}
