using System.Drawing;
using XmasCE.Application.Core;
using XmasCE.Comm.Dispatcher;

namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// A module: the measure and source boards and the external modules on ports A/B.
    /// </summary>
    public interface IModule
    {
        event OnModuleStatusChangedEventHandler OnModuleStatusChanged;
        ModuleType ModuleType { get; }
        IDispatcher Dispatcher { get; }
        string Name { get; }
        Image Image { get; }
        string SN { get; }
        iVersion SWVersion { get; }
        iVersion HWVersion { get; }
        ModuleStatus ModuleStatus { get; }
        IChannel[] Channels { get; }
        bool IsOnline { get; }
        bool Initialize();
    }
}
