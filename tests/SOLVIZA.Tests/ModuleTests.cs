using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ExternalModuleSim;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.CurrentOutput;
using SOLVIZA.Module.Functions;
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
        private static readonly bool Started = StartModules();

        private static bool StartModules()
        {
            SOLVIZAHost.SelmetraEnable = false;
            SOLVIZAHost.PressureEnable = true;
            SOLVIZAHost.CurrentOutputEnable = true;
            SOLVIZAHost.CurrentClampEnable = true;
            ExternalModules.Entity.Start();
            return true;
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

        /// <summary>Port A's pressure module, online and showing kPa, with the stand-in at the reading.</summary>
        private static PressureModule PressureOnA(double kPa)
        {
            PortA.Pressure = kPa;
            PressureModule pm = ExternalModules.Entity.ExtPA;
            Assert.True(WaitFor(() => pm.ModuleStatus == ModuleStatus.Online, 15000), "status " + pm.ModuleStatus);
            Assert.True(pm.SetUnit(PressureUnit.kPa));
            return pm;
        }

        private static void WaitForPV(PressureModule pm, double value)
        {
            Assert.True(WaitFor(() => Math.Abs(pm.PV.Value - value) < 1e-6, 5000), "PV " + pm.PV.Value + " " + pm.PV.Unit);
        }

        [Fact]
        public void APressureModuleIsDetectedAndReadInTheChosenUnit()
        {
            PressureModule pm = PressureOnA(123.4);
            Assert.Equal(FunctionType.ExternalPressureModuleA, ExternalModules.Entity.ExtA_Online_Type);
            Assert.True(pm.SetUnit(PressureUnit.bar));
            Assert.True(WaitFor(() => Math.Abs(pm.PV.Value - 1.234) < 1e-6, 5000), "PV " + pm.PV.Value + " " + pm.PV.Unit);
        }

        [Fact]
        public void TareOffsetsLaterReadingsAndZeroKeepsToTheModuleLimit()
        {
            PressureModule pm = PressureOnA(150);
            pm.ChannelSettings.TareConfig = new TareConfig(true, 50, PressureUnit.kPa.Id);
            WaitForPV(pm, 100);
            pm.ChannelSettings.TareConfig = new TareConfig(false, 50, PressureUnit.kPa.Id);
            WaitForPV(pm, 150);

            // 150 kPa is beyond 1 % of the 700 kPa range: the module is not told to zero.
            Assert.False(pm.Zero());
            Assert.DoesNotContain(PortA.Commands.ToArray(), c => c.StartsWith("W:OZERO"));
            PortA.Pressure = 2;
            WaitForPV(pm, 2);
            Assert.True(pm.Zero());
            Assert.Contains("W:OZERO:0:", PortA.Commands.ToArray());
        }

        [Fact]
        public void AStatisticsChannelKeepsMinMaxAndAverage()
        {
            PressureModule pm = PressureOnA(100);
            WaitForPV(pm, 100);
            pm.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(true);
            foreach (double kPa in new[] { 110.0, 90.0, 100.0 })
            {
                PortA.Pressure = kPa;
                WaitForPV(pm, kPa);
            }
            DataStatistics statistics = pm.DataStatisticFunc;
            Assert.Equal(90, statistics.Min, 6);
            Assert.Equal(110, statistics.Max, 6);
            Assert.Equal(statistics.Sum / statistics.Count, statistics.Average, 6);
            Assert.InRange(statistics.Average, 90, 110);
            pm.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(false);
        }

        [Fact]
        public void AStableReadingIsDetectedAndAStepUnsettlesIt()
        {
            PressureModule pm = PressureOnA(200);
            pm.ChannelSettings.StableConfig = new StableConfig(true, PressureUnit.kPa.Id, 1, 0.5);
            Assert.True(WaitFor(() => pm.Stabled, 6000));
            PortA.Pressure = 300;
            Assert.True(WaitFor(() => !pm.Stabled, 3000));
            Assert.True(WaitFor(() => pm.Stabled, 6000));
            pm.ChannelSettings.StableConfig = new StableConfig(false, PressureUnit.kPa.Id, 1, 0.5);
        }

        [Fact]
        public void AnUnpluggedPortLeavesTheModuleOffline()
        {
            PortB.Kind = ModuleKind.Pressure;
            PressureModule pm = ExternalModules.Entity.ExtPB;
            Assert.True(WaitFor(() => pm.IsOnline, 15000));
            Assert.True(ExternalModules.Entity.ExtB_Online);

            PortB.Kind = ModuleKind.None;
            Assert.True(WaitFor(() => pm.ModuleStatus == ModuleStatus.UnDefine, 10000), "status " + pm.ModuleStatus);
            Assert.False(pm.IsOnline);
            Assert.False(ExternalModules.Entity.ExtB_Online);
            Assert.Equal(FunctionType.Unknown, ExternalModules.Entity.ExtB_Online_Type);
        }

        [Fact]
        public void ACurrentClampIsDetectedAndReportsItsCurrent()
        {
            PortB.Current = 12.5;
            PortB.Kind = ModuleKind.CurrentClamp;
            var clamp = ExternalModules.Entity.ExtCCB;
            Assert.True(WaitFor(() => clamp.ModuleStatus == ModuleStatus.Online, 15000), "status " + clamp.ModuleStatus);
            Assert.Equal(FunctionType.ExternalCurrentClampB, ExternalModules.Entity.ExtB_Online_Type);
            Assert.True(WaitFor(() => Math.Abs(clamp.PV.Value - 12.5) < 1e-6, 5000), "PV " + clamp.PV.Value + " " + clamp.PV.Unit);
            PortB.Kind = ModuleKind.None;
            Assert.True(WaitFor(() => clamp.ModuleStatus != ModuleStatus.Online, 10000));
        }

        [Fact]
        public void AnAutoStepWalksItsPointsOnTheCurrentOutputModule()
        {
            PortB.Kind = ModuleKind.CurrentOutput;
            CurrentOutputModule cop = ExternalModules.Entity.ExtCOB;
            Assert.True(WaitFor(() => cop.ModuleStatus == ModuleStatus.Online, 15000), "status " + cop.ModuleStatus);
            int before = PortB.Outputs.Count;

            StepConfig config = new StepConfig { DwellTimeSeconds = 1, Stroke = Stroke.NUp, CycleTime = 1, UnitID = ElectricUnit.mA.Id };
            Assert.True(cop.OutputManagerEntity.SetAutoStepManager(config, new List<double> { 4, 12, 20 }, cop));
            Assert.True(WaitFor(() => PortB.Outputs.Count - before >= 3, 10000), "outputs " + string.Join(",", PortB.Outputs));
            Assert.Equal(new float[] { 4, 12, 20 }, PortB.Outputs.Skip(before).Take(3).ToArray());
            // After the last point the auto step pauses on it.
            Assert.True(WaitFor(() => cop.OutputManagerEntity.Type == SOLVIZA.Module.Output.OutputType.AutoStepPause, 5000));
            cop.OutputManagerEntity.StopAutoStep();
            PortB.Kind = ModuleKind.None;
        }
    }

    /// <summary>
    /// The functions a channel applies to its readings, on known series.
    /// </summary>
    public class ModuleFunctionsTests
    {
        [Fact]
        public void TheAverageFilterSmoothsAndFollowsAStep()
        {
            DataFilter filter = new DataFilter(true, new FilterConfig(true, FilterType.Average, 4, 0, 0.5));
            double result = 0;
            foreach (double v in new[] { 100.0, 102, 98, 100, 104 })
                result = filter.GetFilterResult(v, 1000000);
            Assert.Equal((102 + 98 + 100 + 104) / 4.0, result, 9);
            // A step larger than 0.1 % of the span starts the average again from the new value.
            Assert.Equal(300, filter.GetFilterResult(300, 1000), 9);
        }

        [Fact]
        public void AScaleMapsItsInputRangeOntoItsOutputRange()
        {
            TRange input = new TRange(6, 4, 20, ElectricUnit.mA, string.Empty);
            TRange output = new TRange(6, 0, 100, new TextualUnit("%"), string.Empty);
            TStandardXferFunction linear = new TStandardXferFunction(new ScaleConfig(true, XferFunType.Linear, input, output));
            Assert.Equal(50, linear.GetNominalOutput(12), 9);
            Assert.Equal(12, linear.GetNominalInput(50), 9);
            TStandardXferFunction root = new TStandardXferFunction(new ScaleConfig(true, XferFunType.SquareRoot, input, output));
            Assert.Equal(50, root.GetNominalOutput(8), 9);
        }
    }
}
