using System.Collections.Generic;

namespace SOLVIZA.Documenting.Base
{
    /// <summary>
    /// The points of a running test, in the order they are run.
    /// </summary>
    public class TRunningPointList : List<TRunningPoint>
    {
    }
}
