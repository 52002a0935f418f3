namespace SOLVIZA.Documenting.Common
{
    /// <summary>
    /// The supply that the calibrator gives the instrument while it is tested.
    /// </summary>
    public enum SupplyType
    {
    }
}
