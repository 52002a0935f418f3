// Stand-in for the source board on COM3 (V, mA, frequency, pulse, clock): it keeps the output
// the program sets (code 40: item, type, target, amplitude, frequency or duty cycle) and puts out
// the target through the item's calibration: the user one (code 71) where one is kept, else the
// factory one (72), then the linear correction (74). It reports that output back as its live
// reading, unless a test or a run sets another reading. It keeps the calibrations written and
// gives them back (78, 79; 73) until cleared (81, 82; 83). The clock (code 44) counts the
// seconds since it was enabled.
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
                case 41: case 42: case 90: case 130:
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

        /// <summary>Flags (bit 3: a clock value follows), the item, the reading as a float, the clock as a double.</summary>
        protected override byte[] LiveData()
        {
            var data = new List<byte>();
            lock (sync)
            {
                data.Add((byte)(clock.IsRunning ? 0x08 : 0x00));
                data.Add(Item);
                data.AddRange(HighFirst(BitConverter.GetBytes(Reading)));
            }
            if (clock.IsRunning)
                data.AddRange(HighFirst(BitConverter.GetBytes(clock.Elapsed.TotalSeconds)));
            return data.ToArray();
        }
    }
}
