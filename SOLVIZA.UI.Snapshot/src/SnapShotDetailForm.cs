/*
 * Shows a set of snapshot image files one at a time as a full-screen viewer, with a title bar
 * naming and dating the current file and buttons to delete it or jump to a page. The constructor
 * takes private copies of the file list and the name dictionary, then shows the file at the given
 * index. Each path that changes currentIndex (flip, delete, skip) then reloads the bitmap, the
 * "n/total" page text, the date label and the name label in the same way. Deleting removes the
 * image file, its matching JSON header and its dictionary entry. The form closes with OK when the
 * last file is gone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Snapshot
{
    public class SnapShotDetailForm : ucForm
    {
        private ucFlipPanel flipPanel;
        private List<FileInfo> fileInfos =new List<FileInfo>();
        /// <summary>
        /// Zero-based position in fileInfos of the shown image; the page button shows it plus one.
        /// </summary>
        private int currentIndex = 0;
        Color backcolor = SOLVIZA.Resources.ThemesManager.Theme.PageGridItemBackClr;
        Color backactivecolor = SOLVIZA.Resources.ThemesManager.Theme.PageGridItemActiveBackClr;
        /// <summary>
        /// Maps a file name to a comma-separated value whose first field is shown as the snapshot
        /// name.
        /// </summary>
        private Dictionary<string, string> infosDic = new Dictionary<string, string>();
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The list and dictionary are copied, so deletions here leave the caller's collections
        /// unchanged; index must be a valid position in infos, or the first Bitmap load throws.
        /// </summary>
        public SnapShotDetailForm(List<FileInfo> infos, int index, Dictionary<string, string> InfosDIC)
        {
            InitializeComponent();
            this.fileInfos.AddRange(infos);
            infosDic = new Dictionary<string, string>(InfosDIC);
            this.currentIndex = index;
            this.SuspendLayout();
            this.btnPage.Text = string.Format("{0}/{1}", (currentIndex + 1), this.fileInfos.Count);
            flipPanel = new ucFlipPanel();
            flipPanel.Size = new Size(480, 800);
            flipPanel.Location = new Point(0, 0);
            // Each image is loaded straight from its file path; only the delete handler disposes
            // the previous bitmap before replacing it.
            flipPanel.Image = new Bitmap(fileInfos[currentIndex].FullName);
            flipPanel.FilpOperateEvent += new ucFlipPanel.FlipOperateHandler(flipPanel_FilpOperateEvent);
            flipPanel.Tapped += new EventHandler(flipPanel_Tapped);
            flipPanel.Parent = this;
            lbDate.Text = fileInfos[currentIndex].CreationTime.ToShortDateString();
            RefreshlbName();
            btnDelete.Image = ImagesManager.General.DeleteGray;
            btnDelete.ActiveImage = ImagesManager.General.DeleteBlue;
            btnBack.Image = ImagesManager.General.BackNoCircular;
            titlePanel.BackColor = backcolor;  
            btnDelete.BackColor = backcolor;
            btnPage.BackColor = backcolor;
            btnDelete.ActivedBackColor = backactivecolor;
            btnPage.ActivedBackColor = backactivecolor;          
            this.ResumeLayout(false);
        }
        /// <summary>
        /// The title panel, page button and delete button all start hidden, so toggling each one
        /// keeps them showing or hiding together.
        /// </summary>
        void flipPanel_Tapped(object sender, EventArgs e)
        {        
            titlePanel.Visible = !titlePanel.Visible;
            btnPage.Visible = !btnPage.Visible;
            btnDelete.Visible = !btnDelete.Visible;
        }
        private void btnBack_Tapped(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// A Left flip moves forward and a Right flip moves back; at either end of the list the
        /// flip is ignored and nothing is reloaded.
        /// </summary>
        void flipPanel_FilpOperateEvent(FlipDirection filpDirection)
        {
            if (filpDirection == FlipDirection.Left)
            {
              if (currentIndex + 1 < fileInfos.Count)
                {
                      currentIndex++;
                      flipPanel.Image = new Bitmap(fileInfos[currentIndex].FullName);
                      this.btnPage.Text = string.Format("{0}/{1}", (currentIndex + 1), this.fileInfos.Count);
                      this.lbDate.Text = fileInfos[currentIndex].CreationTime.ToShortDateString();
                      RefreshlbName();
                }
            }
            if (filpDirection == FlipDirection.Right)
            {
               if (currentIndex - 1 >= 0)
                {
                    currentIndex--;
                    flipPanel.Image = new Bitmap(fileInfos[currentIndex].FullName);
                    this.btnPage.Text = string.Format("{0}/{1}", (currentIndex + 1), this.fileInfos.Count);
                    this.lbDate.Text = fileInfos[currentIndex].CreationTime.ToShortDateString();
                    RefreshlbName();
                }
            }          
        }
        private void btnDelete_Tapped(object sender, EventArgs e)
        {
            string strName = fileInfos[currentIndex].Name;
            // The last four characters of the file name are dropped to build the header name, e.g.
            // "a1.jpg" gives "a1.json" in the headers folder.
            string strLocalHeader = string.Format("{0}/{1}.json", FilePath.SnapshotHeaders, strName.Substring(0,strName.Length-4));
            Image shownImage = flipPanel.Image;
            // A Bitmap built from a path keeps that file open, so the shown image is detached and
            // disposed before File.Delete runs.
            if (shownImage != null)
            {
                flipPanel.Image = null;
                shownImage.Dispose();
            }
            File.Delete(fileInfos[currentIndex].FullName);
            // The dictionary entry is removed only when a header file exists for this image.
            if (File.Exists(strLocalHeader))
            {
                infosDic.Remove(strName);
                File.Delete(strLocalHeader);
            }
            fileInfos.Remove(fileInfos[currentIndex]);
            if (fileInfos.Count == 0)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            // After removal the next file slides into the same index, so it is shown as is; if the
            // deleted file was last, the index steps back, e.g. deleting 3/3 leaves index 1 and
            // shows "2/2".
            if (currentIndex < fileInfos.Count)
            {
                    flipPanel.Image = new Bitmap(fileInfos[currentIndex].FullName);
                    this.btnPage.Text = string.Format("{0}/{1}", (currentIndex + 1), this.fileInfos.Count);
                    this.lbDate.Text = fileInfos[currentIndex].CreationTime.ToShortDateString();
                    RefreshlbName();
            }
            else if (currentIndex == fileInfos.Count)
                {
                    currentIndex--;
                    flipPanel.Image = new Bitmap(fileInfos[currentIndex].FullName);
                    this.btnPage.Text = string.Format("{0}/{1}", (currentIndex + 1), this.fileInfos.Count);
                    this.lbDate.Text = fileInfos[currentIndex].CreationTime.ToShortDateString();
                    RefreshlbName();
                }         
        }
        /// <summary>
        /// The numeric box is given the range 1 to the file count and starts at the current page;
        /// the entered page is turned back into a zero-based index, e.g. 3 becomes 2.
        /// </summary>
        private void btnSkip_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox snd = new NewNumericBox(1,fileInfos.Count))
            {
                snd.Title = StringsManager.GetString("Skip");
                snd.Value = currentIndex + 1;
                snd.Style = TextStyle.Integer;
                if (snd.ShowDialog() == DialogResult.OK)
                {
                    currentIndex = Convert.ToInt32(snd.Value - 1);
                    flipPanel.Image = new Bitmap(fileInfos[currentIndex].FullName);
                    this.btnPage.Text = string.Format("{0}/{1}", (currentIndex + 1), this.fileInfos.Count);
                    this.lbDate.Text = fileInfos[currentIndex].CreationTime.ToShortDateString();
                    RefreshlbName();
                }
            }
        }
        /// <summary>
        /// Falls back to the localized "Snapshot" text when the file has no entry or reading the
        /// entry throws.
        /// </summary>
        private void RefreshlbName()
        {
            try
            {
                if (infosDic.Keys.Contains(fileInfos[currentIndex].Name))
                {
                    lbName.Text = infosDic[fileInfos[currentIndex].Name].Split(new char[] { ',' })[0];
                }
                else
                {
                    lbName.Text = StringsManager.GetString("Snapshot");
                }
            }
            catch (Exception)
            {
                lbName.Text = StringsManager.GetString("Snapshot");
            }
        }

        #region --- Disposes: 释放指定占用的资源  ---
        /// <summary>
        ///     清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        private ucButton btnDelete;
        private ucButton btnBack;
        private ucButton btnPage;
        private ucPanel titlePanel;
        private ucLabel lbName;
        private ucLabel lbDate;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnDelete = new ucButton();
            this.btnBack = new ucButton();
            this.btnPage = new ucButton();
            this.titlePanel = new ucPanel();
            this.lbName        = new ucLabel();
            this.lbDate        = new ucLabel();           
            this.SuspendLayout();
            // 
            // titlePanel
            // 
            this.titlePanel.Location = new System.Drawing.Point(0, 0);
            this.titlePanel.Size = new System.Drawing.Size(480, 70);
            this.titlePanel.Controls.Add(this.btnBack);
            this.titlePanel.Controls.Add(this.lbName);
            this.titlePanel.Controls.Add(this.lbDate);    
            this.titlePanel.Visible = false;    
            this.lbName.Size = new System.Drawing.Size(300, 35);
            this.lbName.Location = new System.Drawing.Point(90, 5);
            this.lbName.IsDefaultColorKey = true;
            this.lbDate.Size = new System.Drawing.Size(300, 20);
            this.lbDate.Location = new System.Drawing.Point(90, 45);
            this.lbDate.IsDefaultColorKey = true;
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(0, 740);
            this.btnDelete.Name = "btnPageDown";
            this.btnDelete.Size = new System.Drawing.Size(240, 60);
            this.btnDelete.TabIndex = 3;
            this.btnDelete.TextHeight = 50;
            this.btnDelete.Visible = false;
            this.btnDelete.Border = true;
            this.btnDelete.TransParent = false;
            this.btnDelete.Tapped += new System.EventHandler(this.btnDelete_Tapped);
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(9, 9);
            this.btnBack.Name = "btnPageDown";
            this.btnBack.Size = new System.Drawing.Size(52, 52);
            this.btnBack.TabIndex = 4;
            this.btnBack.TextHeight = 50;
            this.btnBack.TransParent = false;
            this.btnBack.IsDefaultColorKey = true;
            this.btnBack.Tapped += new System.EventHandler(this.btnBack_Tapped);
            // 
            // btnPage
            // 
            this.btnPage.Location = new System.Drawing.Point(240, 740);
            this.btnPage.Name = "btnPageDown";
            this.btnPage.Size = new System.Drawing.Size(240, 60);
            this.btnPage.TabIndex = 5;
            this.btnPage.TextHeight = 100;
            this.btnPage.Visible = false;
            this.btnPage.Border = true;
            this.btnPage.Tapped += new System.EventHandler(this.btnSkip_Tapped);
            // 
            // SnapShotDetailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;           
            this.StatusBarVisible = false;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnPage);
            this.Controls.Add(this.titlePanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SnapShotDetailForm";
            this.Text = "SnapShotDetailForm";
            this.ResumeLayout(false);

        }

        #endregion

    }
}
