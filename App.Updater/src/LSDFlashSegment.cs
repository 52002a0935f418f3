/*
 * One flash segment: a 16-bit start address, default 0, and a byte list that starts empty and can
 * be replaced whole.
 */
using System.Collections.Generic;

namespace App.Updater
{
    public class LSDFlashSegment
    {
        public ushort Address
        {
            get { return address; }
            set { address = value; }
        }
        public List<byte> Block
        {
            get { return block; }
            set { block = value; }
        }

        private ushort address = 0;
        private List<byte> block = new List<byte>();
    }
}
