/*
 * Lists the draw items of ParentNodeData as SDCDrawBaseListItem entries and keeps SDCDrawBaseDic,
 * a map from each item's draw-data SymbolID to its position in SDCItemList. AddItem and RemoveItem
 * keep the map in step with the list and subscribe or unsubscribe the grid to the draw data's
 * update, delete and rebuild events, choosing which ones by DisplayType. When one of those events
 * fires with a symbol ID, GetListItem resolves it through the map and the grid calls Update,
 * RemoveItem or Rebuild on the matching item. Drawing and tapping are handled by the OnDrawItem
 * and OnItemClicked handlers hooked in the constructor. Disposing the grid drops ParentNodeData
 * and removes every item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SDCModule.SDCDrawClass;
using SDCModule;
using XmasCE.IO.Log;
using SOLVIZA.SDCControls.DrawBaseListItem;
using SOLVIZA.SDCControls.Forms;
using SOLVIZA.SDCControls.DrawLayoutListItem;

namespace SOLVIZA.SDCControls.BaseComponent
{
    public class ucSDCDrawBasePageGrid : ucSDCBasePageGrid<SDCDrawBaseListItem>
    {
        #region Member Variables
        /// <summary>
        /// Source whose DrawList GenerateSubItemList walks; the Disposed handler only clears this
        /// reference and does not dispose the object.
        /// </summary>
        private SDCDrawBase _parentNodeData = null;

        /// <summary>
        /// This class sets it to 1 after an enabled item is tapped on an unlocked grid and never
        /// resets it.
        /// </summary>
        public byte subFormExitFlag = 0;

        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Properties
        public SDCDrawBase ParentNodeData
        {
            get { return _parentNodeData; }
            set { _parentNodeData = value; }
        }

        // DD Data Symbol ID to SDC List Item Mapping
        private Dictionary<uint, uint> _sdcDrawBaseDic = null;
        /// <summary>
        /// Values are positions in SDCItemList. Items whose SymbolID is 0 get no entry, so
        /// GetListItem cannot find them.
        /// </summary>
        public Dictionary<uint, uint> SDCDrawBaseDic
        {
            get { return _sdcDrawBaseDic; }
            set { _sdcDrawBaseDic = value; }
        }          
        #endregion
               
        #region Constructor & Deconstructor

        /// <summary>
        /// The map is created before anything can call AddItem, which writes to it.
        /// </summary>
        public ucSDCDrawBasePageGrid()
        {
            InitializeComponent();
            SDCDrawBaseDic = new Dictionary<uint, uint>();
            this.SuspendLayout();

            OnDrawItem += new OnDrawItemHandler(this.PageList_OnDrawItem);
            OnItemClicked += new OnItemClickedHandler(this.PageList_OnItemClicked);
            
            this.ResumeLayout();

            Disposed += new EventHandler(ucSDCRoundRectPageGrid_Disposed);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }

        #endregion

        /// <summary>
        /// Runs after disposal so that item removal and map clearing happen once the grid is gone.
        /// </summary>
        private void ucSDCRoundRectPageGrid_Disposed(object sender, EventArgs e)
        {
            ParentNodeData = null; //don't free the DD
            RemoveAllItems();
        }

        #region Methods

        //return if added new dynamic variables
        public virtual bool GenerateSubItemList()
        {
            // Becomes true if at least one CreateDynamicControl call returns true; stays false if
            // ParentNodeData or its DrawList is null.
            bool newAddItems = false;

            this.SuspendLayout();

            if (ParentNodeData != null && ParentNodeData.DrawList != null)
            {
                foreach (SDCDrawBase drawdata in ParentNodeData.DrawList)
                {
                    try
                    {
                        // A throwing draw item is logged and skipped, so the remaining entries of
                        // DrawList are still processed.
                        if (SDCDynamicControlsBuilder.CreateDynamicControl(this, drawdata)) newAddItems = true;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteDebug(this.GetType(), "GenerateSubItemList() err :" + ex.Message);
                    }
                }
            }
            else
            {
                if (ParentNodeData == null)
                    LogHelper.WriteDebug(this.GetType(), "===ParentNodeData is null===");
                else
                    LogHelper.WriteDebug(this.GetType(), "===ParentNodeData.DrawList is null===");
            }

            // Runs on every path, including the null cases, so TotalItemCount matches whatever the
            // list holds now.
            TotalItemCount = this.SDCItemList.Count;   //reset total item count to the number on list

            this.ResumeLayout();

            return newAddItems;
        }

        /// <summary>
        /// Returns true only when the base add succeeds and the draw data has a non-zero SymbolID;
        /// an item with SymbolID 0 may be added by the base yet returns false, with no map entry
        /// and no event wiring.
        /// </summary>
        public override bool AddItem(SDCDrawBaseListItem item)
        {
            bool bResult = false;

            if (item == null || item.ddDrawData == null)
            {
                LogHelper.WriteDebug(this.GetType(), "AddItem() item is null !");
                return bResult;
            }

            try
            {
                if(base.AddItem(item) == true && item.ddDrawData != null && item.ddDrawData.SymbolID != 0)
                {
                     // Stores Count - 1, the item's position if the base add placed it last. A
                     // SymbolID already in the map makes Dictionary.Add throw; the catch below
                     // logs it and the method returns false.
                     SDCDrawBaseDic.Add(item.ddDrawData.SymbolID, (uint)(SDCItemList.Count - 1));
                     RegisterDDDrawDataEvents(item.ddDrawData);
                     // Removing before adding leaves exactly one subscription even if the same
                     // item is added twice.
                     item.OnUpdatePageGrid -= new SDCControls.Forms.MethodInvoker(item_OnUpdatePageGrid);
                     item.OnUpdatePageGrid += new SDCControls.Forms.MethodInvoker(item_OnUpdatePageGrid);
                     bResult = true;
                }
            }
            catch (Exception ex)
            {
                // The log records SymbolID, label and list size to identify which item failed.
                LogHelper.WriteDebug(this.GetType(), string.Format("AddItem() err : {0},{1},{2},{3}", 
                    item.ddDrawData.SymbolID, item.ddDrawData.GetLabel(), SDCItemList.Count, ex.Message));
            }
            
            return bResult;
        }

        public override int RemoveItem(SDCDrawBaseListItem item)
        {
            // The base returns the removed position, or a negative value when the item was not
            // removed, in which case nothing else here runs.
            int indexInSDCItemList = base.RemoveItem(item);
            if (indexInSDCItemList >= 0)
            {
                item.OnUpdatePageGrid -= new SDCControls.Forms.MethodInvoker(item_OnUpdatePageGrid);
                UnRegisterDDDrawDataEvents(item.ddDrawData);
                SDCDrawBaseDic.Remove(item.ddDrawData.SymbolID);
                List<uint> remainingSymbolIDs = SDCDrawBaseDic.Keys.ToList();
                // A size mismatch is only logged; the reindexing below still runs.
                if (remainingSymbolIDs.Count != SDCItemList.Count)
                {
                    LogHelper.WriteFatal(this.GetType(), "SDCListItem count inconsist with Dic Count!!");
                }
                // Entries from the removed position onward are rewritten so that the key of the
                // i-th list item takes that item's Index. Example: with five items, removing
                // index 2 rewrites the keys of the items now at 2 and 3 and keeps 0 and 1.
                for (int i = indexInSDCItemList; i < SDCItemList.Count; i++)
                {
                    uint remainingSymbolID = SDCItemList[i].ddDrawData.SymbolID;
                    if (SDCDrawBaseDic.ContainsKey(remainingSymbolID))
                    {
                        // Each remaining entry takes the list item's own Index value, not the loop
                        // counter.
                        SDCDrawBaseDic[remainingSymbolID] = (uint)SDCItemList[i].Index;
                    }
                    else
                    {
                        LogHelper.WriteFatal(this.GetType(), "Dic Miss SDCListItem Key!!");
                    }
                }
                // The removed item is disposed here.
                item.Dispose();
            }
            return indexInSDCItemList;
        }

        public override void RemoveAllItems()
        {         
            base.RemoveAllItems();
            SDCDrawBaseDic.Clear();
        }

        /// <summary>
        /// Returns null when the grid is disposed, symbolID is 0 or less, the ID is not in the map,
        /// or the mapped position is not below Count. Example: ID 7 mapped to 3 with Count 3 gives
        /// null.
        /// </summary>
        protected SDCDrawBaseListItem GetListItem(int symbolID)
        {
            SDCDrawBaseListItem obj = null;

            if(this.IsDisposed == false) 
            {
                if (symbolID > 0)
                {
                    if (SDCDrawBaseDic.ContainsKey((uint)symbolID) == true && SDCItemList.Count > SDCDrawBaseDic[(uint)symbolID])
                    {
                        obj = SDCItemList[(int)SDCDrawBaseDic[(uint)symbolID]];
                    }
                }
            }
            return obj;
        }

        /// <summary>
        /// Returns false when no item matches, otherwise whatever the item's Update returns.
        /// </summary>
        protected bool UpdateListItem(UpdateType updateType, int symbolID)
        {
            SDCDrawBaseListItem obj = GetListItem(symbolID);
            if (obj == null)
            {
                return false;
            }
            return obj.Update(updateType, symbolID);
        }

        /// <summary>
        /// Refresh runs only when the item's Index lies on the current page. Example: ItemsPerPage
        /// 5 and CurrentPageIndex 1 cover indexes 5 to 9, so an item at 6 triggers a repaint and
        /// one at 2 does not.
        /// </summary>
        protected void DeleteElement(int symbolID)
        {
            SDCDrawBaseListItem obj = GetListItem(symbolID);
            if (obj == null)
            {
                return;
            }
            RemoveItem(obj);
            if (obj.Index >= (CurrentPageIndex * ItemsPerPage) && obj.Index < ((CurrentPageIndex + 1) * ItemsPerPage))
            {
                Refresh();
            }
            obj.Dispose();
            obj = null;
        }

        /// <summary>
        /// Items that are not SDCDrawLayoutListItem are ignored, since only they have Rebuild.
        /// </summary>
        protected void RebuildListItem(int symbolID)
        {
            SDCDrawLayoutListItem obj = GetListItem(symbolID) as SDCDrawLayoutListItem;
            if (obj == null)
            {
                return;
            }
            obj.Rebuild();
        }

        private void PageList_OnDrawItem(
         Graphics g, SDCDrawBaseListItem obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // A separator line is drawn for items whose draw data is not read-only real-time and
            // is neither a layout nor an image.
            bool isLine = !obj.ddDrawData.IsReadOnlyRealTime() && !(obj.ddDrawData is SDCDrawLayout) && !(obj.ddDrawData is SDCDrawImage);
            // The last argument is true when another row of the same height still fits below this
            // one. Example: Height 400, row height 80: a row ending at 320 gives true, one ending
            // at 400 gives false.
            SDCUIHelper.DrawNormalItem(g, itemRect, obj.HeadText, null, obj.UnitText, obj.TailText,
            obj.ItemStyle, isLine, obj.Checked, obj.IsDynamic, (itemRect.Bottom <= this.Height - itemRect.Height));
        }

        /// <summary>
        /// Taps are ignored while the item is disabled or the grid is Locked.
        /// </summary>
        protected virtual void PageList_OnItemClicked(SDCDrawBaseListItem obj)
        {
            if (obj.Enabled && !this.Locked)
            {
                obj.SDCListItem_Tapped(this, null);
                subFormExitFlag = 1;
            }
        }

        /// <summary>
        /// Raised by any single item, yet it refreshes the view of every non-disposed item, passing
        /// -1 as the symbol ID.
        /// </summary>
        public void item_OnUpdatePageGrid()
        {
            if (IsDisposed == false)
            {
                foreach(SDCDrawBaseListItem drawBaseListItem in SDCItemList)
                {
                    if (drawBaseListItem.IsDisposed == false)
                    {
                        drawBaseListItem.Update(UpdateType.UpdateView, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Null or disposed draw data gets no handlers. Each register helper removes before adding,
        /// so calling this again for the same data does not double the handlers.
        /// </summary>
        protected void RegisterDDDrawDataEvents(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                // DisplayType decides which events reach this grid. Menu and container styles get
                // rebuild and delete, most trend, text, list and bit styles get update and delete,
                // and EVENTLIST and unlisted styles get nothing.
                switch (ddDrawData.DisplayType)
                {
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_MENU:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TABBEDMENU:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_SLIDINGMENU:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_ACTION:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_DYNAMIC_CONTROL:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_STACKED_BAR:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_ATTRPAGELIST:
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_COLLECTION:
                        RegisterRebuildEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TRENDCURVELIVE:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TRENDHISTOGRAM:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_DIALOG_TIMEPERIOD:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TRENDHISTORYDATADYNAMIC:
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TRENDCURVEXYLIVEDYNAMIC:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TRENDCURVEXYHISTORYDYNAMIC:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_TEXT:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_LIST:
                    case menuItemDrawingStyles.BitEnumeration:
                    case menuItemDrawingStyles.Bit:
                        RegisterUpdateEvent(ddDrawData);
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_RECORDHISTORYLIST:
                        RegisterDeleteElementEvent(ddDrawData);
                        break;
                    case menuItemDrawingStyles.SDC_MENU_ITEM_DRAW_EVENTLIST:
                        break;
                }
            }
        }            

        /// <summary>
        /// Removes all three handlers whatever the DisplayType was, so it pairs with any branch of
        /// the registration switch.
        /// </summary>
        protected void UnRegisterDDDrawDataEvents(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                UnRegisterDeleteElementEvent(ddDrawData);
                UnRegisterRebuildEvent(ddDrawData);
                UnRegisterUpdateEvent(ddDrawData);
            }
        }

        #region Register & UnRegister handler

        // Update Event handler
        protected void RegisterUpdateEvent(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                // Removing first keeps at most one copy of this handler on the event.
                ddDrawData.SDCControlUpdateEvent -= new SDCControlUpdateEventHandler(SDCUpdateHelper);
                ddDrawData.SDCControlUpdateEvent += new SDCControlUpdateEventHandler(SDCUpdateHelper);
            }
        }

        protected void UnRegisterUpdateEvent(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                ddDrawData.SDCControlUpdateEvent -= new SDCControlUpdateEventHandler(SDCUpdateHelper);
            }
        }

        /// <summary>
        /// The item's Update result is returned to whoever raised the event.
        /// </summary>
        protected bool SDCUpdateHelper(UpdateType updateType, int symbolID)
        {
            return UpdateListItem(updateType, symbolID);
        }

        // Delete element handler
        protected void RegisterDeleteElementEvent(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && IsDisposed == false)
            {
                ddDrawData.SDCControlDeleteElementEvent -= new SDCControlDeleteElementEventHandler(SDCDeleteElementHelper);
                ddDrawData.SDCControlDeleteElementEvent += new SDCControlDeleteElementEventHandler(SDCDeleteElementHelper);
            }
        }

        protected void UnRegisterDeleteElementEvent(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                ddDrawData.SDCControlDeleteElementEvent -= new SDCControlDeleteElementEventHandler(SDCDeleteElementHelper);
            }
        }

        /// <summary>
        /// The uint ID is cast to int; a value above int.MaxValue becomes negative, GetListItem
        /// returns null and nothing is deleted.
        /// </summary>
        protected void SDCDeleteElementHelper(uint symbolID)
        {
            DeleteElement((int)symbolID);
        }

        // Rebuild Event handler
        protected void RegisterRebuildEvent(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                // Only SDCDrawLayout carries a rebuild event; other draw data is skipped without a
                // log.
                SDCDrawLayout ddDrawLayout = ddDrawData as SDCDrawLayout;
                if (ddDrawLayout != null)
                {
                    ddDrawLayout.SDCContainerRebuildEvent -= new SDCContainerRebuildEventHandler(SDCRebuildHelper);
                    ddDrawLayout.SDCContainerRebuildEvent += new SDCContainerRebuildEventHandler(SDCRebuildHelper);
                }
            }
        }

        protected void UnRegisterRebuildEvent(SDCDrawBase ddDrawData)
        {
            if (ddDrawData != null && ddDrawData.IsDisposed == false)
            {
                SDCDrawLayout ddDrawLayout = ddDrawData as SDCDrawLayout;
                if (ddDrawLayout != null)
                {
                    ddDrawLayout.SDCContainerRebuildEvent -= new SDCContainerRebuildEventHandler(SDCRebuildHelper);
                }
            }
        }

        /// <summary>
        /// Control.Invoke runs the rebuild on the grid's UI thread and blocks the raising thread
        /// until it finishes.
        /// </summary>
        public void SDCRebuildHelper(int symbolID)
        {
            Invoke((SDCControls.Forms.MethodInvoker)delegate
            {
               RebuildListItem(symbolID);
            });

        }          

        #endregion Register & UnRegister handler

        #endregion Methods
    }
}
