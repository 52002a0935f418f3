/*
 * Four list option item styles: text or image, each viewed or edited.
 */
namespace SOLVIZA.Windows.Forms
{
    public enum ListOptionsItemStyle
    {
        TextView,
        TextEdit,
        ImageView,
        ImageEdit,
    }
}
