/*
 * Lets the user browse folders under the user data directory and view the text files found there.
 * In edit mode the user can also change those files line by line and rewrite them. The constructor
 * picks a mode: mode 0 lists config, host and setting files under Profiles, with a save button and
 * editable lines. Mode 1 lists txt files under Log and UpdateLog, read-only. Two list boxes
 * overlap in one spot: NextFolder fills and raises the folder list, and ShowFile splits a file
 * into ComplexText segments and raises the text list. layerIndex, currentPath and lastPath track
 * the current place, so back can step up a level or close the form, and save writes the segments
 * back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.IO.Log;
using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using System.Text.RegularExpressions;

namespace SOLVIZA.UI.Setup.Service.Maintenance
{
    /// <summary>
    /// One displayed segment of a file line. Lines longer than 80 characters are cut into several
    /// segments, and Truncation is true on each segment whose line goes on in the next one, so
    /// saving can join them again.
    /// </summary>
    public class ComplexText
    {
        public string Text;
        public bool Truncation;
        public ComplexText(string text, bool truncation)
        {
            this.Text = text;
            this.Truncation = truncation;
        }
    }
    public class EditProfileForm : ucForm
    {
        /// <summary>
        /// Segments of the file currently shown, in file order; the text list pages read them and
        /// btnSave_Click writes them back.
        /// </summary>
        private List<ComplexText> textList = new List<ComplexText>();
        /// <summary>
        /// Navigation depth: each folder or file opened from the list adds one and each back step
        /// removes one; at 0 the back button closes the form.
        /// </summary>
        private int layerIndex;
        /// <summary>
        /// Line width used only by the GetShortText wrapping.
        /// </summary>
        private int charsPerLine;
        private bool textChanged;
        /// <summary>
        /// Parent folder of currentPath, taken as everything before its last directory separator;
        /// the back button opens it.
        /// </summary>
        private string lastPath;
        /// <summary>
        /// Folder being listed or file being shown; the save and back handlers test File.Exists on
        /// it to tell which.
        /// </summary>
        private string currentPath;
        private string[] postfixs;
        private string[] folders;
        private ucTitleBar titleBar;
        /// <summary>
        /// Both list boxes get the same position and size, so whichever was last brought to front
        /// is the one visible.
        /// </summary>
        private ucListBox pnlTxtList = new ucListBox();
        private ucListBox pnlList = new ucListBox();
        private List<FileSystemInfo> fileSystemInfoList = new List<FileSystemInfo>();
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Index 0 selects edit mode and index 1 view mode; the folder list is then built for the
        /// chosen mode.
        /// </summary>
        public EditProfileForm(int index, string title)
            : base()
        {
            this.InitializeComponent();

            this.titleBar.Title = title;
            //根据参数设置标题
            this.titleBar.Style = TitleBarStyle.BackTitle1Button;
            //按钮样式
            this.titleBar.LeftButton.Image = ImagesManager.General.Back;
            //返回按钮
            this.titleBar.LeftButton.Tapped+=new EventHandler(this.btnBack_Click);
            //返回按钮处理事件
            if (index == 0)
            {
                //Edit config
                this.titleBar.RightButton.Image = ImagesManager.General.Ok;
                //保存按钮
                this.titleBar.RightButton.Tapped += new EventHandler(this.btnSave_Click);
                //保存按钮点击事件
                this.postfixs = new string[] { "config", "host", "setting" };
                this.folders = new string[] { "Profiles" };
                // Lines are editable only in this mode; in mode 1 no click handler is set on the
                // text list.
                this.pnlTxtList.OnItemClicked = new ucListBox.OnItemClickedHanlder(this.pnlTxtList_OnItemClicked);
                //文件列表处理事件

            }
            else if (index == 1)
            {
                //log and update
                this.postfixs = new string[] { "txt" };
                this.folders = new string[] { "Log","UpdateLog"};

                this.pnlTxtList.ItemStyle = ListItemStyle.Selected;

            }
            this.fileSystemInfoList.Clear();
            foreach (string folder in this.folders)
            {
                // A folder is listed only if some file with one of the suffixes lies in it or in
                // any subfolder.
                this.AddFileSystem(FilePath.UserData + "/" + folder, this.postfixs);

            }
            // The list boxes are only set up and shown when at least one folder has matching
            // files.
            if (this.fileSystemInfoList.Count > 0)
            {
                this.layerIndex = 0;
                this.charsPerLine = 120;
                this.textChanged = false;
                //文件显示列表初始化

                this.pnlList.TotalItemCount = this.fileSystemInfoList.Count;

                this.pnlList.DrawItem = new ucListBox.DrawItemHandler(this.pnlList_OnDrawItem);

                this.pnlList.GetData = new ucListBox.GetDataHandler(this.GetListPageData);
                //文件列表数据，绘制方法
                this.pnlList.OnItemClicked = new ucListBox.OnItemClickedHanlder(this.pnlList_OnItemClicked);
                //文件列表处理事件
                this.pnlList.Size = new Size(480, 680);
                this.pnlList.Location = new Point(0, 120);
                this.pnlList.Parent = this;
                //文件内容显示列表初始化


                this.pnlTxtList.DrawItem = new ucListBox.DrawItemHandler(this.pnlTxtList_OnDrawItem);
                //文件列表数据，绘制方法
                this.pnlTxtList.GetData = new ucListBox.GetDataHandler(this.GetTxtListPageData);
                this.pnlTxtList.Size = new Size(480, 680);
                this.pnlTxtList.Location = new Point(0, 120);
                this.pnlTxtList.Parent = this;
            }
            //自动增加一层
            if (this.fileSystemInfoList.Count == 1)
            {
                // With a single top folder the form skips straight into it without raising
                // layerIndex, so back from this folder closes the form rather than showing the
                // one-entry list.
                NextFolder(this.fileSystemInfoList[0].FullName);            
            }
        }

        /// <summary>
        /// Adds the folder itself when a matching file is found anywhere beneath it. The search
        /// runs once per suffix, but FileNotContains keeps the folder from being added twice.
        /// </summary>
        private void AddFileSystem(string path, string[] postfixs)
        {
            //add Profile            
            foreach (string postfix in postfixs)
            {
                FileInfo fileInfo = SearchFile("*." + postfix + "$", path);
                if (fileInfo != null)
                {
                    if (EditProfileForm.FileNotContains(fileSystemInfoList, path))
                    {
                        this.fileSystemInfoList.Add(((FileSystemInfo)new DirectoryInfo(path)));
                    }
                }
            }
        }
        private static bool FileNotContains(List<FileSystemInfo> list, string path)
        {
            foreach (FileSystemInfo fileInfo in list)
            {
                // Compares full paths ignoring case, so the same folder written with different
                // casing counts as already present.
                if (((FileSystemInfo)new DirectoryInfo(path)).FullName.Equals(fileInfo.FullName, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        private void pnlList_OnDrawItem(Graphics g, LBItem lbItem)
        {
            FileSystemInfo lbItemRecord = (lbItem.BindingContext as FileSystemInfo);

            g.DrawString(lbItemRecord.Name, lbItem.TextFont, lbItem.TextBrush, new Rectangle(lbItem.Rect.Left + 4, lbItem.Rect.Top, lbItem.Rect.Width - 4, lbItem.Rect.Height), ucListBox.MiddleLeftFormat);
        }

        private void pnlTxtList_OnDrawItem(Graphics g, LBItem lbItem)
        {
            ComplexText lbItemRecord = (lbItem.BindingContext as ComplexText);
            // A font one point smaller than the item font, disposed after drawing.
            Font smallFont = new Font(lbItem.TextFont.Name, lbItem.TextFont.Size - 1.0f, lbItem.TextFont.Style);
            // Segments hold at most 80 characters, so one over 40 is drawn as two half-height
            // rows: the first 40 characters, then the rest, which is at most 40.
            if (lbItemRecord.Text.Length > 40)
            {
                g.DrawString(lbItemRecord.Text.Substring(0,40), smallFont , lbItem.TextBrush, new Rectangle(lbItem.Rect.Left + 4, lbItem.Rect.Top, lbItem.Rect.Width - 4, lbItem.Rect.Height/2), ucGenericPageList<string, string>.MiddleLeftFormat);
                g.DrawString(lbItemRecord.Text.Substring(40), smallFont, lbItem.TextBrush, new Rectangle(lbItem.Rect.Left + 4, lbItem.Rect.Top + lbItem.Rect.Height/2, lbItem.Rect.Width - 4, lbItem.Rect.Height/2), ucGenericPageList<string, string>.MiddleLeftFormat);                
            }
            else
            {

                g.DrawString(lbItemRecord.Text, smallFont, lbItem.TextBrush, new Rectangle(lbItem.Rect.Left + 4, lbItem.Rect.Top, lbItem.Rect.Width - 4, lbItem.Rect.Height), ucGenericPageList<string, string>.MiddleLeftFormat);
            }
            smallFont.Dispose();
        }

        private List<object> GetListPageData(int index, int count)
        {
            int total = fileSystemInfoList.Count;
            // Clamps the last page: with 5 entries, index 3 and count 4, only 2 entries are
            // returned.
            int number = ((index + count) > total) ? total - index :
                  count;

            List<FileSystemInfo> metadata = fileSystemInfoList.GetRange(index, number);
            return metadata.ConvertAll<object>(x => x);
        }

        private List<object> GetTxtListPageData(int index, int count)
        {
            int total = textList.Count;
            int number = ((index + count) > total) ? total - index :
                  count;
            List<ComplexText> metadata = textList.GetRange(index, number);
            return metadata.ConvertAll<object>(x => x as object);
        }

        private void pnlList_OnItemClicked(LBItem lbItem)
        {
            //上次表头不排除文件，只是不响应而已
            FileSystemInfo item = lbItem.BindingContext as FileSystemInfo;
            if (item is FileInfo)
            {
                // Empty files are ignored; any other file opens in the text list, and a folder
                // opens one level deeper.
                if ((item as FileInfo).Length == 0) return;
                this.ShowFile(item.FullName);
            }
            else
            {
                this.layerIndex++;
                this.NextFolder(item.FullName);
            }
        }

        private void pnlTxtList_OnItemClicked(LBItem lbitem)
        {
            ComplexText item = lbitem.BindingContext as ComplexText;
            // An item left empty by an earlier edit cannot be opened again; ShowFile itself never
            // creates empty segments.
            if (string.IsNullOrEmpty(item.Text))
            {
                GlobalPopupManager.ShowMessagePopup("Can not Edit this item.", "Edit Config", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            KeypadBox keypadBox = new KeypadBox();
            keypadBox.Title = "Edit Config";
            // 80 matches the segment length ShowFile cuts lines into.
            keypadBox.MaxLength = 80;
            keypadBox.PadText = item.Text;
            if (keypadBox.ShowDialog() == DialogResult.OK)
            {
                textChanged = true;
                int index = textList.IndexOf(item);
                // Only the text changes and the Truncation flag stays, so an edited piece of a
                // long line is still joined to the next one on save.
                item.Text = keypadBox.PadText;
                textList[index] = item;
                pnlTxtList.InvalidateLBItem(lbitem, true);
            }
            keypadBox.Dispose();
        }

       [ObsoleteAttribute]
        private List<string> GetLongText(List<string> shortTextList)
        {
            List<string> textList = new List<string>();
            string tempText = string.Empty;
            foreach (string text in shortTextList)
            {
                tempText = tempText + text;
                if (!(text.EndsWith(" ") || text.EndsWith(".")))
                {
                    textList.Add(tempText + "\r\n");
                    tempText = string.Empty;
                }
            }
            return textList;
        }

       [ObsoleteAttribute]
        private List<string> GetShortText(string text, string separator1, string separator2)
        {
            int pieceLength = 0;
            string line = string.Empty;
            List<string> shortTextList = new List<string>();
            while (line.Length + pieceLength <= this.charsPerLine)
            {
                line = line + text.Substring(0, pieceLength);
                text = text.Substring(pieceLength, text.Length - pieceLength);
                pieceLength = text.IndexOf(separator1);
                if (pieceLength == -1)
                {
                    if (line.Length + text.Length <= this.charsPerLine)
                    {
                        shortTextList.Add(line + text);
                        return shortTextList;
                    }
                    shortTextList.Add(line);
                    shortTextList.AddRange(this.GetShortText(text, separator2, separator1));
                    return shortTextList;
                }
                // The piece length includes the separator itself.
                pieceLength++;
            }
            shortTextList.Add(line);
            if (pieceLength > this.charsPerLine)
            {
                shortTextList.AddRange(this.GetShortText(text, separator2, separator1));
                return shortTextList;
            }
            shortTextList.AddRange(this.GetShortText(text, separator1, separator2));
            return shortTextList;
        }

        private void ShowFile(string path)
        {
            FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] bytes = new byte[(int)stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            // The whole file is read as raw bytes and decoded as UTF-8.
            string text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            stream.Close();
            var _text = text.Replace("\r\n", "\n");
            // After CRLF becomes LF, splitting on both CR and LF also breaks at any lone CR.
            // Trailing newlines are trimmed first and empty lines are dropped below, so blank
            // lines do not survive a save.
            string[] _textList = _text.TrimEnd('\n').Split("\r\n".ToCharArray());
            List<ComplexText> complexTexts = new List<ComplexText>();
            for (int i = 0; i < _textList.Length; i++)
            {
                if (!string.IsNullOrEmpty(_textList[i]))
                {
                    // Cuts long lines into 80-character segments: a 170-character line becomes two
                    // 80-character segments marked as truncated, then a final 10-character segment
                    // that is not.
                    while (_textList[i].Length > 80)
                    {
                        complexTexts.Add(new ComplexText(_textList[i].Substring(0, 80), true));
                        _textList[i] = _textList[i].Substring(80);
                    }
                    complexTexts.Add(new ComplexText(_textList[i], false));
                }
            }
            // A file with no non-empty line is not shown, and the depth stays as it was.
            if (complexTexts != null && complexTexts.Count > 0)
            {
                this.layerIndex++;
                currentPath = path;
                // The file's folder becomes lastPath, so back returns to that folder's list.
                lastPath = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
                textList.Clear();
                textList.AddRange(complexTexts);
                this.pnlTxtList.TotalItemCount = textList.Count;
                this.pnlTxtList.Update();
                pnlTxtList.BringToFront();
            }
        }

        private void NextFolder(string path)
        {
            currentPath = path;
            this.fileSystemInfoList.Clear();
            DirectoryInfo directory;
            // Coming back to the user data root rebuilds the same top-level list as the
            // constructor instead of listing every folder there.
            if (new DirectoryInfo(currentPath).FullName.Equals(new DirectoryInfo(FilePath.UserData).FullName))
            {
                foreach (string folder in this.folders)
                {
                    AddFileSystem(FilePath.UserData + "/" + folder, postfixs);

                }
            }
            else
            {
                directory = new DirectoryInfo(path);
                foreach (FileSystemInfo info in directory.GetFileSystemInfos())
                {
                    if (info is DirectoryInfo)
                    {
                        // Subfolders are kept only if a matching file lies somewhere under them.
                        if (SearchFile(postfixs, info.FullName) != null)
                        {
                            fileSystemInfoList.Add(info);
                        }
                    }
                    else
                    {
                        foreach (string postfix in postfixs)
                        {
                            // Files here are matched by a case-insensitive suffix without the dot,
                            // so txt matches any name ending in those letters.
                            if (info.Name.ToLower().EndsWith(postfix))
                            {
                                fileSystemInfoList.Add(info);
                            }
                        }
                    }
                }
            }
            // For a path ending in UserData/Profiles, lastPath is the UserData folder, whose
            // listing then takes the root branch above.
            lastPath = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
            this.pnlList.TotalItemCount = this.fileSystemInfoList.Count;
            this.pnlList.Update();
            pnlList.BringToFront();
        }

        public FileInfo SearchFile(string searchPattern, string path)
        {

            DirectoryInfo info = new DirectoryInfo(path);
            if (!info.Exists)
            {
                return null;
            }
            FileSystemInfo[] systemInfoTemp = info.GetFileSystemInfos();
            if (systemInfoTemp == null)
            {
                return null;
            }
            // A pattern such as *.config$ becomes the regex \S*.config$. It is matched
            // case-insensitively against the name only, and the $ ties the suffix to the end of
            // the name.
            string regexPattern = searchPattern.Replace("*", @"\S*");
            // Depth first in listing order: a subfolder is searched completely before later
            // entries, and the first match found is returned.
            foreach (FileSystemInfo systemInfo in systemInfoTemp)
            {
                if (systemInfo is DirectoryInfo)
                {
                    FileInfo fileInfo = SearchFile(searchPattern, systemInfo.FullName);
                    if (fileInfo != null)
                    {
                        return fileInfo;
                    }
                }
                else if (systemInfo is FileInfo)
                {
                    Match match = Regex.Match(systemInfo.Name, regexPattern, RegexOptions.IgnoreCase);
                    if (match.Success)
                    {
                        return systemInfo as FileInfo;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Tries the suffixes in order and returns the first file found for any of them, or null.
        /// </summary>
        public FileInfo SearchFile(string[] postfixs, string path)
        {
            FileInfo file = null;
            foreach (string postfix in postfixs)
            {
                file = SearchFile("*." + postfix + "$", path);
                if (file != null)
                    return file;
            }
            return file;
        }
        private void btnBack_Click(object sender, EventArgs e)
        {
            // Above level 0 each back step goes up one level; at level 0 the form closes with
            // DialogResult OK.
            if (layerIndex != 0)
            {
                if (File.Exists(currentPath))
                {
                    // When a file is shown, unsaved edits need confirmation; Cancel keeps the file
                    // open.
                    if (textChanged && GlobalPopupManager.ShowMessagePopup("Do you want to cancel the modification ?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand) == DialogResult.Cancel)
                    {
                        return;
                    }
                    // Edits are dropped here, and textList is refilled the next time a file is
                    // opened.
                    textChanged = false;
                }
                layerIndex--;
                this.NextFolder(lastPath);
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Saving only applies while a file, not a folder, is shown.
            if (!File.Exists(currentPath))
                return;
            if (GlobalPopupManager.ShowMessagePopup("Do you want to save the modification ?", "", MessageBoxButtons.OKCancel, MessageBoxIcon.Hand) == DialogResult.OK)
            {
                LogHelper.WriteInfo(this.GetType(), "Local: Edit ConfigFile");
                // The file is rewritten entirely from the segments, not patched.
                StreamWriter writer = File.CreateText(currentPath);
                bool continuation = false;
               
                foreach (ComplexText textTemp in textList)
                {
                    // A line starting with [ gets an empty line written before it unless it is a
                    // continuation segment. This puts back a blank line before section headers,
                    // including at the start of the file.
                    if (!continuation && textTemp.Text.StartsWith("["))
                        writer.WriteLine();

                    // Truncated segments are written without a line end, so they rejoin with the
                    // next segment into the original long line.
                    if (textTemp.Truncation)
                    {
                        writer.Write(textTemp.Text);
                    }
                    else
                    {
                        writer.WriteLine(textTemp.Text);
                    }
                    continuation = textTemp.Truncation;
                }
                writer.Close();
                this.textChanged = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is released here; the base form handles its child
            // controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the title bar below the top edge and sizes the form to 480 by 800 with no
        /// border; the constructor adds the list boxes later.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.TabIndex = 0;
            // 
            // EditProfileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.titleBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "EditProfileForm";
            this.Text = "EditProfileForm";
            this.ResumeLayout(false);
        }
    }
}
