using System;
using System.Collections.Generic;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.Forms;

namespace SOLVIZA.SDCControls.BaseComponent
{
    /// <summary>
    /// Paged list of SDC list items: the items are kept in SDCItemList, each knows its position
    /// (Index) and asks for its row to be redrawn through OnUpdateListItem. Rows are 70 high; the
    /// page holds as many as the height takes. It fills the screen between the title bar and the
    /// SDC toolbar unless the form places it elsewhere.
    /// </summary>
    public class ucSDCBasePageGrid<T> : ucGenericPageGrid<T, T> where T : SDCListItemData
    {
        public const int ListItemHeight = 70;

        private readonly List<T> _SDCItemList = new List<T>();
        public List<T> SDCItemList
        {
            get { return _SDCItemList; }
        }

        public ucSDCBasePageGrid()
        {
            GetPageData = GetSDCPageData;
            Location = new System.Drawing.Point(0, 120);
            Size = new System.Drawing.Size(480, 620);
        }

        protected override void OnResize(EventArgs e)
        {
            RowCount = Math.Max(1, (Height - TopMargin - BottomMargin) / ListItemHeight);
            base.OnResize(e);
        }

        private List<T> GetSDCPageData(int pageIndex)
        {
            int start = pageIndex * ItemsPerPage;
            if (start >= _SDCItemList.Count)
                return new List<T>();
            return _SDCItemList.GetRange(start, Math.Min(ItemsPerPage, _SDCItemList.Count - start));
        }

        public virtual bool AddItem(T item)
        {
            if (item == null)
                return false;
            item.Index = _SDCItemList.Count;
            _SDCItemList.Add(item);
            item.OnUpdateListItem += Item_OnUpdateListItem;
            TotalItemCount = _SDCItemList.Count;
            return true;
        }

        /// <summary>Returns the position the item had, or -1 when it is not in the list.</summary>
        public virtual int RemoveItem(T item)
        {
            int index = _SDCItemList.IndexOf(item);
            if (index >= 0)
            {
                item.OnUpdateListItem -= Item_OnUpdateListItem;
                _SDCItemList.RemoveAt(index);
                for (int i = index; i < _SDCItemList.Count; i++)
                    _SDCItemList[i].Index = i;
                TotalItemCount = _SDCItemList.Count;
            }
            return index;
        }

        /// <summary>The items stand where the device's list keeps its item controls: clearing the
        /// controls (the select forms' undo) clears the items too.</summary>
        protected override System.Windows.Forms.Control.ControlCollection CreateControlsInstance()
        {
            return new ItemControls(this);
        }

        private class ItemControls : System.Windows.Forms.Control.ControlCollection
        {
            private readonly ucSDCBasePageGrid<T> grid;

            public ItemControls(ucSDCBasePageGrid<T> owner) : base(owner)
            {
                grid = owner;
            }

            public override void Clear()
            {
                base.Clear();
                grid.RemoveAllItems();
            }
        }

        public virtual void RemoveAllItems()
        {
            foreach (T item in _SDCItemList)
                item.OnUpdateListItem -= Item_OnUpdateListItem;
            _SDCItemList.Clear();
            TotalItemCount = 0;
        }

        /// <summary>Redraws the page when the changed item is on it.</summary>
        private void Item_OnUpdateListItem(int listItemIndex)
        {
            if (IsDisposed || listItemIndex / ItemsPerPage != CurrentPageIndex)
                return;
            if (InvokeRequired)
                BeginInvoke((Action)Invalidate);
            else
                Invalidate();
        }
    }
}
