/*
 * Holds the six communication callbacks of SDCModule's ISDCCommunicationSupport interface as plain
 * get/set properties. Nothing in this class invokes them. Each starts as null until a caller
 * assigns a handler, and assigning replaces any earlier handler rather than combining with it.
 */
namespace SOLVIZA.SDCControls.Forms
{
    public class SDCCommSupport : SDCModule.SDCSupportModule.ISDCCommunicationSupport
    {
        /// <summary>
        /// Each getter returns its backing field as is, so a reader gets null until a handler is
        /// assigned and must check before invoking, since calling a null delegate throws.
        /// </summary>
        SDCModule.SDCSupportModule.SendCommandSyncEventHandler m_SendCommandSyncEvent = null;
        public SDCModule.SDCSupportModule.SendCommandSyncEventHandler SendCommandSyncEvent
        {
            get { return m_SendCommandSyncEvent; }
            set { m_SendCommandSyncEvent = value; }
        }

        SDCModule.SDCSupportModule.HandleCommRetrySyncEventHandler m_HandleCommRetrySyncEvent = null;
        public SDCModule.SDCSupportModule.HandleCommRetrySyncEventHandler HandleCommRetrySyncEvent
        {
            get { return m_HandleCommRetrySyncEvent; }
            set { m_HandleCommRetrySyncEvent = value; }
        }

        SDCModule.SDCSupportModule.NotifyCommErrorResponseCodeSyncEventHandler m_NotifyCommErrorResponseCodeSyncEvent = null;
        public SDCModule.SDCSupportModule.NotifyCommErrorResponseCodeSyncEventHandler NotifyCommErrorResponseCodeSyncEvent
        {
            get { return m_NotifyCommErrorResponseCodeSyncEvent; }
            set { m_NotifyCommErrorResponseCodeSyncEvent = value; }
        }
        SDCModule.SDCSupportModule.NotifyErrorResponseCodeSyncEventHandler m_NotifyErrorResponseCodeSyncEvent = null;
        public SDCModule.SDCSupportModule.NotifyErrorResponseCodeSyncEventHandler NotifyErrorResponseCodeSyncEvent
        {
            get { return m_NotifyErrorResponseCodeSyncEvent; }
            set { m_NotifyErrorResponseCodeSyncEvent = value; }
        }
        SDCModule.SDCSupportModule.NotifyHostNoResponseSyncEventHandler m_NotifyHostNoResponseSyncEvent = null;
        public SDCModule.SDCSupportModule.NotifyHostNoResponseSyncEventHandler NotifyHostNoResponseSyncEvent
        {
            get { return m_NotifyHostNoResponseSyncEvent; }
            set { m_NotifyHostNoResponseSyncEvent = value; }
        }
        SDCModule.SDCSupportModule.NotifyUIAbnormalDeviceStatusSyncEventHandler m_NotifyUIAbnormalDeviceStatusSyncEvent = null;
        public SDCModule.SDCSupportModule.NotifyUIAbnormalDeviceStatusSyncEventHandler NotifyUIAbnormalDeviceStatusSyncEvent
        {
            get { return m_NotifyUIAbnormalDeviceStatusSyncEvent; }
            set { m_NotifyUIAbnormalDeviceStatusSyncEvent = value; }
        }
    }
}
