using System;
using System.Drawing;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;

namespace SOLVIZA.Module.Base
{
    /// <summary>
    /// A channel as the modules, the screens and the tasks see it; BaseChannel implements it.
    /// </summary>
    public interface IChannel
    {
        Guid Id { get; }
        string Name { get; }
        FunctionType FunctionType { get; }
        ChannelType ChannelType { get; }
        ModuleType ModuleType { get; }
        Image Image { get; }
        Image ActiveImage { get; }
        bool IsOnline { get; }
        bool ZeroEnable { get; }
        bool SVVisible { get; }
        bool TVVisible { get; }
        TVar PV { get; }
        TRange Range { get; }
        Unit Unit { get; }
        event OnProcessValueChangedEventHandler OnProcessValueChanged;
        event OnTaredVarChangedEventHandler OnTaredVarChanged;
    }
}
