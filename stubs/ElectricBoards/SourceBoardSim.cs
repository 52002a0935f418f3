// Stand-in for the source board on COM3 (V, mA, frequency, pulse, clock): it keeps the output
// the program sets (code 40: item, type, target, amplitude, frequency or duty cycle) and puts out
// the target through the item's calibration: the user one (code 71) where one is kept, else the
// factory one (72), then the linear correction (74). It reports that output back as its live
// reading, unless a test or a run sets another reading. It keeps the calibrations written and
// gives them back (78, 79; 73) until cleared (81, 82; 83). The clock (code 44) counts the
// seconds since it was enabled. A ramp (code 41: 0 and the slope's cycles, upper and lower value,
// lower dwell, rise, upper dwell and fall seconds; or a state: 1 pause, 2 continue, 3 stop) runs
// on the item's output in the seconds given, cycle after cycle, until its cycles are done (0: no
// end) or it is stopped; the output stays where the ramp left it. Its live data then carries the
// ramp's stage (0 lower dwell, 1 rise, 2 upper dwell, 3 fall), state and count of rises done.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using XmasCE.Protocols.Cppi;

namespace ElectricBoards
{
    public class SourceBoardSim : BoardSim
    {
        private readonly Stopwatch clock = new Stopwatch();
        private readonly CalibrationMemory calibration = new CalibrationMemory();
        private readonly Stopwatch slopeClock = new Stopwatch();
        private float[] slope;
        private byte slopeState;

        /// <summary>The board on the port (COM3), from now on until disposed.</summary>
        public SourceBoardSim(string portName = "COM3", string firmware = "ES V1.00")
            : base(portName, "ES", firmware)
        {
        }

        /// <summary>One output setting the program sent.</summary>
        public class SourceItem
        {
            public byte Item, Type;
            public float Target, Amplitude, FrequencyOrDuty;
        }

        /// <summary>The outputs the program set, oldest first.</summary>
        public List<SourceItem> Outputs { get; private set; } = new List<SourceItem>();
        /// <summary>What the board reads back at its output: the last target, or what a test sets.</summary>
        public float Reading { get; set; }
        public byte Item { get; private set; }

        protected override bool Answer(iCppiV2Telegram t, out byte[] block)
        {
            block = null;
            switch (t.Code)
            {
                case 40:
                    if (t.Length < 14)
                        return false;
                    var item = new SourceItem { Item = t.Block[0], Type = t.Block[1], Target = ToFloat(t.Block, 2), Amplitude = ToFloat(t.Block, 6), FrequencyOrDuty = ToFloat(t.Block, 10) };
                    lock (sync)
                    {
                        slope = null;
                        Outputs.Add(item);
                        Item = item.Item;
                        Reading = Output(item.Item, item.Target);
                    }
                    return true;
                case 44:
                    if (t.Length >= 1 && t.Block[0] == 1)
                        clock.Restart();
                    else
                        clock.Stop();
                    return true;
                case 71: case 72:
                    return calibration.Set(t.Code, t.Block, true);
                case 74:
                    return calibration.Set(t.Code, t.Block, false);
                case 78: case 79: case 73:
                    if (t.Length < 1)
                        return false;
                    block = calibration.Get((ushort)(t.Code == 73 ? 74 : t.Code - 7), t.Block[0]);
                    return block != null;
                case 81: case 82: case 83:
                    if (t.Length < 1)
                        return false;
                    calibration.Clear((ushort)(t.Code == 83 ? 74 : t.Code - 10), t.Block[0]);
                    return true;
                case 41:
                    return Slope(t.Block);
                case 42: case 90: case 130:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>What the board puts out for a target of the item, through the item's calibration and linear correction.</summary>
        public float Output(byte item, float target)
        {
            double value = calibration.Apply(target, item, true, 71, 72);
            return (float)calibration.Apply(value, item, false, 74);
        }

        /// <summary>Starts a ramp (0, the cycles as an int, then upper, lower, and the four times as floats and
        /// uints, high first), or pauses (1), continues (2) or stops (3) the one running.</summary>
        private bool Slope(byte[] block)
        {
            lock (sync)
            {
                if (block.Length >= 29 && block[0] == 0)
                {
                    slope = new float[] { ToInt(block, 1), ToFloat(block, 5), ToFloat(block, 9), (uint)ToInt(block, 13), (uint)ToInt(block, 17), (uint)ToInt(block, 21), (uint)ToInt(block, 25) };
                    slopeClock.Restart();
                }
                else if (block.Length == 1 && block[0] == 3)
                    slope = null;
                else if (block.Length == 1 && (block[0] == 1 || block[0] == 2) && slope != null)
                {
                    if (block[0] == 1)
                        slopeClock.Stop();
                    else
                        slopeClock.Start();
                }
                else
                    return false;
                slopeState = block[0];
                return true;
            }
        }

        /// <summary>Moves the ramp's output to its time: the stage byte (stage high, state low) and the count of
        /// rises done; false once its cycles are done (the output left at the lower value).</summary>
        private bool RunSlope(out byte stage, out uint count)
        {
            stage = 0;
            count = 0;
            if (slope == null)
                return false;
            float cycles = slope[0], upper = slope[1], lower = slope[2];
            double t = slopeClock.Elapsed.TotalSeconds, period = slope[3] + slope[4] + slope[5] + slope[6];
            double cycle = period > 0 ? Math.Floor(t / period) : 0, at = t - cycle * period;
            float value = lower;
            if (cycles > 0 && cycle >= cycles)
                slope = null;
            else if (at < slope[3])
                stage = 0;
            else if ((at -= slope[3]) < slope[4])
            {
                stage = 1;
                value = (float)(lower + (upper - lower) * at / slope[4]);
            }
            else if ((at -= slope[4]) < slope[5])
            {
                stage = 2;
                value = upper;
            }
            else
            {
                stage = 3;
                value = (float)(upper - (upper - lower) * Math.Min(1, (at - slope[5]) / slope[6]));
            }
            count = (uint)cycle + (stage >= 2 ? 1u : 0u);
            Reading = Output(Item, value);
            stage = (byte)(stage << 4 | slopeState);
            return slope != null;
        }

        /// <summary>Flags (bit 1: a ramp's stage and count follow; bit 3: a clock value follows), the item, the
        /// reading as a float, then the ramp's stage and count, or the clock as a double.</summary>
        protected override byte[] LiveData()
        {
            var data = new List<byte>();
            lock (sync)
            {
                byte stage;
                uint count;
                bool sloping = RunSlope(out stage, out count);
                data.Add((byte)(sloping ? 0x02 : clock.IsRunning ? 0x08 : 0x00));
                data.Add(Item);
                data.AddRange(HighFirst(BitConverter.GetBytes(Reading)));
                if (sloping)
                {
                    data.Add(stage);
                    data.AddRange(HighFirst(BitConverter.GetBytes(count)));
                    return data.ToArray();
                }
            }
            if (clock.IsRunning)
                data.AddRange(HighFirst(BitConverter.GetBytes(clock.Elapsed.TotalSeconds)));
            return data.ToArray();
        }
    }
}
