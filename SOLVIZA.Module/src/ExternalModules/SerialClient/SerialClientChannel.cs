/*
 * Presents the serial client as an external-communication module with no dispatcher, channels,
 * name or versions of its own. Its icon and online state are read from the shared
 * SerialClientConfig settings on each access, so changes there show up without notifying this
 * object. Only ModuleStatus holds state, and it raises OnModuleStatusChanged when set to a
 * different value.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Timers;
using XmasCE.Application.Core;
using XmasCE.Comm;
using XmasCE.Comm.Dispatcher;
using XmasCE.Conversion;
using XmasCE.IO;
using XmasCE.IO.Log;
using XmasCE.Protocols;

using SOLVIZA.Core;
using SOLVIZA.Communication;
using SOLVIZA.Module.Base;
using static SOLVIZA.Resources.ImagesManager;

namespace SOLVIZA.Module.ExternalModules.SerialClient {
    public class SerialClientChannel : IModule {

        #region Fields

        ModuleStatus moduleStatus = ModuleStatus.None;     // Status of the module.

        #endregion

        #region Properties

        public event OnModuleStatusChangedEventHandler OnModuleStatusChanged;   // Event on changing the status.

        public ModuleType ModuleType => ModuleType.ExternalCom;     // Module type.

        /// <summary>
        /// Null here and for Channels, so callers must check before use.
        /// </summary>
        public IDispatcher Dispatcher => null;

        public string Name {
            get {
                return null;
            }
        }

        public Image Image {
            get {
                return SOLVIZA.Core.Settings.SerialClientConfig.IsA?StatusBar.ExtComA: StatusBar.ExtComB;
            }
        }

        public string SN => String.Empty;      // Serial number.

        public iVersion SWVersion => null;      // Software version.

        public iVersion HWVersion => null;      // Hardware version.

        public ModuleStatus ModuleStatus {
            get => moduleStatus;
            set {
                // Setting the same value again raises no event.
                if (moduleStatus != value) {
                    moduleStatus = value;
                    OnModuleStatusChanged?.Invoke(this, moduleStatus);
                }
            }
        }

        public IChannel[] Channels => null;

        public bool IsOnline => SOLVIZA.Core.Settings.SerialClientConfig.Enable;

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Does no setup and reports success every time.
        /// </summary>
        public bool Initialize() {
            return true;
        }

        #endregion

        #endregion

    }
}
