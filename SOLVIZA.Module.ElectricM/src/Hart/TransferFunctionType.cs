namespace SOLVIZA.Module.ElectricM.Hart
{
    /// <summary>
    /// The device's transfer function (its "TransferFunction" parameter), by the HART codes.
    /// </summary>
    public enum TransferFunctionType
    {
        Linear = 0,
        SquareRoot = 1,
        SquareRootThirdPower = 2,
        SquareRootFifthPower = 3,
        SpecialCurve = 4,
        Square = 5,
        Discrete = 6,
        SquareRootPlusSpecialCurve = 230,
        SquareRootThirdPowerPlusSpecialCurve = 231,
        SquareRootFifthPowerPlusSpecialCurve = 232,
        NotUsed = 250,
        None = 251,
        Unknown = 252,
        Special = 253
    }
}
