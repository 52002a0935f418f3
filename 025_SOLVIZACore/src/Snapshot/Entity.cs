using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace SOLVIZA.Core.Snapshot
{
    /// <summary>
    /// Raised after each snapshot: whether it was saved, why not, and whether it was taken from
    /// the HART communicator's screens.
    /// </summary>
    public delegate void OnSnapshotStateChangedEventHandler(bool succeed, string message, bool isSDC);

    /// <summary>
    /// 画面快照: the screen saved as a PNG image in FilePath.Snapshots on the SD card, named
    /// "SOLVIZA_SNAP" + the time ("yyyy-MM-dd HH_mm_ss") + ".png", as the snapshot screens read it.
    /// </summary>
    public static class Entity
    {
        /// <summary>
        /// The most snapshots the card keeps.
        /// </summary>
        public const int Max = 100;

        private const string Prefix = "SOLVIZA_SNAP";

        /// <summary>
        /// Set before CopyScreen by the screen that takes the snapshot.
        /// </summary>
        public static bool isSDC;

        public static event OnSnapshotStateChangedEventHandler OnSnapshotStateChanged;

        public static void CopyScreen()
        {
            bool succeed = false;
            string message = string.Empty;
            try
            {
                if (!Directory.Exists(FilePath.SDCard))
                    message = "No SD card";
                else if (Directory.Exists(FilePath.Snapshots) && Directory.GetFiles(FilePath.Snapshots).Length >= Max)
                    message = "Snapshots full";
                else
                {
                    Directory.CreateDirectory(FilePath.Snapshots);
                    Rectangle bounds = Screen.PrimaryScreen.Bounds;
                    using (Bitmap image = new Bitmap(bounds.Width, bounds.Height))
                    {
                        using (Graphics g = Graphics.FromImage(image))
                            g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                        string name = Prefix + DateTime.Now.ToString("yyyy'-'MM'-'dd HH'_'mm'_'ss") + ".png";
                        image.Save(Path.Combine(FilePath.Snapshots, name), ImageFormat.Png);
                    }
                    succeed = true;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.ComponentModel.Win32Exception || e is ArgumentException)
            {
                message = e.Message;
            }
            OnSnapshotStateChangedEventHandler handler = OnSnapshotStateChanged;
            if (handler != null)
                handler(succeed, message, isSDC);
        }
    }
}
