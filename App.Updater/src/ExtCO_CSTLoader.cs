/*
 * Serial-port variant of the loader: two lazily created instances on COM5 and COM6, both at 9600
 * baud with no parity, 8 data bits and two stop bits, share one lock. The private constructor
 * leaves these the only instances built here. Power calls succeed without acting, and the version
 * helpers match "COP-EX" strings.
 */
using System.IO.Ports;

using XmasCE.Comm;
using XmasCE.Conversion;
using XmasCE.Protocols;
using XmasCE.Protocols.Cppi;
using XmasCE.Comm.Core;

using SOLVIZA.Core.Platform;
using XmasCE.Protocols.CSTLoaderV2;

namespace App.Updater {
  internal class ExtCO_CSTLoader : CstV2Loader {
    private static object syncObject = new object ();
    private static ExtCO_CSTLoader entityA = null;
    private static ExtCO_CSTLoader entityB = null;

    /// <summary>
    /// Both getters lock the same syncObject, so creating one instance briefly blocks creation of
    /// the other.
    /// </summary>
    internal static ExtCO_CSTLoader EntityA {
      get {
        if (entityA == null) {
          lock (syncObject) {
            if (entityA == null) {
              entityA = new ExtCO_CSTLoader ("COM5", 9600, Parity.None, 8, StopBits.Two);
            }
          }
        }
        return entityA;
      }
    }

    internal static ExtCO_CSTLoader EntityB {
      get {
        if (entityB == null) {
          lock (syncObject) {
            if (entityB == null) {
              entityB = new ExtCO_CSTLoader ("COM6", 9600, Parity.None, 8, StopBits.Two);
            }
          }
        }
        return entityB;
      }
    }

    private ExtCO_CSTLoader (string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
      : base (portName, baudRate, parity, dataBits, stopBits) {
      // The loader's running rate is set equal to the 9600 baud the port opens with.
      LoaderRunningBaudRate = 9600;
    }

    public override bool PowerOn () {
      return true;
    }

    public override bool PowerOff () {
      return true;
    }

    public static string GetFWVersion (string fileName) {
      const string FWPattern = @"COP-EX\s+V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10}";
      return GetVersion (fileName, FWPattern);
    }

    public static string GetHWVersion (string fileName) {
      // Same shape as the firmware pattern, but it rejects a four-part version and accepts forms
      // such as "COP-EX V1.0_2".
      const string HWPattern = @"COP-EX\s+(?!V\d{1,10}\.\d{1,10}\.\d{1,10}\.\d{1,10})V\d{1,3}\.\d{1,3}(_\d{1,3})*";
      return GetVersion (fileName, HWPattern);
    }
  }
}
