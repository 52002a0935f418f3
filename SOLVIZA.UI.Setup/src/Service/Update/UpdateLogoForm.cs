/*
 * Lets the user pick a start-up logo. Each .bmp file in the Logo folder under the startup path is
 * loaded into a 200×335 bitmap and shown as an image radio button captioned with its file name.
 * Tapping a button copies that file over FlashDisk/Logo.bmp and closes the dialog with OK. The
 * bitmaps stay in logoDics, keyed by full path, until the Closed handler detaches them from the
 * buttons and disposes them.
 */
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Service.Update
{
    public partial class UpdateLogoForm : ucForm
    {
        private string LogoPath;
        /// <summary>
        /// Maps each full file path to its preloaded bitmap; the key also becomes the button's Tag,
        /// which is how the click handler knows which file to copy.
        /// </summary>
        private Dictionary<string, Bitmap> logoDics;
        
        public UpdateLogoForm()
        {
            LogoPath = string.Format("{0}/Logo", Utility.StartupPath);
            logoDics = new Dictionary<string, Bitmap>(2);
            InitializeComponent();
            this.Closed += UpdateLogoForm_Closed;
            titleBar.Title = StringsManager.GetString("Maintenance_UpdateLogo");
            string[] files;
            try
            {
                // Any exception while listing or loading ends the loop. Bitmaps already stored
                // stay and still get buttons, and when the folder is missing the form shows only
                // its title bar.
                files = Directory.GetFiles(LogoPath, "*.bmp");
                foreach (var file in files)
                {
                    Bitmap bmp = new Bitmap(200, 335);
                    Graphics graph = Graphics.FromImage(bmp);
                    Native.LoadBitmapFromFile(graph, 0, 0, bmp.Width, bmp.Height, file);
                    logoDics[file] = bmp;
                    graph.Dispose();
                }
            }
            catch{
                
            }
            this.SuspendLayout();
            int locationX = 0;
            int locationY = 120;
            int seq = 1;
            foreach (var kv in logoDics)
            {
                // Odd positions go to x 240 and even ones to x 0, so seq 1 lands on the right and
                // seq 2 on the left.
                if (seq % 2 == 0)
                    locationX = 0;
                else
                    locationX = 240;
                ucRadioButton btn = new ucRadioButton();
                btn.Location = new Point(locationX, locationY);
                // Adds 10 px of width and 30 px of height for the caption under the image, so a
                // 200×335 bitmap gives a 210×365 button.
                btn.Size = new Size(kv.Value.Width + 10, kv.Value.Height + 30);
                btn.Image = kv.Value;
                btn.IsImageTransparent = false;
                btn.TextAlignment = Alignment.BottomCenter;
                btn.TextImageRelationStyle = TextImageRelationStyle.TextUnderImage;
                btn.Tapped += btn_Click;
                btn.Tag = kv.Key;
                btn.SetSelectedFeatures(0, seq % 2);
                string filename = Path.GetFileName(kv.Key);
                // The caption is the file name without its extension, so Blue.bmp becomes Blue; a
                // name without a dot keeps the button's default text.
                int index = filename.LastIndexOf('.');
                if (index != -1)
                    btn.Text = filename.Substring(0, index);
                btn.Parent = this;
                seq++;
            }
            this.ResumeLayout(false);
        }
        void btn_Click(object sender, EventArgs e)
        {
            ucRadioButton btn = sender as ucRadioButton;
            if (btn != null)
            {
                string file = btn.Tag as string;
                if (!string.IsNullOrEmpty(file) && file.LastIndexOf(".bmp") != -1)
                {
                    // The chosen bitmap overwrites FlashDisk/Logo.bmp. The dialog returns OK even
                    // when no file was copied.
                    File.Copy(file, "FlashDisk/Logo.bmp", true);
                }
            }
            DialogResult = DialogResult.OK;
        }
        void UpdateLogoForm_Closed(object sender, EventArgs e)
        {
            foreach (var q in Controls)
            {
                Control c = (Control)q;
                if (c is ucRadioButton)
                {
                    ucRadioButton rb = c as ucRadioButton;
                    // Images are detached before the bitmaps are disposed, so no button keeps a
                    // disposed bitmap.
                    rb.Image = null;
                }
            }
            foreach (Bitmap bmp in logoDics.Values)
            {
                if (bmp != null)
                {
                    bmp.Dispose();
                }
            }
            logoDics.Clear();
        }
    }
}
