using System;
using System.Text.RegularExpressions;
using SOLVIZA.RemoteLink;

namespace SOLVIZA.SCPI
{
    /// <summary>
    /// The fields that the other SCPICommand partials share.
    /// </summary>
    public partial class SCPICommand
    {
        /// <summary>
        /// "&lt;module address&gt;:&lt;module command&gt;", e.g. "131:R:MRMD": a command passed on
        /// to the module at that address (FwModuleCommand).
        /// </summary>
        private static readonly Regex _ForwardModuleCommandRegex = new Regex(@"^\d{1,3}:\S", RegexOptions.IgnoreCase);
        /// <summary>
        /// "UPDate:DOWNload name,data,crc[,offset]": a chunk of an update package (DownloadUpdateZip).
        /// </summary>
        private static readonly Regex _ForwardToUpdateCommandRegex = new Regex(@"^UPD(ATE)?:DOWN(LOAD)? ", RegexOptions.IgnoreCase);

        /// <summary>The program that PROGram:RUN started last.</summary>
        private static string programName = string.Empty;
        /// <summary>The data that the test-data query sends, built up to the size asked for.</summary>
        private static string valueBuffer = string.Empty;
        /// <summary>The 1 KB block that testBuffer builds once.</summary>
        private static string test = string.Empty;
        /// <summary>The 50 KB block that Diagnosis:USBTest:50K sends.</summary>
        private static readonly string testBuf = new string('i', 50 * 1024);
        /// <summary>Id of the cloud-service captcha popup, so a repeated command updates it.</summary>
        private static Guid cloudGuid = Guid.NewGuid();
        private static DeviceInfo _deviceInfo = new DeviceInfo();

        /// <summary>Set once the fieldbus module was reset for a firmware download.</summary>
        private static bool commModuleResetFlag = false;
        /// <summary>Ticks of fieldbusUpdateTimer without a download chunk.</summary>
        private static int TimeOutCount = 0;
        /// <summary>Watchdog of a fieldbus firmware download (TimerHandle); stopped until a download starts.</summary>
        private static System.Threading.Timer fieldbusUpdateTimer = new System.Threading.Timer(TimerHandle, null, System.Threading.Timeout.Infinite, 2000);
    }
}
