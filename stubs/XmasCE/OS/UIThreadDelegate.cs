// Stand-in for the outside framework's XmasCE.OS.UIThreadDelegate: work handed to the UI thread.
namespace XmasCE.OS
{
    public delegate void UIThreadDelegate();
}
