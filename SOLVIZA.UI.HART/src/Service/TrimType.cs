/*
 * Lists 18 trim operations valued 0 to 17 in declaration order, so inserting or reordering members
 * shifts their integer values; Low_Trim is the default.
 */
namespace SOLVIZA.UI.HART.Service
{
    public enum TrimType
    {
        Low_Trim,
        High_Trim,
        Single_Trim,
        Low_Sensor02Trim,
        High_Sensor02Trim,
        SinglePoint_Sensor01,
        SinglePoint_Sensor02,
        Zero_Trim,
        Flow_Zero_Trim,
        Low_Trim_DP,
        Low_Trim_High,
        Low_Trim_Low,
        High_Trim_DP,
        High_Trim_High,
        High_Trim_Low,
        Zero_Trim_DP,
        Zero_Trim_High,
        Zero_Trim_Low,
    }
}
