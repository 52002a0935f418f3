using System;
using System.Runtime.InteropServices;
using SDCModule.SDCDataExchange;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// A container of the DD's menus (menu, table, page, dialog, window): FillSelfForTable draws
    /// its children into DrawList, Destroy drops them again.
    /// </summary>
    public class SDCDrawLayout : SDCDrawBase
    {
        public SDCDrawLayout(IntPtr item) : base(item)
        {
        }

        /// <summary>
        /// Raised after FillSelfForTable has drawn the children anew.
        /// </summary>
        public SDCContainerRebuildEventHandler SDCContainerRebuildEvent;

        /// <summary>
        /// Draws the layout the way FillSelfForTable does; methodCall is the method whose dialog
        /// shows it, IntPtr.Zero outside methods.
        /// </summary>
        public void FillSelf(uint symbolID, menuHist hist, IntPtr methodCall)
        {
            FillSelfForTable(symbolID, hist);
        }

        /// <summary>
        /// A menu of one item is shown as a table (menuHist.expTblDlg).
        /// </summary>
        public bool IsSingleMenuItem
        {
            get { return item != IntPtr.Zero && SDCItemGetChildCount(item) == 1; }
        }

        public virtual void FillSelfForTable(uint symbolID, menuHist hist)
        {
            if (symbolID != SymbolID)
            {
                foreach (SDCDrawBase child in DrawList)
                {
                    SDCDrawLayout layout = child as SDCDrawLayout;
                    if (layout != null)
                    {
                        layout.FillSelfForTable(symbolID, hist);
                    }
                }
                return;
            }

            Destroy(SymbolID);
            int count = SDCItemGetChildCount(item);
            for (int i = 0; i < count; i++)
            {
                IntPtr child = SDCItemGetChild(item, i);
                if (child != IntPtr.Zero)
                {
                    DrawList.Add(Create(child));
                }
            }
            if (SDCContainerRebuildEvent != null)
            {
                SDCContainerRebuildEvent((int)SymbolID);
            }
        }
    }

    public class SDCDrawMenu : SDCDrawLayout
    {
        public SDCDrawMenu(IntPtr item) : base(item)
        {
        }

        /// <summary>Draws the menu's items the first time it is opened.</summary>
        public void FillButton()
        {
            if (DrawList.Count == 0)
                FillSelfForTable(SymbolID, new menuHist() { parentStyle = menuItemDrawingStyles.mds_menu });
        }
    }

    public class SDCDrawTable : SDCDrawLayout
    {
        public SDCDrawTable(IntPtr item) : base(item)
        {
        }
    }

    public class SDCDrawPage : SDCDrawLayout
    {
        public SDCDrawPage(IntPtr item) : base(item)
        {
        }
    }

    public class SDCDrawDialog : SDCDrawLayout
    {
        public SDCDrawDialog(IntPtr item) : base(item)
        {
        }

        public int ExternButtonCount { get; set; }
    }

    public class SDCDrawWindow : SDCDrawLayout
    {
        public SDCDrawWindow(IntPtr item) : base(item)
        {
        }
    }

    /// <summary>
    /// The device's root menu and its upload-variables menu, drawn from the loaded device.
    /// </summary>
    public class SDCDrawMainTable : SDCDrawTable
    {
        [DllImport(SDCMacro.DDImport)]
        private static extern IntPtr SDCDeviceGetRootMenu(IntPtr device);

        [DllImport(SDCMacro.DDImport)]
        private static extern IntPtr SDCDeviceGetUploadMenu(IntPtr device);

        public SDCDrawMainTable() : base(IntPtr.Zero)
        {
        }

        /// <summary>
        /// The DD's upload-variables menu once GenerateUploadVariableMenu found it; it is drawn into
        /// the root table's DrawList too, where the main form looks it up by its symbol.
        /// </summary>
        public SDCDrawLayout UploadVariableMenu { get; protected set; }

        /// <summary>
        /// Draws the root menu of the device the engine has loaded; false without a device.
        /// </summary>
        public bool GenerateRootTables()
        {
            IntPtr device = SDCModule.SDCInstance.CurrentSDCDLL.CurrentDevice;
            IntPtr root = device == IntPtr.Zero ? IntPtr.Zero : SDCDeviceGetRootMenu(device);
            if (root == IntPtr.Zero)
            {
                return false;
            }
            SetItem(root);
            FillSelfForTable(SymbolID, new menuHist() { parentStyle = menuItemDrawingStyles.mds_do_not_use });
            return true;
        }

        public bool GenerateUploadVariableMenu()
        {
            IntPtr device = SDCModule.SDCInstance.CurrentSDCDLL.CurrentDevice;
            IntPtr menu = device == IntPtr.Zero ? IntPtr.Zero : SDCDeviceGetUploadMenu(device);
            if (menu == IntPtr.Zero)
            {
                return false;
            }
            UploadVariableMenu = new SDCDrawLayout(menu);
            UploadVariableMenu.FillSelfForTable(UploadVariableMenu.SymbolID, new menuHist() { parentStyle = menuItemDrawingStyles.mds_menu });
            DrawList.Add(UploadVariableMenu);
            return UploadVariableMenu.DrawList.Count > 0;
        }

        /// <summary>
        /// Passes an engine notification (NotifyUIUpdateAsync) to the drawn items it concerns.
        /// </summary>
        public void UpdateFromRootTable(UpdateType updateType, int symbolID)
        {
            Update(updateType, symbolID);
        }

        public void DestroyAllTables()
        {
            Destroy(SymbolID);
            if (UploadVariableMenu != null)
            {
                UploadVariableMenu.Dispose();
                UploadVariableMenu = null;
            }
        }
    }
}
