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
    /// 画面快照: the screen saved as a PNG image in FilePath.Snapshots on the SD card, with its
    /// record (SnapshotHeader, JSON) in FilePath.SnapshotHeaders, both named by the record's id, as
    /// the snapshot screens and the DATamanager commands read them.
    /// </summary>
    public static class Entity
    {
        /// <summary>
        /// The most snapshots the card keeps.
        /// </summary>
        public const int Max = 100;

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
                    Guid id = Guid.NewGuid();
                    Rectangle bounds = Screen.PrimaryScreen.Bounds;
                    using (Bitmap image = new Bitmap(bounds.Width, bounds.Height))
                    {
                        using (Graphics g = Graphics.FromImage(image))
                            g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                        image.Save(Path.Combine(FilePath.Snapshots, id + ".png"), ImageFormat.Png);
                    }
                    // Named as the snapshot list names a picture it finds without a record.
                    SnapshotHeader header = new SnapshotHeader(id, "Snapshot" + Directory.GetFiles(FilePath.Snapshots).Length.ToString("000"),
                        DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
                    Directory.CreateDirectory(FilePath.SnapshotHeaders);
                    File.WriteAllText(Path.Combine(FilePath.SnapshotHeaders, id + ".json"), Newtonsoft.Json.JsonConvert.SerializeObject(header));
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
