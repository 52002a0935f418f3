/*
 * Provides a DD library menu with one item, a form that lists DD versions, and a shared lookup
 * that turns manufacturer and device codes into readable names. The menu raises
 * MenuItemClickedEvent with the tapped item's integer Tag. The version form adds one disabled list
 * row per entry from DDVersion.GetDDVersionList, stacked under its title bar. DDListUtils is built
 * once, on first access to Entity, and its constructor reads the library list file into a map
 * keyed by manufacturer code. Both lookup methods return the raw code when no entry matches.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.SDC.UI
{
	public class ucDDLibraryMenu : ucMenu
	{
        private ucMenuItem itemDDVersion;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.itemDDVersion = new SOLVIZA.Windows.Forms.ucMenuItem();
            this.SuspendLayout();
            // 
            // itemDDVersion
            // 
            this.itemDDVersion.Size = new System.Drawing.Size(140, 70);
            this.itemDDVersion.Location = new System.Drawing.Point(0, 0);
            this.itemDDVersion.Tag = 0;
            this.itemDDVersion.ClickedHandler = new System.EventHandler(this.itemDDVersion_Tapped);
            this.itemDDVersion.Border = true;
            this.itemDDVersion.Text = SOLVIZA.Resources.StringsManager.GetString("Information_DD_Version");
            this.itemDDVersion.Round = true;
            this.itemDDVersion.TopLeftRound = true;
            this.itemDDVersion.TopRightRound = true;
            this.itemDDVersion.BottomLeftRound = true;
            this.itemDDVersion.BottomRightRound = true;
            this.itemDDVersion.Image = null;
            this.itemDDVersion.Layout = SOLVIZA.Windows.Forms.TextImageLayout.TextImage;
            // 
            // ucDDLibraryMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(140, 70);
            this.Name = "ucDDLibraryMenu";
            this.Text = "ucDDLibraryMenu";
            this.Controls.Add(this.itemDDVersion);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        public delegate void MenuItemClickedHandler(int index);
        /// <summary>
        /// Subscribers receive the Tag of the tapped item. With no subscribers, a tap does nothing.
        /// </summary>
        public event MenuItemClickedHandler MenuItemClickedEvent = null;

        public ucDDLibraryMenu()
        {
            InitializeComponent();
        }

        private void itemDDVersion_Tapped(Object sender, EventArgs e)
        {
            if (MenuItemClickedEvent != null)
            {
                // The cast unboxes the int stored in Tag (0 for the only item), so a Tag of
                // another type would throw here.
                MenuItemClickedEvent((int)(sender as ucMenuItem).Tag);
            }

        }
    }

    public class DDVersionInfoForm : ucForm
	{
		ucTitleBar titleBar;
        private System.ComponentModel.IContainer components = null;

		public DDVersionInfoForm ()
		{

			InitializeComponent();
			this.SuspendLayout();

			// initialize the title bar
			titleBar.Title = SOLVIZA.Resources.StringsManager.GetString("Information_DD_Version");
            titleBar.HomeButton.Image = SOLVIZA.Resources.ImagesManager.General.HartHome;

            Dictionary<string, DDVersion> ddVersions = DDVersion.GetDDVersionList();
            // Rows are added only when HART is enabled and the list is non-empty. Otherwise the
            // form shows just the title bar.
            if (SOLVIZAHost.HARTEnable && ddVersions != null && ddVersions.Values.Count > 0)
            {
                for (int i = 0; i < ddVersions.Values.Count; i++)
                {
                    ucListItem itemDDVersion = new ucListItem();
                    // The title bar spans y 50 to 120, so row i starts at 120 + i * 70. For
                    // example, the third row (i = 2) sits at y 260.
                    itemDDVersion.Location = new System.Drawing.Point(0, 120 + i * 70);
                    itemDDVersion.Size = new System.Drawing.Size(480, 70);
                    itemDDVersion.HeadText = ddVersions.Values.ToArray()[i].Version;
                    itemDDVersion.TailText = ddVersions.Values.ToArray()[i].VersionDate;                    
                    itemDDVersion.Enabled = false;
                    itemDDVersion.ItemStyle = ListItemStyle.Single;
                    this.Controls.Add(itemDDVersion);
                }
            }

			this.ResumeLayout();
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(480, 70);
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.Velledex;
            // 
            // DDVersionInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "DDVersionInfo";
            this.Text = "DDVersionInfo";

            this.Controls.Add(titleBar);
            this.ResumeLayout(false);
        }
        #endregion

    }

    public class DDListUtils
    {
        private class DDFacNameAndModel
        {
            public string FacName;
            public string FacCode;
            public Dictionary<string, string> Models;
            public DDFacNameAndModel(){
                Models = new Dictionary<string, string>();
            }
        }

        private static object obj = new Object();
        private static DDListUtils _entity = null;

        /// <summary>
        /// The outer null test skips locking once the instance exists. The inner test stops two
        /// threads from both constructing it, so the file is read once per process.
        /// </summary>
        public static DDListUtils Entity
        {
            get
            {
                if (_entity == null)
                {
                    lock (obj)
                    {
                        if (_entity == null)
                        {
                            _entity = new DDListUtils();
                        }
                    }
                }
                return _entity;
            }
        }

        /// <summary>
        /// Regex.Split treats this as a pattern, so each line splits wherever a comma is directly
        /// followed by an underscore.
        /// </summary>
        private string dataDelimiter = ",_";
        private Dictionary<string, DDFacNameAndModel> _list = null;

        private DDListUtils()
        {
            _list = new Dictionary<string, DDFacNameAndModel>();
            LogHelper.WriteInfo(this.GetType(), "DDListInit:start");
            // If the file is missing, init returns early and the map stays empty, so every lookup
            // falls back to the raw code.
            init();
        }
        public string GetManufacturerNameByMfrCode(string code)
        {
            try
            {
                DDFacNameAndModel g;
                // The argument is uppercased, but stored keys keep their case from the file, so
                // "1a" looks up "1A".
                if (_list.TryGetValue(code.ToUpper(), out g))
                {
                    // FacCode keeps the field as written, so a name N with field "0x1A" formats as
                    // "N(0x1A)".
                    return string.Format("{0}({1})", g.FacName, g.FacCode);
                }
                else
                {
                    // An unknown code comes back as "0x" plus the uppercased code, so "1a" gives
                    // "0x1A".
                    return "0x" + code.ToUpper();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(this.GetType(), "DDListInit:GetManufacturerNameByMfrCode: " + code + ex.Message + ex.StackTrace);
            }
            // This line is reached only after an exception, such as a null code, so the caller
            // gets an empty string.
            return string.Empty;
        }

        public string GetModelByDevCode(string facCode, string DevCode)
        {
            // A bare code such as "2b" becomes "0x2B". Values that already contain "0x" or "All",
            // and null or empty values, are left as given.
            if (!string.IsNullOrEmpty(DevCode))
            {
                if (!DevCode.Contains("0x"))
                {
                    if (!DevCode.Contains("All"))
                        DevCode = "0x" + DevCode.ToUpper();
                }
            }
            try
            {
                DDFacNameAndModel g;
                string model;
                if (_list.TryGetValue(facCode.ToUpper(), out g))
                {
                    // Model keys are the file's device-code field exactly as written, so a match
                    // needs the same case and prefix. A null DevCode makes this call throw, and
                    // the method then returns an empty string.
                    if (g.Models.TryGetValue(DevCode, out model))
                    {
                        return string.Format("{0}({1})", model, DevCode);
                    }
                    else
                    {
                        return DevCode;
                    }                    
                }
                else
                {
                    return DevCode;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteInfo(this.GetType(), "DDListInit:GetModelByDevCode: " + facCode +DevCode + ex.Message + ex.StackTrace);
            }
            return string.Empty;
        }

        public void test()
        {
        }

        /// <summary>
        /// The first line is read and discarded as a header before the loop reads the remaining
        /// lines.
        /// </summary>
        void init()
        {
            string filePath = SDCUploadVarMenuSupport.ddLibraryListPath;

            if (!File.Exists(filePath))
            {
                LogHelper.WriteInfo(this.GetType(), "init:FileNotExist:" + filePath);
                return;
            }
            using (StreamReader sr = new StreamReader(filePath))
            {
                String line = sr.ReadLine();
                int ddCount = 0;
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    string[] array = Regex.Split(line, dataDelimiter);
                    // Rows with fewer than six fields are logged and skipped without being
                    // counted. Only fields 0 to 3 are used.
                    if (array.Length < 6)
                    {
                        LogHelper.WriteDebug(this.GetType(), line + " Split len err: " + array.Length);
                        continue;
                    }
                    ddCount++;
                    // Drops the first two characters of the manufacturer code field, so "0x1A"
                    // becomes the key "1A".
                    string pureFacCode = array[1].Substring(2);
                    DDFacNameAndModel g = null;
                    if (!_list.TryGetValue(pureFacCode, out g))
                    {
                        // FacCode is set only when a manufacturer is first seen, so later rows
                        // keep the first spelling.
                        g = new DDFacNameAndModel();
                        g.FacCode = array[1];
                    }

                    // The name is overwritten on every row, so the last row for a manufacturer
                    // sets its display name.
                    g.FacName = array[0];
                    string deviceName = array[2];
                    string deviceCode = array[3];

                    // A repeated device code under one manufacturer replaces the earlier model
                    // name instead of throwing.
                    if (g.Models.ContainsKey(deviceCode))
                        g.Models[deviceCode] = deviceName;
                    else
                        g.Models.Add(deviceCode,deviceName);
                    _list[pureFacCode] = g;
                }

                LogHelper.WriteDebug(this.GetType(), "ddList count: " + _list.Keys.Count + ", ddCount:" + ddCount);
            }
        }
    }
}
