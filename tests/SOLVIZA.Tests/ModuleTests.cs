using System;
using System.Diagnostics;
using System.Threading;
using ExternalModuleSim;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Pressure;
using XmasCE.Application.Core;
using Xunit;
using Sim = ExternalModuleSim.ExternalModuleSim;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The external modules on ports A/B through ExternalModules as the program starts them, with a
    /// module stand-in (stubs/ExternalModuleSim) behind each port.
    /// </summary>
    public class ExternalModulesTests
    {
        private static readonly Sim PortA = new Sim("COM5", ModuleKind.Pressure);
        private static readonly Sim PortB = new Sim("COM6", ModuleKind.None);
        private static readonly object Started = StartModules();

        private static object StartModules()
        {
            SOLVIZAHost.SelmetraEnable = false;
            SOLVIZAHost.PressureEnable = true;
            ExternalModules.Entity.Start();
            return new object();
        }

        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        [Fact]
        public void APressureModuleIsDetectedAndReadInTheChosenUnit()
        {
            PortA.Pressure = 123.4;
            PressureModule pm = ExternalModules.Entity.ExtPA;
            Assert.True(WaitFor(() => pm.ModuleStatus == ModuleStatus.Online, 15000), "status " + pm.ModuleStatus + " " + string.Join("|", PortA.Commands.ToArray()));
            Assert.Equal(FunctionType.ExternalPressureModuleA, ExternalModules.Entity.ExtA_Online_Type);
            Assert.True(pm.SetUnit(PressureUnit.bar));
            Assert.True(WaitFor(() => Math.Abs(pm.PV.Value - 1.234) < 1e-6, 5000), "PV " + pm.PV.Value + " " + pm.PV.Unit);
        }
    }
}
