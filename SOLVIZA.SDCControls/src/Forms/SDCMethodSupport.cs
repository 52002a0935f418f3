using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SDCModule;
using SDCModule.SDCDrawClass;
using SDCModule.SDCSupportModule;
using SOLVIZA.SDCControls.Resources;

namespace SOLVIZA.SDCControls.Forms
{
    /// <summary>
    /// The method support the program hands to the module: it holds the method callbacks that
    /// the module registers with the engine, and follows whether a method is running. The engine
    /// calls them on its method thread; the dialogs are built and shown on the thread of the SDC
    /// main form.
    /// </summary>
    public class SDCMethodSupport : ISDCMethodSupport
    {
        /// <summary>The method dialog or menu on screen, if any.</summary>
        protected SDCMethodDialog methodDialog;
        protected SDCMethodMenu methodMenu;

        public SDCMethodSupport()
        {
            NotifyMethodExecutingEvent = delegate(bool isExecuting) { IsMethodExecuting = isExecuting; };
            ConstructMethodDialogSyncEvent = ConstructMethodDialog;
            ConstructMethodMenuSyncEvent = ConstructMethodMenu;
            ShowMethodsDataSyncEvent = ShowMethodsData;
            CloseMethodDialogSyncEvent = CloseMethodDialog;
            VariableChangeWarningSyncEvent = VariableChangeWarning;
            GetUIImageSizeSyncEvent = GetUIImageSize;
            GetUIStringSizeSyncEvent = GetUIStringSize;
        }

        public bool IsMethodExecuting { get; protected set; }

        public CloseMethodDialogSyncEventHandler CloseMethodDialogSyncEvent { get; set; }
        public ConstructMethodDialogSyncEventHandler ConstructMethodDialogSyncEvent { get; set; }
        public ConstructMethodMenuSyncEventHandler ConstructMethodMenuSyncEvent { get; set; }
        public ShowMethodsDataSyncEventHandler ShowMethodsDataSyncEvent { get; set; }
        public VariableChangeWarningSyncEventHandler VariableChangeWarningSyncEvent { get; set; }
        public GetUIImageSizeSyncEventHandler GetUIImageSizeSyncEvent { get; set; }
        public GetUIStringSizeSyncEventHandler GetUIStringSizeSyncEvent { get; set; }
        public NotifyMethodExecutingEventHandler NotifyMethodExecutingEvent { get; set; }

        /// <summary>The form whose thread shows the method's dialogs.</summary>
        protected Control UIControl
        {
            get { return SDCMainForm.SDCMainFormInstanceRunTime; }
        }

        /// <summary>
        /// Builds the method dialog on the UI thread and returns once it is up (its Load).
        /// </summary>
        protected void ConstructMethodDialog(IntPtr methodCall)
        {
            Control ui = UIControl;
            if (ui == null)
            {
                return;
            }
            using (AutoResetEvent constructed = new AutoResetEvent(false))
            {
                ui.BeginInvoke(new MethodInvoker(delegate
                {
                    using (SDCMethodDialog dialog = new SDCMethodDialog(methodCall, constructed))
                    {
                        methodDialog = dialog;
                        dialog.ShowDialog();
                        methodDialog = null;
                    }
                }));
                constructed.WaitOne();
            }
        }

        /// <summary>
        /// Builds the method menu from the step's data on the UI thread and returns once it is up.
        /// </summary>
        protected void ConstructMethodMenu(IntPtr methodCall, IntPtr showData, IntPtr userInputData)
        {
            Control ui = UIControl;
            if (ui == null)
            {
                return;
            }
            using (AutoResetEvent constructed = new AutoResetEvent(false))
            {
                ui.BeginInvoke(new MethodInvoker(delegate
                {
                    using (SDCMethodMenu menu = new SDCMethodMenu(new SDCMethodMenuData(methodCall), showData, userInputData))
                    {
                        menu.Load += delegate { constructed.Set(); };
                        if (menu.InitialForm())
                        {
                            methodMenu = menu;
                            menu.ShowDialog();
                            methodMenu = null;
                        }
                        else
                        {
                            constructed.Set();
                        }
                    }
                }));
                constructed.WaitOne();
            }
        }

        /// <summary>Shows the method's step in its dialog and returns once it shows.</summary>
        protected void ShowMethodsData(IntPtr methodCall, IntPtr showData, IntPtr userInputData)
        {
            SDCMethodDialog dialog = methodDialog;
            if (dialog != null && !dialog.IsDisposed)
            {
                dialog.Invoke(dialog.ShowMethodsDataSyncEvent, methodCall, showData, userInputData);
            }
        }

        /// <summary>Closes the method's dialog or menu.</summary>
        protected void CloseMethodDialog(IntPtr methodCall)
        {
            SDCMethodDialog dialog = methodDialog;
            SDCMethodMenu menu = methodMenu;
            if (dialog != null && !dialog.IsDisposed)
            {
                dialog.Invoke(dialog.CloseMethodDialogEvent, methodCall);
            }
            else if (menu != null && !menu.IsDisposed)
            {
                menu.Invoke(new MethodInvoker(menu.Close));
            }
        }

        /// <summary>
        /// Tells the user that the method changed variables (the engine's text) and returns once
        /// the message is closed.
        /// </summary>
        protected void VariableChangeWarning(IntPtr descriptionString)
        {
            Control ui = UIControl;
            if (ui == null)
            {
                return;
            }
            string message = Marshal.PtrToStringUni(descriptionString);
            ui.Invoke(new MethodInvoker(delegate
            {
                using (SDCMessageForm messageForm = new SDCMessageForm())
                {
                    messageForm.Title = SDCControlResourceManager.GetString("SDC_Changed_Variable_Unsend_Title");
                    messageForm.MessageBox.Text = message;
                    messageForm.ShowDialog();
                }
            }));
        }

        /// <summary>The size of a DD image (the image item) as the screens draw it.</summary>
        protected void GetUIImageSize(IntPtr image, ref int width, ref int height)
        {
            width = height = 0;
            SDCDrawImage drawImage = new SDCDrawImage(image);
            if (drawImage.RetrieveImage() == RETURNCODE.SUCCESS)
            {
                using (MemoryStream stream = new MemoryStream(drawImage.ImageInfo.ImageData))
                using (Bitmap bitmap = new Bitmap(stream))
                {
                    width = bitmap.Width;
                    height = bitmap.Height;
                }
            }
        }

        /// <summary>The size of a text (UTF-16) in the method dialog's font.</summary>
        protected void GetUIStringSize(IntPtr text, ref int width, ref int height)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold))
            {
                SizeF size = graphics.MeasureString(Marshal.PtrToStringUni(text) ?? string.Empty, font);
                width = (int)Math.Ceiling(size.Width);
                height = (int)Math.Ceiling(size.Height);
            }
        }
    }
}
