/*
 * Declares four calibration states, None through Complete, numbered 0 to 3.
 */
namespace SOLVIZA.UI.Setup
{
    public enum CalibrationState
    {
        None,
        Ready,
        Calibrating,
        Complete
    }
}
