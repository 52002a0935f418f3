/*
 * Lists three DA operation kinds; Loop_Test, valued 0, is the default.
 */
namespace SOLVIZA.UI.HART.Service
{
    public enum DAType
    {
        Loop_Test,
        DA_Zero,
        DA_Gain,
    }
}
