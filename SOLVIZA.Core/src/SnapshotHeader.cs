using System;

namespace SOLVIZA.Core
{
    /// <summary>
    /// The record kept beside a snapshot (JSON): its id, its shown name and the time it was taken.
    /// </summary>
    public class SnapshotHeader
    {
        public SnapshotHeader(Guid id, string name, string time)
        {
            ID = id;
            Name = name;
            Time = time;
        }

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Time { get; set; }
    }
}
