/*
 * Drives the source module, ElectricityS, against SourceBoardSim and checks both sides: what the
 * simulated board received (its last entry in Outputs, with item code, target, amplitude and
 * frequency or duty) and what the channel reads back (PV, raw and tared values, saved profile
 * settings). The driver starts once through Started, and each test then loads the channel it
 * needs. The board and channel settings are shared by every test, so tests that change a scale or
 * unit put it back, and readings are awaited with WaitFor until they settle or time runs out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ElectricBoards;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Testing;
using XmasCE.Application.Core;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The source board (018) as ElectricityS.Initializer brings it up, with the board stand-in
    /// (stubs/ElectricBoards) on COM3.
    /// </summary>
    public class SourceBoardTests
    {
        // Also the board that a program run in this process (ProgramTests) talks to on COM3.
        internal static readonly SourceBoardSim Board = new SourceBoardSim();
        // Started by this class's tests alone: a program run in this process starts the driver
        // itself, and a second start (a second init thread) re-initialises the board every 1.3 s.
        private static readonly Lazy<bool> Started = new Lazy<bool>(Start);

        /// <summary>
        /// Lazy caches the result, so Start runs once and every test sees the same outcome; a
        /// failed start (false after 20 s) fails each test at its first assertion, with the module
        /// status in the message.
        /// </summary>
        private static bool Start()
        {
            ElectricityS.Initializer();
            return WaitFor(() => ElectricityS.IsElectricityInitializedFinish && ElectricityS.Entity.IsOnline, 20000);
        }

        /// <summary>
        /// Checks the condition before the clock, so a condition already true returns at once;
        /// otherwise it retries every 50 ms and gives false once more than the limit has passed,
        /// with no last check. For 5000 ms that is about 100 checks.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition, int milliseconds)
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
        public void ACurrentOutputIsSetOnTheBoardAndReadBack()
        {
            Assert.True(Started.Value, "ES status " + ElectricityS.Entity.ModuleStatus);
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_Current));
            ElectricSChannel channel = ElectricityS.Entity.CurrentChannel;
            Assert.True(channel.StartOutput(12.5));

            // Last() is the newest entry the board got; item 1 carries the current target.
            SourceBoardSim.SourceItem sent = Board.Outputs.Last();
            Assert.Equal(1, sent.Item);
            Assert.Equal(12.5f, sent.Target);
            Assert.True(WaitFor(() => Math.Abs(channel.PV.Value - 12.5) < 1e-6, 5000), "PV " + channel.PV.Value);
            // The board now reports a reading other than the target, and PV must follow it to
            // 12.25, so PV is the board's reading, not the target echoed back.
            Board.Reading = 12.25f;
            Assert.True(WaitFor(() => Math.Abs(channel.PV.Value - 12.25) < 1e-6, 5000), "PV " + channel.PV.Value);
        }

        [Fact]
        public void AUserCalibrationIsKeptReadBackAndCorrectsTheOutputUntilCleared()
        {
            Assert.True(Started.Value, "ES status " + ElectricityS.Entity.ModuleStatus);
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_Current));
            ElectricSChannel channel = ElectricityS.Entity.CurrentChannel;
            byte item = channel.ItemCode;
            // 20 mA asked put out 20.2 mA: the board now asks less to put out the target.
            var written = new CalibrationData(item, 70, 2, new float[] { 0, 20 }, new float[] { 0, 20.2f }, new DateTime(2026, 12, 18));
            Assert.True(ElectricityS.Commands.SetCalibrationData(CalibrationRole.User, written));
            CalibrationData read;
            Assert.True(ElectricityS.Commands.GetCalibrationData(CalibrationRole.User, item, out read));
            Assert.Equal(written.ActualsPoints, read.ActualsPoints);
            Assert.Equal(written.CalibrationDate, read.CalibrationDate);

            Assert.True(channel.StartOutput(12.5));
            // The points 0 to 0 and 20 to 20.2 correct linearly through zero, so the 12.5 target
            // goes out scaled by 20/20.2 and PV settles at about 12.3762 instead of 12.5.
            Assert.True(WaitFor(() => Math.Abs(channel.PV.Value - 12.5 * 20 / 20.2) < 1e-4, 5000), "PV " + channel.PV.Value);

            Assert.True(ElectricityS.Commands.ClearCalibrationData(CalibrationRole.User, item));
            // Once cleared, the user calibration reads as absent, and the same 12.5 target goes
            // out uncorrected.
            Assert.False(ElectricityS.Commands.GetCalibrationData(CalibrationRole.User, item, out read));
            Assert.True(channel.StartOutput(12.5));
            Assert.True(WaitFor(() => Math.Abs(channel.PV.Value - 12.5) < 1e-6, 5000), "PV " + channel.PV.Value);
        }

        [Fact]
        public void AFrequencyGoesOutWithTheItemOfItsWaveAndItsDutyCycle()
        {
            Assert.True(Started.Value, "ES status " + ElectricityS.Entity.ModuleStatus);
            // The item codes asserted below are those of the ES2 board.
            Assert.True(ElectricityS.Entity.isES2);
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_Frequency));
            var channel = (ESFrequencyChannel)ElectricityS.Entity.CurrentChannel;
            Assert.True(channel.StartOutput(1000));
            var hz = XmasCE.Application.Core.ElectricUnit.Hz;

            // On the ES2 board a sine goes out as item 11, its frequency in the third value.
            Assert.True(channel.SetConfig(new ESFrequencyConfig(hz, 5, ESWaveShape.Sine, ESWaveShapeAmplitudeType.Vpp, 50)));
            SourceBoardSim.SourceItem sent = Board.Outputs.Last();
            Assert.Equal(11, sent.Item);
            Assert.Equal(1000f, sent.Target);
            Assert.Equal(5f, sent.Amplitude);
            Assert.Equal(1000f, sent.FrequencyOrDuty);
            Assert.Equal(ESWaveShape.Sine, channel.Wave);

            // A square wave is item 3, which carries the duty cycle instead.
            Assert.True(channel.SetConfig(new ESFrequencyConfig(hz, 5, ESWaveShape.Square, ESWaveShapeAmplitudeType.Vpp, 25)));
            sent = Board.Outputs.Last();
            Assert.Equal(3, sent.Item);
            Assert.Equal(25f, sent.FrequencyOrDuty);
            // The duty cycle is also kept in the channel profile.
            Assert.Equal(25, ESChannelProfile.DutyCycle);
        }

        /// <summary>Runs a case on the current source channel under the scale given, then puts its own scale back.</summary>
        private static void WithScale(Func<ScaleConfig, ScaleConfig> scale, Action<ElectricSChannel> test)
        {
            Assert.True(Started.Value, "ES status " + ElectricityS.Entity.ModuleStatus);
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_Current));
            ElectricSChannel channel = ElectricityS.Entity.CurrentChannel;
            // The channel's own scale, taken before the case's scale replaces it, so the finally
            // block can restore it.
            ScaleConfig kept = channel.ChannelSettings.ScaleConfig;
            try
            {
                channel.ChannelSettings.ScaleConfig = scale(kept);
                test(channel);
            }
            finally
            {
                // Runs even when an assert throws: outputs stop before the scale is restored, so
                // later tests on the shared channel and board start with no output and the
                // channel's own scale.
                channel.StopAllOutputs();
                channel.ChannelSettings.ScaleConfig = kept;
            }
        }

        [Fact]
        public void AScaleSetOnASourceChannelIsReadBackFromItsProfile()
        {
            WithScale(kept => new ScaleConfig(kept) { InputLrv = 4, InputUrv = 20, OutputUrv = 250 }, channel =>
            {
                // Read through the settings lookup rather than from channel.ChannelSettings, so
                // the values must have been saved.
                ScaleConfig read = ElectricSChannelSettings.GetElectricChSettings(channel).ScaleConfig;
                Assert.Equal(new double[] { 4, 20, 250 }, new[] { read.InputLrv, read.InputUrv, read.OutputUrv });
            });
        }

        [Fact]
        public void AScaledSourceKeepsTheBoardsReadingInItsRangesUnit()
        {
            // 4~20 mA onto 0.004~0.02 A: the raw and tared values stay in mA.
            WithScale(kept => new ScaleConfig(kept) { ScaleEnable = true, InputLrv = 4, InputUrv = 20, OutputLrv = 0.004, OutputUrv = 0.02, OutputUnitID = ElectricUnit.A.Id }, channel =>
            {
                Assert.Equal(ElectricUnit.A, channel.PV.Unit);
                Assert.True(channel.StartOutput(12.5));
                // (12.5 − 4) / (20 − 4) = 0.53125 of the span; 0.004 + 0.53125 × 0.016 = 0.0125 A.
                Assert.True(WaitFor(() => Math.Abs(channel.PV.Value - 0.0125) < 1e-9, 5000), "PV " + channel.PV.Value);
                Assert.Equal(12.5, channel.SensorRawVar.Value, 6);
                Assert.Equal(12.5, channel.TaredVar.Value, 6);
            });
        }

        [Fact]
        public void AScaledSourceMapsATargetInTheScalesUnitAndPutsOutAnAutoStepsPointAsItIs()
        {
            // 4~20 mA onto its own unit's 0~100: 50 in the PV's unit is 12 mA.
            WithScale(kept => new ScaleConfig(kept) { ScaleEnable = true, InputLrv = 4, InputUrv = 20 }, channel =>
            {
                Assert.True(channel.StartOutput(50, channel.PV.Unit, -1, null));
                Assert.Equal(12f, Board.Outputs.Last().Target);

                // The auto step's points are in its settings' unit, the range's mA.
                StepConfig step = new StepConfig(channel.Range) { DwellTimeSeconds = 60 };
                // The first point goes out at once and unscaled: 6.25 mA, where mapping it as a
                // scaled value would have sent 4 + 6.25 × 0.16 = 5.
                Assert.True(channel.OutputManagerEntity.SetAutoStepManager(step, new List<double> { 6.25, 12.5 }, channel));
                Assert.Equal(6.25f, Board.Outputs.Last().Target);
            });
        }

        [Fact]
        public void ATestPointWithoutAValuePutsOutTheLastTargetAgain()
        {
            WithScale(kept => new ScaleConfig(kept) { ScaleEnable = true, InputLrv = 4, InputUrv = 20 }, channel =>
            {
                Assert.True(channel.StartOutput(50, channel.PV.Unit, -1, null));
                // A NaN point value sends the last target again, 12 mA from the 50 above, rather
                // than NaN or zero.
                Assert.True(channel.StartOutput(Point(double.NaN, channel.PV.Unit)));
                Assert.Equal(12f, Board.Outputs.Last().Target);
            });

            // A voltage shown in mV whose auto step was set in V, as an auto step's delay point.
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_SmallSpanVoltage));
            ElectricSChannel voltage = ElectricityS.Entity.CurrentChannel;
            try
            {
                Assert.True(voltage.SetConfig(new ESVUnitConfig(ElectricUnit.mV)));
                Assert.True(voltage.StartOutput(500));
                Assert.True(voltage.StartOutput(Point(double.NaN, ElectricUnit.V)));
                // 500 in mV went out as 0.5, so the board takes volts; the NaN point in V repeats
                // 0.5, not 500.
                Assert.Equal(0.5f, Board.Outputs.Last().Target);
            }
            finally
            {
                // Puts V back, which SetConfig saves in the profile, so later tests find the
                // channel and its saved unit in V.
                voltage.SetConfig(new ESVUnitConfig(ElectricUnit.V));
            }
        }

        [Fact]
        public void AScaledSourceGivesItsTargetInTheScalesUnitToASwitchTest()
        {
            WithScale(kept => new ScaleConfig(kept) { ScaleEnable = true, InputLrv = 4, InputUrv = 20 }, channel =>
            {
                Assert.True(channel.StartOutput(50, channel.PV.Unit, -1, null));
                TValue value;
                Unit unit;
                bool isAbsolute;
                // The switch test gets the target in the scale's unit, 50, not the 12 mA sent to
                // the board.
                channel.GetSourceValue(out value, out unit, out isAbsolute);
                Assert.Equal(50, (double)value, 6);
                Assert.Equal(channel.PV.Unit, unit);
            });
        }

        private static TestingPoint Point(double value, Unit unit)
        {
            // Only the value and unit vary between the points these tests build.
            return new TestingPoint(new TValue(value), unit, 0, 1, 0, 1, -1, true, Stroke.NUp, new TValue(double.NaN), new TValue(double.NaN), null);
        }

        [Fact]
        public void AVoltageUnitPickedInTheSettingsStaysSavedThroughAChannelCalibration()
        {
            Assert.True(Started.Value, "ES status " + ElectricityS.Entity.ModuleStatus);
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_SmallSpanVoltage));
            ElectricSChannel channel = ElectricityS.Entity.CurrentChannel;
            // The channel's settings form hands the pick to SetConfig: it is saved.
            Assert.True(channel.SetConfig(new ESVUnitConfig(ElectricUnit.mV)));
            Assert.Equal(ElectricUnit.mV.Id, ESChannelProfile.ESVUnitID);

            // Channel calibration loads it in V without saving (original, noSave).
            Assert.True(ElectricityS.Entity.LoadChannel(FunctionType.ElectricS_SmallSpanVoltage, true, true, new ESVUnitConfig()));
            Assert.Equal(ElectricUnit.V, channel.Unit);
            // The channel is in V while the profile still holds mV, so the calibration load did
            // not overwrite the saved pick.
            Assert.Equal(ElectricUnit.mV.Id, ESChannelProfile.ESVUnitID);
            // Restores V as both the channel's unit and the saved one for later tests.
            channel.SetConfig(new ESVUnitConfig(ElectricUnit.V));
        }
    }
}
