namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// Whether a switch acts on a rising or a falling process value.
    /// </summary>
    public enum SwitchSetActionType
    {
    }
}
