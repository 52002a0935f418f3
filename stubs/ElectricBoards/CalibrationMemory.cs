// Stand-in part of the simulated boards and modules: the calibration records a device keeps, one
// per set command and item. A record is the telegram block the program wrote (item, the data type
// where the command carries one, the point count, the calibration points, the actual points, the
// date), kept and given back as written. Applied, a record maps a value through its points: the
// actual points (what the device read, or put out, before the calibration) onto the calibration
// points (the reference), linear between points and beyond the ends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElectricBoards
{
    public class CalibrationMemory
    {
        private readonly Dictionary<int, byte[]> records = new Dictionary<int, byte[]>();
        private readonly object sync = new object();

        private static int Key(ushort setCode, byte item)
        {
            return setCode << 8 | item;
        }

        /// <summary>Keeps the block under the set command; false where its length doesn't fit its point count.</summary>
        public bool Set(ushort setCode, byte[] block, bool withType)
        {
            int head = withType ? 3 : 2;
            if (block == null || block.Length < head || block.Length != head + block[head - 1] * 8 + 4)
                return false;
            lock (sync)
                records[Key(setCode, block[0])] = (byte[])block.Clone();
            return true;
        }

        /// <summary>The block kept for the item under the set command; null where none is.</summary>
        public byte[] Get(ushort setCode, byte item)
        {
            byte[] block;
            lock (sync)
                return records.TryGetValue(Key(setCode, item), out block) ? (byte[])block.Clone() : null;
        }

        public void Clear(ushort setCode, byte item)
        {
            lock (sync)
                records.Remove(Key(setCode, item));
        }

        /// <summary>The value through the record of the first set command that has one for the item; as it is where none has.</summary>
        public double Apply(double value, byte item, bool withType, params ushort[] setCodes)
        {
            foreach (ushort code in setCodes)
            {
                byte[] block = Get(code, item);
                if (block != null)
                    return Map(value, block, withType ? 3 : 2);
            }
            return value;
        }

        private static float Float(byte[] b, int i)
        {
            return BitConverter.ToSingle(new byte[] { b[i + 3], b[i + 2], b[i + 1], b[i] }, 0);
        }

        private static double Map(double value, byte[] block, int head)
        {
            int count = block[head - 1];
            var points = Enumerable.Range(0, count)
                .Select(i => new { Actual = (double)Float(block, head + (count + i) * 4), Reference = (double)Float(block, head + i * 4) })
                .OrderBy(p => p.Actual).ToArray();
            if (points.Length == 0)
                return value;
            if (points.Length == 1)
                return value + points[0].Reference - points[0].Actual;
            int k = 0;
            while (k < points.Length - 2 && value > points[k + 1].Actual)
                k++;
            var a = points[k];
            var b = points[k + 1];
            if (b.Actual == a.Actual)
                return value + a.Reference - a.Actual;
            return a.Reference + (value - a.Actual) * (b.Reference - a.Reference) / (b.Actual - a.Actual);
        }
    }
}
