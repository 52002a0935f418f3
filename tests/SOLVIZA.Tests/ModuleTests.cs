/*
 * Runs the program's external module handling against two module simulators on ports A and B. It
 * also checks a channel's reading functions on fixed inputs, with no module involved. The static
 * simulators and the one-time StartModules run when ExternalModulesTests is first used and stay
 * shared by all its tests. Each test therefore sets the simulator state it needs, plugs a module
 * into port B or out of it by changing its kind, and puts back what it changes. Module readings
 * arrive through the modules' own polling, so results are awaited with WaitFor rather than read
 * once.
 */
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
using SOLVIZA.Module.Testing;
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
        /// <summary>
        /// Port A's simulator starts as a pressure module. Port B's starts empty, and each test
        /// plugs in the kind it needs.
        /// </summary>
        private static readonly Sim PortA = new Sim("COM5", ModuleKind.Pressure);
        private static readonly Sim PortB = new Sim("COM6", ModuleKind.None);
        /// <summary>
        /// Declared after the simulators, so both exist before the modules are started.
        /// </summary>
        private static readonly bool Started = StartModules();

        private static bool StartModules()
        {
            // The enable flags are set before Start, so it looks for pressure, current output and
            // current clamp modules, with SelmetraEnable off.
            SOLVIZAHost.SelmetraEnable = false;
            SOLVIZAHost.PressureEnable = true;
            SOLVIZAHost.CurrentOutputEnable = true;
            SOLVIZAHost.CurrentClampEnable = true;
            ExternalModules.Entity.Start();
            // Always true: the field only makes the start happen once, when the class is first
            // used.
            return true;
        }

        /// <summary>Port A's pressure module, online and showing kPa, with the stand-in at the reading.</summary>
        private static PressureModule PressureOnA(double kPa)
        {
            // The pressure is set before waiting, so the first readings of an online module
            // already carry it.
            PortA.Pressure = kPa;
            PressureModule pm = ExternalModules.Entity.ExtPA;
            Assert.True(SourceBoardTests.WaitFor(() => pm.ModuleStatus == ModuleStatus.Online, 15000), "status " + pm.ModuleStatus);
            // The unit is reset to kPa on every call, because one test switches it to bar and the
            // module is shared.
            Assert.True(pm.SetUnit(PressureUnit.kPa));
            return pm;
        }

        private static void WaitForPV(PressureModule pm, double value)
        {
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(pm.PV.Value - value) < 1e-6, 5000), "PV " + pm.PV.Value + " " + pm.PV.Unit);
        }

        [Fact]
        public void APressureModuleIsDetectedAndReadInTheChosenUnit()
        {
            PressureModule pm = PressureOnA(123.4);
            Assert.Equal(FunctionType.ExternalPressureModuleA, ExternalModules.Entity.ExtA_Online_Type);
            Assert.True(pm.SetUnit(PressureUnit.bar));
            // 123.4 kPa is 1.234 bar, so the same input reads 1.234 once the unit changes.
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(pm.PV.Value - 1.234) < 1e-6, 5000), "PV " + pm.PV.Value + " " + pm.PV.Unit);
        }

        [Fact]
        public void TareOffsetsLaterReadingsAndZeroKeepsToTheModuleLimit()
        {
            PressureModule pm = PressureOnA(150);
            // With the tare on, 50 kPa is subtracted: 150 − 50 = 100.
            pm.ChannelSettings.TareConfig = new TareConfig(true, 50, PressureUnit.kPa.Id);
            WaitForPV(pm, 100);
            // Turning the tare off brings the full 150 back.
            pm.ChannelSettings.TareConfig = new TareConfig(false, 50, PressureUnit.kPa.Id);
            WaitForPV(pm, 150);

            // 150 kPa is beyond 1 % of the 700 kPa range: the module is not told to zero.
            Assert.False(pm.Zero());
            // The refusal happens before any zero command reaches the module.
            Assert.DoesNotContain(PortA.Commands.ToArray(), c => c.StartsWith("W:OZERO"));
            PortA.Pressure = 2;
            WaitForPV(pm, 2);
            // 2 kPa is within 1 % of 700 (7 kPa), so the zero is sent.
            Assert.True(pm.Zero());
            Assert.Contains("W:OZERO:0:", PortA.Commands.ToArray());
            // The module reads the zeroed pressure as 0 until the zero is cancelled.
            WaitForPV(pm, 0);
            PortA.Pressure = 5;
            // The zeroed 2 kPa stays as an offset: 5 − 2 = 3.
            WaitForPV(pm, 3);
            Assert.True(pm.CancelZero());
            WaitForPV(pm, 5);
        }

        [Fact]
        public void ACalibrationSubmittedIsReadBackAndCorrectsTheReadingUntilRestored()
        {
            PressureModule pm = PressureOnA(100);
            PModuleCommands commands = pm.PMCommands;
            // A user calibration is opened, then takes a mid point with reference 0 and reading
            // 0.5 and a high point with reference 700 and reading 693.
            Assert.True(commands.CalStart(pm.Model, CalibrationRole.User));
            Assert.True(commands.CalMidpointRetries(pm, pm.Model, CalibrationRole.User, pm.PUnit, 0, 0.5f));
            Assert.True(commands.CalHighpointRetries(pm, pm.Model, CalibrationRole.User, pm.PUnit, 700, 693));
            // Until it is submitted the module reads the pressure as it is.
            WaitForPV(pm, 100);
            // Only the submit makes the module apply the points.
            Assert.True(commands.CalSubmit(pm.Model, CalibrationRole.User));
            Assert.True(commands.SetCalDate(CalibrationRole.User, "2026-12-18"));

            float reference, reading;
            Assert.True(commands.CDPM_GetCalHighpoint(CalibrationRole.User, out reference, out reading));
            Assert.Equal(700, reference);
            Assert.Equal(693, reading);
            bool manufacturer, user;
            int count;
            Assert.True(commands.GetCalState(out manufacturer, out user, out count));
            // Two points are stored, in the user role only.
            Assert.True(user && !manufacturer && count == 2);
            string date;
            Assert.True(commands.GetCalDate(pm.Model, pm.SWVersion, CalibrationRole.User, out date));
            Assert.Equal("2026-12-18", date);
            // The line through the readings 0.5 and 693 onto 0 and 700 gives (100 − 0.5) × 700 /
            // 692.5 ≈ 100.578.
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(pm.PV.Value - (100 - 0.5) * 700 / 692.5) < 1e-3, 5000), "PV " + pm.PV.Value);

            // Restore drops the user calibration, and the raw 100 comes back below.
            Assert.True(commands.Restore(pm.Model, pm.SWVersion, CalibrationRole.User));
            Assert.True(commands.GetCalState(out manufacturer, out user, out count));
            Assert.False(user);
            WaitForPV(pm, 100);
        }

        [Fact]
        public void TheModuleKeepsItsWorkModeRangeAndRateAndReadsByThem()
        {
            PressureModule pm = PressureOnA(50);
            PortA.Temperature = 31.25;
            PModuleCommands commands = pm.PMCommands;
            float temperature, pv;
            string unit;
            Assert.True(commands.GetModuleTemperature(out temperature));
            Assert.Equal(31.25f, temperature);

            PressureType mode;
            Assert.True(commands.SetQuartzSensorWorkMode(PressureType.Absolute));
            Assert.True(commands.GetQuartzSensorWorkMode(out mode));
            Assert.Equal(PressureType.Absolute, mode);
            Assert.True(commands.ReadPV(out pv, out unit));
            // In absolute mode the reading adds 101.325 kPa to the 50 kPa gauge pressure.
            Assert.Equal(50 + 101.325f, pv, 3);
            // The mode is set back to gauge so the shared module reads gauge pressure in later
            // tests.
            Assert.True(commands.SetQuartzSensorWorkMode(PressureType.Gauge));

            string range = PortA.PressureRange;
            // Two ranges: index 0 up to 100 kPa and index 1 up to 700 kPa. The original string is
            // restored in finally because the simulator is shared.
            PortA.PressureRange = "0KPA:100KPA:G:0.02%;0KPA:700KPA:G:0.02%";
            try
            {
                int index;
                float lower, upper;
                int unitId;
                string accuracy;
                Assert.True(commands.SetTargetIndexRange(1));
                // Index 2 is refused, since only indices 0 and 1 exist.
                Assert.False(commands.SetTargetIndexRange(2));
                Assert.True(commands.GetCurrentRangeIndex(out index));
                Assert.Equal(1, index);
                Assert.True(commands.GetRange(out lower, out upper, out unitId, out mode, out accuracy));
                // The range read back is index 1's, up to 700.
                Assert.Equal(700, upper);

                // Ranging itself, the module reads in the smallest range that holds the pressure.
                Assert.True(commands.SetDualRangeModuleAutoRangeEnable(true));
                Assert.True(commands.GetMultiRangesEnable());
                Assert.True(commands.GetCurrentRangeIndex(out index));
                // 50 kPa fits the 100 kPa range, so auto ranging picks index 0. At 300 kPa only
                // index 1 holds the pressure.
                Assert.Equal(0, index);
                PortA.Pressure = 300;
                Assert.True(commands.GetCurrentRangeIndex(out index));
                Assert.Equal(1, index);
                // Auto ranging is switched off again so later tests read in a fixed range.
                Assert.True(commands.SetDualRangeModuleAutoRangeEnable(false));
                Assert.False(commands.GetMultiRangesEnable());
            }
            finally
            {
                PortA.PressureRange = range;
            }

            int rate;
            // The model and software version are passed along with the rate.
            Assert.True(commands.SetMeasurementSpeed(8, pm.Model, pm.SWVersion));
            Assert.True(commands.GetMeasurementSpeed(out rate));
            Assert.Equal(8, rate);
        }

        [Fact]
        public void AStatisticsChannelKeepsMinMaxAndAverage()
        {
            PressureModule pm = PressureOnA(100);
            WaitForPV(pm, 100);
            // Statistics collect only from here on, over the readings that follow.
            pm.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(true);
            foreach (double kPa in new[] { 110.0, 90.0, 100.0 })
            {
                PortA.Pressure = kPa;
                // Each value is awaited, so it has been read at least once before the next one is
                // set.
                WaitForPV(pm, kPa);
            }
            DataStatistics statistics = pm.DataStatisticFunc;
            Assert.Equal(90, statistics.Min, 6);
            Assert.Equal(110, statistics.Max, 6);
            // The average is checked against Sum / Count rather than a fixed number, since each
            // pressure may be read any number of times.
            Assert.Equal(statistics.Sum / statistics.Count, statistics.Average, 6);
            Assert.InRange(statistics.Average, 90, 110);
            // Statistics are switched off so the shared module doesn't keep collecting in later
            // tests.
            pm.ChannelSettings.DataStatisticsConfig = new DataStatisticsConfig(false);
        }

        [Fact]
        public void AStableReadingIsDetectedAndAStepUnsettlesIt()
        {
            PressureModule pm = PressureOnA(200);
            pm.ChannelSettings.StableConfig = new StableConfig(true, PressureUnit.kPa.Id, 1, 0.5);
            Assert.True(SourceBoardTests.WaitFor(() => pm.Stabled, 6000));
            PortA.Pressure = 300;
            // The step from 200 to 300 kPa must clear the stable flag within 3 s before it sets
            // again.
            Assert.True(SourceBoardTests.WaitFor(() => !pm.Stabled, 3000));
            Assert.True(SourceBoardTests.WaitFor(() => pm.Stabled, 6000));
            // Stability detection is turned off again for the shared module.
            pm.ChannelSettings.StableConfig = new StableConfig(false, PressureUnit.kPa.Id, 1, 0.5);
        }

        [Fact]
        public void AnUnpluggedPortLeavesTheModuleOffline()
        {
            // Setting the kind plugs a pressure module into port B.
            PortB.Kind = ModuleKind.Pressure;
            PressureModule pm = ExternalModules.Entity.ExtPB;
            Assert.True(SourceBoardTests.WaitFor(() => pm.IsOnline, 15000));
            Assert.True(ExternalModules.Entity.ExtB_Online);

            PortB.Kind = ModuleKind.None;
            // Once unplugged, the module's status falls back to UnDefine.
            Assert.True(SourceBoardTests.WaitFor(() => pm.ModuleStatus == ModuleStatus.UnDefine, 10000), "status " + pm.ModuleStatus);
            Assert.False(pm.IsOnline);
            Assert.False(ExternalModules.Entity.ExtB_Online);
            // Port B's online type is reset to Unknown once nothing answers.
            Assert.Equal(FunctionType.Unknown, ExternalModules.Entity.ExtB_Online_Type);
        }

        [Fact]
        public void ACurrentClampIsDetectedAndReportsItsCurrent()
        {
            // The current is set before the clamp is plugged in, so its first readings already
            // report 12.5.
            PortB.Current = 12.5;
            PortB.Kind = ModuleKind.CurrentClamp;
            var clamp = ExternalModules.Entity.ExtCCB;
            Assert.True(SourceBoardTests.WaitFor(() => clamp.ModuleStatus == ModuleStatus.Online, 15000), "status " + clamp.ModuleStatus);
            Assert.Equal(FunctionType.ExternalCurrentClampB, ExternalModules.Entity.ExtB_Online_Type);
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(clamp.PV.Value - 12.5) < 1e-6, 5000), "PV " + clamp.PV.Value + " " + clamp.PV.Unit);
            // Without a zero or calibration, the raw value and the PV agree.
            Assert.Equal(12.5, clamp.SensorRawVar.Value, 6);

            // The zero, a calibration of the range and the refresh rate are kept and change what it reports.
            Assert.True(clamp.Zero());
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(clamp.PV.Value) < 1e-6, 5000), "PV " + clamp.PV.Value);
            Assert.True(clamp.CancelZero());
            // This is a two-point user calibration on the clamp's current range, in which a clamp
            // reading of 19.6 stands for 20 and 4 stays 4.
            var written = new CalibrationData(clamp.CurrentRange, 0, 2, new float[] { 4, 20 }, new float[] { 4, 19.6f }, new DateTime(2026, 12, 18));
            Assert.True(clamp.CClampCommands.SetCalibrationData(CalibrationRole.User, written));
            CalibrationData read;
            Assert.True(clamp.CClampCommands.GetCalibrationData(CalibrationRole.User, clamp.CurrentRange, out read));
            Assert.Equal(written.ActualsPoints, read.ActualsPoints);
            // Mapping 4–19.6 onto 4–20 gives 4 + 8.5 × 16 / 15.6 ≈ 12.718.
            double calibrated = 4 + (12.5 - 4) * 16 / 15.6;
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(clamp.PV.Value - calibrated) < 1e-4, 5000), "PV " + clamp.PV.Value);
            Assert.True(clamp.CClampCommands.ClearCalibrationData(CalibrationRole.User, clamp.CurrentRange));
            Assert.False(clamp.CClampCommands.GetCalibrationData(CalibrationRole.User, clamp.CurrentRange, out read));
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(clamp.PV.Value - 12.5) < 1e-6, 5000), "PV " + clamp.PV.Value);
            byte period, count;
            Assert.True(clamp.CClampCommands.SetDataRefreshRate(5, 3));
            Assert.True(clamp.CClampCommands.GetDataRefreshRate(out period, out count));
            Assert.Equal(new byte[] { 5, 3 }, new[] { period, count });
            // Unplugging and waiting leaves port B empty for the next test.
            PortB.Kind = ModuleKind.None;
            Assert.True(SourceBoardTests.WaitFor(() => clamp.ModuleStatus != ModuleStatus.Online, 10000));
        }

        [Fact]
        public void AStableClampReadingIsDetected()
        {
            PortB.Current = 12.5;
            PortB.Kind = ModuleKind.CurrentClamp;
            var clamp = ExternalModules.Entity.ExtCCB;
            Assert.True(SourceBoardTests.WaitFor(() => clamp.ModuleStatus == ModuleStatus.Online, 15000), "status " + clamp.ModuleStatus);
            clamp.ChannelSettings.StableConfig = new StableConfig(true, ElectricUnit.mA.Id, 1, 0.5);
            Assert.True(SourceBoardTests.WaitFor(() => clamp.Stabled, 6000));
            clamp.ChannelSettings.StableConfig = new StableConfig(false, ElectricUnit.mA.Id, 1, 0.5);
            PortB.Kind = ModuleKind.None;
            Assert.True(SourceBoardTests.WaitFor(() => clamp.ModuleStatus != ModuleStatus.Online, 10000));
        }

        [Fact]
        public void AnAutoStepWalksItsPointsOnTheCurrentOutputModule()
        {
            PortB.Kind = ModuleKind.CurrentOutput;
            CurrentOutputModule cop = ExternalModules.Entity.ExtCOB;
            Assert.True(SourceBoardTests.WaitFor(() => cop.ModuleStatus == ModuleStatus.Online, 15000), "status " + cop.ModuleStatus);
            // Outputs keeps every value the simulator has put out across tests, so only those
            // after this count are checked.
            int before = PortB.Outputs.Count;

            StepConfig config = new StepConfig { DwellTimeSeconds = 1, Stroke = Stroke.NUp, CycleTime = 1, UnitID = ElectricUnit.mA.Id };
            // With a 1 s dwell and one NUp cycle, the three points are put out in order: 4, 12,
            // then 20.
            Assert.True(cop.OutputManagerEntity.SetAutoStepManager(config, new List<double> { 4, 12, 20 }, cop));
            Assert.True(SourceBoardTests.WaitFor(() => PortB.Outputs.Count - before >= 3, 10000), "outputs " + string.Join(",", PortB.Outputs));
            Assert.Equal(new float[] { 4, 12, 20 }, PortB.Outputs.Skip(before).Take(3).ToArray());
            // After the last point the auto step pauses on it.
            Assert.True(SourceBoardTests.WaitFor(() => cop.OutputManagerEntity.Type == SOLVIZA.Module.Output.OutputType.AutoStepPause, 5000));
            // The auto step is stopped so the manager doesn't keep driving the output into the
            // next test.
            cop.OutputManagerEntity.StopAutoStep();
            PortB.Kind = ModuleKind.None;
        }

        [Fact]
        public void ASetpointTypedDuringAnAutoStepIsSteppedOnFromAndTheEndStartsAgain()
        {
            PortB.Kind = ModuleKind.CurrentOutput;
            CurrentOutputModule cop = ExternalModules.Entity.ExtCOB;
            Assert.True(SourceBoardTests.WaitFor(() => cop.ModuleStatus == ModuleStatus.Online, 15000), "status " + cop.ModuleStatus);
            // A 60 s dwell keeps the auto step from moving on by itself while the test steps it by
            // hand.
            StepConfig config = new StepConfig { DwellTimeSeconds = 60, Stroke = Stroke.NUp, CycleTime = 1, UnitID = ElectricUnit.mA.Id };
            Assert.True(cop.OutputManagerEntity.SetAutoStepManager(config, new List<double> { 4, 12, 20 }, cop));
            SimpleAutoTestMethod method = cop.OutputManagerEntity.AutoTestMethod;
            // 19 lies between 12 and 20: the next step puts out 20, the previous one 12.
            method.SetVagueValue(19);
            // The typed value is put out straight away.
            Assert.True(SourceBoardTests.WaitFor(() => PortB.Output == 19, 5000), "output " + PortB.Output);
            Assert.True(method.MoveToNext());
            Assert.True(SourceBoardTests.WaitFor(() => PortB.Output == 20, 5000), "output " + PortB.Output);
            method.SetVagueValue(19);
            // 19 is typed again, so the previous step is taken from 19 and not from the 20 reached
            // before.
            Assert.True(method.MoveToPrevious());
            Assert.True(SourceBoardTests.WaitFor(() => PortB.Output == 12, 5000), "output " + PortB.Output);
            // A step on from the last point starts again at the first.
            Assert.True(method.MoveToNext());
            // From 12 the first step reached 20, and this one wraps round to 4.
            Assert.True(method.MoveToNext());
            Assert.True(SourceBoardTests.WaitFor(() => PortB.Output == 4, 5000), "output " + PortB.Output);
            cop.OutputManagerEntity.StopAutoStep();
            PortB.Kind = ModuleKind.None;
            Assert.True(SourceBoardTests.WaitFor(() => cop.ModuleStatus != ModuleStatus.Online, 10000));
        }

        [Fact]
        public void ACalibrationOfTheCurrentOutputModuleIsReadBackAndShapesItsOutput()
        {
            PortB.Kind = ModuleKind.CurrentOutput;
            CurrentOutputModule cop = ExternalModules.Entity.ExtCOB;
            Assert.True(SourceBoardTests.WaitFor(() => cop.ModuleStatus == ModuleStatus.Online, 15000), "status " + cop.ModuleStatus);
            // 20 mA asked put out 20.4 mA: the module now asks less to put out the target.
            var written = new CalibrationData(0, 0, 2, new float[] { 4, 20 }, new float[] { 4, 20.4f }, new DateTime(2026, 12, 18));
            // The calibration is written in the factory role and read back from it, at index 0.
            Assert.True(cop.Commands.SetCalibrationData(CalibrationRole.Factory, written));
            CalibrationData read;
            Assert.True(cop.Commands.GetCalibrationData(CalibrationRole.Factory, 0, out read));
            Assert.Equal(written.CalibrationPoints, read.CalibrationPoints);
            Assert.True(cop.StartOutput(12));
            // Inverting 4–20 onto 4–20.4 gives 4 + 8 × 16 / 16.4 ≈ 11.805 mA asked for a target of
            // 12.
            double output = 4 + (12 - 4) * 16 / 16.4;
            // Both the simulator's output and the module's PV must show the corrected value.
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(PortB.Output - output) < 1e-4 && Math.Abs(cop.PV.Value - output) < 1e-4, 5000), "PV " + cop.PV.Value);

            Assert.True(cop.Commands.ClearCalibrationData(CalibrationRole.Factory, 0));
            Assert.False(cop.Commands.GetCalibrationData(CalibrationRole.Factory, 0, out read));
            // The output is started again after clearing, so 12 is put out uncorrected.
            Assert.True(cop.StartOutput(12));
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(cop.PV.Value - 12) < 1e-6, 5000), "PV " + cop.PV.Value);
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
            // An enabled average filter. The result below shows it averaging the last four values.
            DataFilter filter = new DataFilter(true, new FilterConfig(true, FilterType.Average, 4, 0, 0.5));
            double result = 0;
            foreach (double v in new[] { 100.0, 102, 98, 100, 104 })
                result = filter.GetFilterResult(v, 1000000);
            Assert.Equal((102 + 98 + 100 + 104) / 4.0, result, 9);
            // A step larger than 0.1 % of the span starts the average again from the new value.
            Assert.Equal(300, filter.GetFilterResult(300, 1000), 9);
        }

        [Fact]
        public void StepsByValuePutEachPointOnceBetweenTheEnds()
        {
            StepConfig up = new StepConfig { StepMode = StepMode.ValueMode, RangeLower = 0, RangeUpper = 10, StepValue = -5 };
            // Only the size of StepValue counts. The direction runs from RangeLower to RangeUpper
            // in steps of 5, with both ends included.
            Assert.Equal(new List<double> { 0, 5, 10 }, up.GetStepPointList());
            StepConfig down = new StepConfig { StepMode = StepMode.ValueMode, RangeLower = 10, RangeUpper = 0, StepValue = 5 };
            Assert.Equal(new List<double> { 10, 5, 0 }, down.GetStepPointList());
        }

        [Fact]
        public void AScaleMapsItsInputRangeOntoItsOutputRange()
        {
            TRange input = new TRange(6, 4, 20, ElectricUnit.mA, string.Empty);
            TRange output = new TRange(6, 0, 100, new TextualUnit("%"), string.Empty);
            TStandardXferFunction linear = new TStandardXferFunction(new ScaleConfig(true, XferFunType.Linear, input, output));
            // Linear: 12 mA is half of 4–20 mA, so 50 %. GetNominalInput inverts that back to 12.
            Assert.Equal(50, linear.GetNominalOutput(12), 9);
            Assert.Equal(12, linear.GetNominalInput(50), 9);
            TStandardXferFunction root = new TStandardXferFunction(new ScaleConfig(true, XferFunType.SquareRoot, input, output));
            // Square root: 8 mA is 4 / 16 = 0.25 of the input span, whose root, 0.5, gives 50 %.
            Assert.Equal(50, root.GetNominalOutput(8), 9);
        }
    }
}
