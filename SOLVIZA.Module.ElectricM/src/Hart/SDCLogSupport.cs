/*
 * Connects the native SDC library's logging to the application log. LogSetup and LogExit turn
 * native logging on and off through PermitLog. GeneralLog turns each native message pointer into a
 * string and writes it as info, error or both, according to bits in the channel value.
 */
using SDCModule.SDCSupportModule;
using System;
using System.Runtime.InteropServices;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ElectricM.Hart
{
    public class SDCLogSupport : ISDCLogSupport
    {
        private GeneralLogEventHandler generalLogEvent;

        public GeneralLogEventHandler GeneralLogEvent
        {
            get => generalLogEvent;
            set => generalLogEvent = value;
        }

        [DllImport("SDCDll.dll", EntryPoint = "PermitLog")]
        static extern void PermitLog(UInt32 logFlag);

        public void LogSetup()
        {
            // Sets only bit 12, the flag value 4096; LogExit clears every flag by passing 0.
            PermitLog(1 << 12);
        }

        public void LogExit()
        {
            PermitLog(0x00);
        }

        public SDCLogSupport()
        {
            // Registers this instance's GeneralLog as the handler held in GeneralLogEvent.
            GeneralLogEvent += GeneralLog;
        }

        public int GeneralLog(int channel, IntPtr generalStringPtr, IntPtr specialStringPtr)
        {
            // The message is read from native memory as a UTF-16 string. Empty messages are
            // dropped, and 0 is returned either way.
            string logString = Marshal.PtrToStringUni(generalStringPtr);
            if (logString.Length > 0)
            {
                GeneralLog(channel, logString);
            }
            return 0;
        }

        public void GeneralLog(int channel, string logString)
        {
            // The two bits are checked separately: channel 0x300 writes the same text as both info
            // and error, and a channel with neither bit writes nothing.
            if (logString.Length > 0 && (channel & 0x100) != 0)
            {
                LogHelper.WriteInfo(typeof(SDCModule.SDCModule), logString);
            }
            if (logString.Length > 0 && (channel & 0x200) != 0)
            {
                LogHelper.WriteError(typeof(SDCModule.SDCModule), logString);
            }
        }

    }
}
