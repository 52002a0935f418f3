namespace SOLVIZA.Module.Common
{
    /// <summary>
    /// The transfer function of a scale: TStandardXferFunction computes each of its kinds.
    /// </summary>
    public enum XferFunType
    {
        Linear,
        Square,
        SquareRoot,
        Pow3SquareRoot,
        Pow5SquareRoot,
        RsqExtract,
        Formula,
        Switch,

        LINEAR = Linear,
        ufLin = Linear,
        TLinearityXferFunction = Linear,
        ufSquare = Square,
        ufSqrt = SquareRoot,
        SqrtExtract = SquareRoot
    }
}
