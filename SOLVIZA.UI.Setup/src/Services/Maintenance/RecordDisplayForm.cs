/*
 * Shows a calibration record text file in a virtual list, one file line per row. The constructor
 * counts the file's lines to set the row total. The list box then asks GetData for rows, and each
 * request reopens the file and skips to the requested index. DrawItem splits each line on spaces
 * and paints the first and sixth fields in two columns. The bold font belongs to the form and is
 * disposed when the form is disposed.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using RegUIResources = SOLVIZA.Resources;
using System.Drawing;

namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    public partial class RecordDisplayForm : ucForm
    {
        /// <summary>
        /// Created in InitialListBox; the null check there keeps it to a single instance.
        /// </summary>
        SOLVIZA.Windows.Forms.ucListBox _listBox = null;
        string _filePath = string.Empty;
        /// <summary>
        /// Shared by every row drawn and disposed through the Disposed handler set in the
        /// constructor.
        /// </summary>
        System.Drawing.Font _font = new Font("Bitstream Vera Sans Mono", 16, FontStyle.Bold);

        public RecordDisplayForm(string filePath)
        {
            InitializeComponent();
            this.Disposed += (s, e) => _font.Dispose();

            this._filePath = filePath;
            base.SuspendLayout();
            titleBar.Title = RegUIResources.StringsManager.GetString("Maintenance_CalibrationRecord");
            titleBar.Style = TitleBarStyle.Back;
            InitialListBox();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Reads the whole file once just to count lines; a missing file gives 0, so the list shows
        /// no rows.
        /// </summary>
        private int GetFileLines(string path)
        {
            int count = 0;

            if (System.IO.File.Exists(path) == true)
            {
                using (var fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    using (var sr = new System.IO.StreamReader(fs, System.Text.Encoding.UTF8))
                    {
                        // ReadLine returns null only at end of file, so a last line without a line
                        // break is still counted.
                        while (sr.ReadLine() != null)
                            count++;
                    }
                }
            }

            return count;
        }

        private void InitialListBox()
        {
            if (_listBox == null)
            {
                _listBox = new SOLVIZA.Windows.Forms.ucListBox(true);
                _listBox.ItemStyle = ListItemStyle.Plain;

                _listBox.FirstBorder = true;
                _listBox.DrawItem = DrawItem;
                _listBox.GetData = GetData;
                _listBox.Location = new System.Drawing.Point(0, 120);
                _listBox.Size = new System.Drawing.Size(480, 720);
                _listBox.ItemBorder = false;
                _listBox.ItemHeight = 40;
                // The count is taken once when the form opens; lines appended to the file later
                // are not shown.
                _listBox.TotalItemCount = GetFileLines(_filePath); ;
                // Setting Parent adds the list box to this form's controls.
                _listBox.Parent = this;
            }
        }

        private void DrawItem(System.Drawing.Graphics g, LBItem lbItem)
        {
            var r = lbItem.Rect;

            string text = lbItem.BindingContext as string;
            // Split on single spaces keeps empty entries, so runs of spaces shift field positions.
            // Example: "A  B" splits into "A", "" and "B".
            string[] fields = text.Trim().Split(' ');

            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Near;
            strFormat.LineAlignment = StringAlignment.Near;

            System.Drawing.Brush brush = new System.Drawing.SolidBrush(RegUIResources.ThemesManager.Theme.LabelBoxValueTextForeClr);

            // The first field is drawn at x = 45 and the sixth at x = 225, both aligned to the top
            // of the row.
            g.DrawString(fields[0], _font, brush, 45, lbItem.Rect.Top, strFormat);

            // The sixth field is drawn only when the line has at least six fields.
            if (fields.Length>5)
            {
                g.DrawString(fields[5], _font, brush, 225, lbItem.Rect.Top, strFormat);
            }

            strFormat.Dispose();
            brush.Dispose();
        }

        private List<object> GetData(int index, int count)
        {
            return GetStringList(_filePath, index, count);
        }

        /// <summary>
        /// Each call reopens the file and reads past index lines before collecting count lines, so
        /// the cost grows with index. Example: index 40, count 18 reads and discards 40 lines, then
        /// keeps the next 18.
        /// </summary>
        private List<object> GetStringList(string path, int index, int count)
        {
            string line = string.Empty;
            List<object> list = new List<object>();

            if (System.IO.File.Exists(path) == true)
            {
                int _index = index;

                using (var fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    using (var sr = new System.IO.StreamReader(fs, System.Text.Encoding.UTF8))
                    {
                        while (_index-- > 0)
                        {
                            sr.ReadLine();
                        }

                        for (int i = 0; i < count; i++)
                        {
                            line = sr.ReadLine();
                            // The appended line break is removed again by Trim in DrawItem before
                            // the line is split.
                            list.Add(line + "\r\n");
                        }
                    }
                }
            }

            return list;
        }
    }
}
