// Stand-in for the measure board on COM1 (V, mV, mA, frequency, switch, pulse, HART loop
// current): it measures the item the program selects (code 50: item, pulse edge, loop power),
// each item at its own input reading that a test or a run sets, and uploads the raw reading and
// the calibrated one: the user calibration of the item (code 71) where one is kept, else the
// factory one (72), less the item's zero (code 51). It keeps the calibrations written and gives
// them back (78, 79) until cleared (81, 82), and keeps the 24 V loop power (50, 52, 53). A device
// wired into the mA input (Loop, a HART field device's loop current) gives the mA reading.
using System;
using System.Collections.Generic;
using XmasCE.Protocols.Cppi;

namespace ElectricBoards
{
    public class MeasureBoardSim : BoardSim
    {
        private const int Items = 6;
        private readonly float[] readings = new float[Items];
        private readonly float[] zeros = new float[Items];
        private readonly CalibrationMemory calibration = new CalibrationMemory();

        /// <summary>The board on the port (COM1), from now on until disposed.</summary>
        public MeasureBoardSim(string portName = "COM1", string firmware = "EM V1.00")
            : base(portName, "EM", firmware)
        {
        }

        /// <summary>The item measured: 0 V, 1 mV, 2 mA (and HART), 3 Hz, 4 switch, 5 pulse.</summary>
        public byte Item { get; private set; }
        public bool RisingEdge { get; private set; }
        public bool LoopPower { get; private set; }
        /// <summary>The zero of the item measured, in its unit (0: none).</summary>
        public float Zero { get { return zeros[Item]; } }

        /// <summary>The input readings of the items, in the item's unit.</summary>
        public float Voltage { get { return readings[0]; } set { readings[0] = value; } }
        public float MilliVoltage { get { return readings[1]; } set { readings[1] = value; } }
        public float Current { get { return Loop != null ? Loop() : readings[2]; } set { readings[2] = value; } }
        /// <summary>The current of a device wired into the mA input (null: none, the reading set stands).</summary>
        public Func<float> Loop { get; set; }
        public float Frequency { get { return readings[3]; } set { readings[3] = value; } }
        /// <summary>The switch at the input: 0 open, 1 closed.</summary>
        public float Switch { get { return readings[4]; } set { readings[4] = value; } }
        public float Pulse { get { return readings[5]; } set { readings[5] = value; } }
        /// <summary>The duty cycle (%) of a frequency at the input.</summary>
        public float DutyCycle { get; set; }

        private float Input(byte item)
        {
            return item == 2 ? Current : readings[item];
        }

        /// <summary>The item's reading through its calibration, less its zero.</summary>
        private float Measured(byte item)
        {
            return (float)calibration.Apply(Input(item), item, true, 71, 72) - zeros[item];
        }

        protected override bool Answer(iCppiV2Telegram t, out byte[] block)
        {
            block = null;
            switch (t.Code)
            {
                case 50:
                    if (t.Length < 1 || t.Block[0] >= Items)
                        return false;
                    Item = t.Block[0];
                    RisingEdge = t.Length >= 2 && t.Block[1] == 1;
                    if (t.Length >= 3)
                        LoopPower = t.Block[2] == 1;
                    return true;
                case 51:
                    // 0 zeroes the item measured, 1 takes its zero back.
                    if (t.Length < 1)
                        return false;
                    lock (sync)
                        zeros[Item] = t.Block[0] == 0 ? Measured(Item) + zeros[Item] : 0;
                    return true;
                case 52:
                    LoopPower = t.Length >= 1 && t.Block[0] == 1;
                    return true;
                case 53:
                    block = new byte[] { (byte)(LoopPower ? 1 : 0) };
                    return true;
                case 71: case 72:
                    return calibration.Set(t.Code, t.Block, true);
                case 78: case 79:
                    if (t.Length < 1)
                        return false;
                    block = calibration.Get((ushort)(t.Code - 7), t.Block[0]);
                    return block != null;
                case 81: case 82:
                    if (t.Length < 1)
                        return false;
                    calibration.Clear((ushort)(t.Code - 10), t.Block[0]);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Flags (normal mode), the item, the raw and the calibrated reading, the duty cycle.</summary>
        protected override byte[] LiveData()
        {
            byte item = Item;
            var data = new List<byte> { 0x00, item };
            lock (sync)
            {
                data.AddRange(HighFirst(BitConverter.GetBytes(Input(item))));
                data.AddRange(HighFirst(BitConverter.GetBytes(Measured(item))));
            }
            data.AddRange(HighFirst(BitConverter.GetBytes(DutyCycle)));
            return data.ToArray();
        }
    }
}
