using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// The reading index of a running point moved up or down.
    /// </summary>
    public delegate void RunningPointReadingIndexChangedHandler(TRunningPoint point, int readingIndex, RunningPointActionType changedType);

    /// <summary>
    /// The contact of a tapping point was tapped or released.
    /// </summary>
    public delegate void TappingPointTappedStateChangedHandler(TRunningPoint point, bool tapped);
}
