// Stand-in for the outside framework's XmasCE.Protocols.Universal text style: a universal frame
// goes over the line as its bytes, or as their hexadecimal text.
namespace XmasCE.Protocols.Universal
{
    public enum iUniversalTextStyle
    {
        Binary,
        HexText
    }
}
