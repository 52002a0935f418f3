// Stand-in for the measure board on COM1 (V, mV, mA, frequency, switch, pulse, HART loop
// current): it measures the item the program selects (code 50: item, pulse edge, loop power) and
// uploads the reading a test or a run sets, with the duty cycle of a frequency. It keeps the 24 V
// loop power the program switches (codes 52, 53) and the zero it is told (code 51).
using System;
using System.Collections.Generic;
using XmasCE.Protocols.Cppi;

namespace ElectricBoards
{
    public class MeasureBoardSim : BoardSim
    {
        /// <summary>The board on the port (COM1), from now on until disposed.</summary>
        public MeasureBoardSim(string portName = "COM1", string firmware = "EM V1.00")
            : base(portName, "EM", firmware)
        {
        }

        /// <summary>The item measured: 0 V, 1 mV, 2 mA (and HART), 3 Hz, 4 switch, 5 pulse.</summary>
        public byte Item { get; private set; }
        public bool LoopPower { get; private set; }
        public bool Zeroed { get; private set; }
        /// <summary>The reading at the input, in the item's unit (a switch: 0 open, 1 closed).</summary>
        public float Reading { get; set; }
        /// <summary>The duty cycle (%) of a frequency at the input.</summary>
        public float DutyCycle { get; set; }

        protected override bool Answer(iCppiV2Telegram t, out byte[] block)
        {
            block = null;
            switch (t.Code)
            {
                case 50:
                    if (t.Length < 1)
                        return false;
                    Item = t.Block[0];
                    return true;
                case 51:
                    Zeroed = t.Length >= 1 && t.Block[0] == 0;
                    return true;
                case 52:
                    LoopPower = t.Length >= 1 && t.Block[0] == 1;
                    return true;
                case 53:
                    block = new byte[] { (byte)(LoopPower ? 1 : 0) };
                    return true;
                case 71: case 72: case 81: case 82:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Flags (normal mode), the item, the raw and the calibrated reading, the duty cycle.</summary>
        protected override byte[] LiveData()
        {
            var data = new List<byte> { 0x00, Item };
            data.AddRange(HighFirst(BitConverter.GetBytes(Reading)));
            data.AddRange(HighFirst(BitConverter.GetBytes(Reading)));
            data.AddRange(HighFirst(BitConverter.GetBytes(DutyCycle)));
            return data.ToArray();
        }
    }
}
