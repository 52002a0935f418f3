/*
 * Online or offline state of the loaded device, as the engine reports it.
 */
namespace SDCModule.SDCDataExchange
{
    public enum DeviceStatus
    {
        ds_OffLine = 0,
        ds_OnLine = 1,
    }
}
