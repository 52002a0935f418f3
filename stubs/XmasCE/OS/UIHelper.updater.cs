// Stand-in for the outside framework's XmasCE.OS.UIHelper (021's popups call this member).
namespace XmasCE.OS
{
    public static partial class UIHelper
    {
        /// <summary>Runs code on the control's thread, or nonUIThreadCode where the control has no window.</summary>
        public static void UIThreadInvoke(System.Windows.Forms.Control control, UIThreadDelegate code, UIThreadDelegate nonUIThreadCode)
        {
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
            {
                if (nonUIThreadCode != null)
                    nonUIThreadCode();
            }
            else
                UIThread(control, code);
        }
    }
}
