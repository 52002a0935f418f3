namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// What a text box holds. The callers name the same kind in several ways; those names are
    /// aliases of one value. Password texts are drawn masked.
    /// </summary>
    public enum TextStyle
    {
        Normal,
        NORMAL = Normal, STRING = Normal, All = Normal, LocalText = Normal, SingleLine = Normal, Style2 = Normal, Special = Normal,
        Password,
        SECURITY = Password,
        Integer,
        INTEGER = Integer, Int = Integer, IntegerOrInt = Integer,
        Decimal,
        Decimals = Decimal, Float = Decimal, Number = Decimal, NumberDecimal = Decimal, Numeric = Decimal, IntAndDecimal = Decimal, Value = Decimal, Rate = Decimal,
        UnsignedDecimal,
        Scientific,
        MultiLine,
        Big,
        Small,
        /// <summary>No particular kind (020's and 027's page number boxes).</summary>
        None = Normal, Hidden = Normal,
    }
}
