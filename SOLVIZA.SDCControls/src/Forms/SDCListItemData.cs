/*
 * Holds what one paged-grid row shows: heading, tail and unit text, colour, style and check state.
 * Visible changes are reported through OnUpdateListItem, which carries the row's Index. Colour,
 * style and check notify only on a real change; the three texts notify on every assignment. Help,
 * Enabled and IsDynamic never notify. Disposal runs at most once: it clears subscribers and texts,
 * and marks the item disposed.
 */
using System;
using System.Drawing;

namespace SOLVIZA.SDCControls.Forms
{
    public partial class SDCListItemData : IDisposable
    {
        /// <summary>
        /// Handlers receive only the Index, not the item.
        /// </summary>
        public event OnUpdateListItemEventHandler OnUpdateListItem;

        /// <summary>
        /// Stays -1 until a caller assigns a position; notifications carry whatever value it holds.
        /// </summary>
        protected int _Index = -1;
        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                _Index = value;
            }
        }

        object _Tag;
        public object Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        protected bool _IsDisposed = false;
        public bool IsDisposed
        {
            get
            {
                return _IsDisposed;
            }
        }

        /// <summary>
        /// Holds the theme back colour captured at construction; subclasses assign it back to
        /// remove a highlight.
        /// </summary>
        protected Color originalColor;
        protected Color _BackColor;
        public Color BackColor
        {
            get
            {
                return _BackColor;
            }
            set
            {
                // Comparing first suppresses redundant grid notifications.
                if (this.BackColor != value)
                {
                    _BackColor = value;
                    if (OnUpdateListItem != null)
                    {
                        OnUpdateListItem(this.Index);
                    }
                }
            }
        }

        protected string _HeadText = string.Empty;
        public string HeadText
        {
            get
            {
                return _HeadText;
            }
            set
            {
                // Notifies even when the new text equals the old one.
                _HeadText = value;
                if (OnUpdateListItem != null)
                {
                    OnUpdateListItem(this.Index);
                }
            }
        }

        protected string _TailText = string.Empty;
        public string TailText
        {
            get
            {
                return _TailText;
            }
            set
            {
                _TailText = value;
                if (OnUpdateListItem != null)
                {
                    OnUpdateListItem(this.Index);
                }
            }
        }

        protected string _UnitText = string.Empty;
        public string UnitText
        {
            get
            {
                return _UnitText;
            }
            set
            {
                _UnitText = value;
                if (OnUpdateListItem != null)
                {
                    OnUpdateListItem(this.Index);
                }
            }
        }

        /// <summary>
        /// Help, Enabled and IsDynamic are plain storage and raise no grid notification.
        /// </summary>
        string _Help;
        public string Help
        {
            get { return _Help; }
            set { _Help = value; }
        }

        bool _Enabled;
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        bool _IsDynamic;
        public bool IsDynamic
        {
            get { return _IsDynamic; }
            set { _IsDynamic = value; }
        }

        protected SOLVIZA.Windows.Forms.ListItemStyle _ItemStyle = SOLVIZA.Windows.Forms.ListItemStyle.DetailArrow;
        public SOLVIZA.Windows.Forms.ListItemStyle ItemStyle
        {
            get
            {
                return _ItemStyle;
            }
            set
            {
                // Like BackColor, an unchanged style raises no notification.
                if (this.ItemStyle != value)
                {
                    _ItemStyle = value;
                    if (OnUpdateListItem != null)
                    {
                        OnUpdateListItem(this.Index);
                    }
                }
            }
        }

        protected bool _Checked = false;
        public bool Checked
        {
            get
            {
                return _Checked;
            }
            set
            {
                // Unchanged values raise no notification.
                if (this.Checked != value)
                {
                    _Checked = value;
                    if (OnUpdateListItem != null)
                    {
                        OnUpdateListItem(this.Index);
                    }
                }
            }
        }

        public SDCListItemData()
        {
            // Both colour fields start at the theme colour. Assigning that same colour later
            // therefore raises nothing.
            originalColor = _BackColor = SOLVIZA.Resources.ThemesManager.Theme.BackColor;
            this.Help = string.Empty;
            this.Enabled = true;
            this.IsDynamic = false;
            this.Tag = null;
        }

        public virtual void SDCListItem_Tapped(object sender, EventArgs e) { }

        /// <summary>
        /// Forces a redraw of this row when nothing that notifies has changed.
        /// </summary>
        public void TriggerOnUpdateListItem()
        {
            if (OnUpdateListItem != null)
            {
                OnUpdateListItem(this.Index);
            }
        }

        #region Dispose
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer runs the same cleanup with disposing false; the steps below do not depend
        /// on that flag.
        /// </summary>
        ~SDCListItemData()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes a repeated Dispose, or a finalizer run after Dispose, a no-op.
            if (this.IsDisposed)
                return;

            if (disposing)
            {

            }

            //手動釋放包
            OnUpdateListItem = null;
            //釋放內部資料
            this.Enabled = false;
            // The event was already cleared, so these text setters notify no one.
            HeadText = null;
            Help = null;
            TailText = null;
            UnitText = null;

            // Set last, so IsDisposed turns true only after the cleanup above has run.
            _IsDisposed = true;
        }
        #endregion Dispose
    }
}
