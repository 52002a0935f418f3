using System;
using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting
{
    /// <summary>
    /// An item of the task documents: a group or a task header.
    /// </summary>
    public interface IDocumentItem
    {
        Guid ItemID { get; }
        string ItemName { get; }
        InstrumentCategory ItemCategory { get; }
        DateTime ItemCreationTime { get; }
        string ItemSN { get; }
        int ItemChildTaskCount { get; }
        int ItemChildGroupCount { get; }
    }
}
