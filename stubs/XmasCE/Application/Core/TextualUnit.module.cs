// Stand-in for the outside framework's XmasCE.Application.Core.TextualUnit: a unit that is only its
// text (the output unit of a scale, "%", "UNIT"); it converts to nothing else.
namespace XmasCE.Application.Core
{
    public partial class TextualUnit : Unit
    {
        public TextualUnit(string name)
            : base(0, name ?? string.Empty, UnitType.None)
        {
        }
    }
}
