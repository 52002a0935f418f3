/*
 * Brings the electric measure module up once against a simulated board and checks that the board's
 * readings reach each channel's PV. Static fields are initialized in textual order, so the
 * simulator exists before Start runs the module's initializer. Started records whether the module
 * came online in time, and Load asserts it before switching the module to a channel. Tests then
 * set the simulator's readings and poll the channel's PV until it matches, because readings arrive
 * on the module's own cycle.
 */
using System;
using System.IO;
using System.Linq;
using ElectricBoards;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using XmasCE.Application.Core;
using Xunit;

namespace SOLVIZA.Tests
{
    /// <summary>
    /// The measure board (016) as ElectricityM.Initializer brings it up, with the board stand-in
    /// (stubs/ElectricBoards) on COM1.
    /// </summary>
    public class MeasureBoardTests
    {
        private static readonly MeasureBoardSim Board = new MeasureBoardSim();
        private static readonly bool Started = Start();

        private static bool Start()
        {
            // The board starts on the channel saved last (another test class may have left HART).
            EMChannelProfile.ChannelType = FunctionType.Current;
            ElectricityM.Initializer();
            // This waits up to 20 s for both the initializer to finish and the module to report
            // online. A failure is kept in Started and reported by each test, instead of being
            // thrown from the static initializer.
            return SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline, 20000);
        }

        private static ElectricMChannel Load(FunctionType type)
        {
            // A failed start shows up here with the module status in the message.
            Assert.True(Started, "EM status " + ElectricityM.Entity.ModuleStatus);
            Assert.True(ElectricityM.Entity.LoadChannel(type));
            return ElectricityM.Entity.CurrentChannel;
        }

        private static void WaitForPV(ElectricMChannel channel, double value)
        {
            // The PV is polled for up to 5 s and must match within 1e-4.
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(channel.PV.Value - value) < 1e-4, 5000), "PV " + channel.PV.Value);
        }

        [Fact]
        public void EachItemIsReadThroughItsChannelAtItsOwnReading()
        {
            Board.Voltage = 12.5f;
            Board.Current = 4.25f;
            ElectricMChannel channel = Load(FunctionType.Voltage);
            // Board.Item shows which item the module has switched the board to: 0 for voltage
            // here, and 2 for current below.
            Assert.Equal(0, Board.Item);
            WaitForPV(channel, 12.5);
            Assert.Equal(ElectricUnit.V, channel.PV.Unit);
            channel = Load(FunctionType.Current);
            Assert.Equal(2, Board.Item);
            WaitForPV(channel, 4.25);
        }

        [Fact]
        public void AUserCalibrationIsKeptReadBackAndCorrectsTheReadingUntilCleared()
        {
            ElectricMChannel channel = Load(FunctionType.MilliVoltage);
            Board.MilliVoltage = 100;
            var written = new CalibrationData(1, 70, 2, new float[] { -300, 300 }, new float[] { -297, 297 }, new DateTime(2026, 12, 18));
            Assert.True(ElectricityM.Commands.SetCalibrationData(CalibrationRole.User, written));
            CalibrationData read;
            Assert.True(ElectricityM.Commands.GetCalibrationData(CalibrationRole.User, 1, out read));
            Assert.Equal(written.ActualsPoints, read.ActualsPoints);
            Assert.Equal(written.CalibrationDate, read.CalibrationDate);
            // Only the user role was written, so the factory role has nothing to read.
            Assert.False(ElectricityM.Commands.GetCalibrationData(CalibrationRole.Factory, 1, out read));

            // The raw reading stays what is at the input; the calibrated one maps 297 onto 300.
            WaitForPV(channel, 100 * 300 / 297.0);
            Assert.Equal(100, channel.SensorRawVar.Value, 4);

            Assert.True(ElectricityM.Commands.ClearCalibrationData(CalibrationRole.User, 1));
            Assert.False(ElectricityM.Commands.GetCalibrationData(CalibrationRole.User, 1, out read));
            // After clearing, the reading falls back to the raw 100.
            WaitForPV(channel, 100);
        }

        [Fact]
        public void AZeroOffsetsTheReadingOfItsItemUntilCancelled()
        {
            ElectricMChannel channel = Load(FunctionType.MilliVoltage);
            Board.MilliVoltage = 2;
            WaitForPV(channel, 2);
            // Taking the zero at 2 stores that value as an offset, so later readings are reduced
            // by 2 and an input of 5 reads 3.
            Assert.True(channel.Zero());
            WaitForPV(channel, 0);
            Board.MilliVoltage = 5;
            WaitForPV(channel, 3);
            // Cancelling removes the offset, and the raw 5 shows again.
            Assert.True(channel.CancelZero());
            WaitForPV(channel, 5);
        }

        [Fact]
        public void ASwitchActionIsRecordedWithTheSourceValue()
        {
            Board.Switch = 0;
            var channel = (EMSwitchChannel)Load(FunctionType.Digital);
            Assert.True(SourceBoardTests.WaitFor(() => channel.CurrentStatus == SwitchStatus.Open, 5000));
            // Each action recorded from here on takes its value from this source, 101.3 kPa.
            channel.OnGetSourceValue = new FixedSource(101.3);
            Board.Switch = 1;
            // A reading of the channel before (another test's) may still come in first.
            Assert.True(SourceBoardTests.WaitFor(() => channel.ActionList.ToArray().Any(a => a.Status == SwitchStatus.Close), 5000));
            SwitchAction action = channel.ActionList.ToArray().Last(a => a.Status == SwitchStatus.Close);
            // The action's value is cast to double and compared to six decimal places.
            Assert.Equal(101.3, (double)action.Value, 6);

            channel.Save();
            // Save writes the action list to SwitchData.data under FilePath.SwitchData, where the
            // recorded value appears as text.
            Assert.Contains("101.3", File.ReadAllText(Path.Combine(FilePath.SwitchData, "SwitchData.data")));
            // The source is cleared so later tests on the same module don't record through it.
            channel.OnGetSourceValue = null;
        }

        [Fact]
        public void LoopPowerIsSwitchedOnTheBoard()
        {
            Assert.True(Started);
            // Toggling from whatever state earlier tests left lets the test pass in either
            // starting state.
            Assert.True(ElectricityM.Entity.SetLoopPower(!ElectricityM.Entity.LoopPowerEnabled));
            Assert.Equal(ElectricityM.Entity.LoopPowerEnabled, Board.LoopPower);
            bool state;
            Assert.True(ElectricityM.Entity.GetLoopPower(out state));
            Assert.Equal(Board.LoopPower, state);
        }

        /// <summary>
        /// Answers the switch channel's request for a source value with a fixed gauge pressure in
        /// kPa.
        /// </summary>
        private class FixedSource : IGetSourceValue
        {
            private readonly double value;
            public FixedSource(double value) { this.value = value; }
            public void GetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure)
            {
                outputValue = new TValue(value, 3);
                outputUnit = PressureUnit.kPa;
                isAbsolutePressure = false;
            }
        }
    }
}
