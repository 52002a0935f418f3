/*
 * Declares an empty button base class that adds nothing to ucBaseControl.
 */
namespace SOLVIZA.Windows.Forms
{
   public  class ucBaseButton:ucBaseControl
    {
       public ucBaseButton()
       { }
    }
}
