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
            ElectricityM.Initializer();
            return SourceBoardTests.WaitFor(() => ElectricityM.IsElectricityInitializedFinish && ElectricityM.Entity.IsOnline, 20000);
        }

        private static ElectricMChannel Load(FunctionType type)
        {
            Assert.True(Started, "EM status " + ElectricityM.Entity.ModuleStatus);
            Assert.True(ElectricityM.Entity.LoadChannel(type));
            return ElectricityM.Entity.CurrentChannel;
        }

        [Fact]
        public void AVoltageIsReadThroughItsChannel()
        {
            ElectricMChannel channel = Load(FunctionType.Voltage);
            Assert.Equal(0, Board.Item);
            Board.Reading = 12.5f;
            Assert.True(SourceBoardTests.WaitFor(() => Math.Abs(channel.PV.Value - 12.5) < 1e-6, 5000), "PV " + channel.PV.Value);
            Assert.Equal(ElectricUnit.V, channel.PV.Unit);
        }

        [Fact]
        public void ASwitchActionIsRecordedWithTheSourceValue()
        {
            Board.Reading = 0;
            var channel = (EMSwitchChannel)Load(FunctionType.Digital);
            Assert.True(SourceBoardTests.WaitFor(() => channel.CurrentStatus == SwitchStatus.Open, 5000));
            channel.OnGetSourceValue = new FixedSource(101.3);
            Board.Reading = 1;
            // A reading of the channel before (another test's) may still come in first.
            Assert.True(SourceBoardTests.WaitFor(() => channel.ActionList.ToArray().Any(a => a.Status == SwitchStatus.Close), 5000));
            SwitchAction action = channel.ActionList.ToArray().Last(a => a.Status == SwitchStatus.Close);
            Assert.Equal(101.3, (double)action.Value, 6);

            channel.Save();
            Assert.Contains("101.3", File.ReadAllText(Path.Combine(FilePath.SwitchData, "SwitchData.data")));
            channel.OnGetSourceValue = null;
        }

        [Fact]
        public void LoopPowerIsSwitchedOnTheBoard()
        {
            Assert.True(Started);
            Assert.True(ElectricityM.Entity.SetLoopPower(!ElectricityM.Entity.LoopPowerEnabled));
            Assert.Equal(ElectricityM.Entity.LoopPowerEnabled, Board.LoopPower);
            bool state;
            Assert.True(ElectricityM.Entity.GetLoopPower(out state));
            Assert.Equal(Board.LoopPower, state);
        }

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
