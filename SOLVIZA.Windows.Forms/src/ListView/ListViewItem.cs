/*
 * Represents one row of a ucListView. It holds the row's rectangle, index, colors and bound data,
 * and paints itself when OnDraw is called. Painting uses a caller-supplied Draw delegate if one is
 * set. Otherwise the built-in renderer places each cell's text or operation buttons in the
 * column's horizontal span and the row's vertical span. SetItemData rebinds the data and repaints
 * in one step, and Dispose only drops the references to the list view, the data and the delegate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.ListView 
{
    public class ListViewItem : IDisposable {
        #region prop
        public delegate void DrawHandle(Graphics g);
        /// <summary>
        /// When set, this delegate replaces DefaultDraw entirely, and nothing else is painted for
        /// the row, not even the background.
        /// </summary>
        DrawHandle _Draw = null;
        public DrawHandle Draw {
            get {
                return _Draw;
            }
            set {
                _Draw = value;
            }
        }
        private ucListView _ListView;
        public ucListView ListView { get => _ListView; private set => _ListView = value; }
        private System.Drawing.Rectangle _Rect;
        public System.Drawing.Rectangle Rect { get => _Rect; internal set => _Rect = value; }
        public int X {
            get {
                return Rect.X;
            }
        }
        public int Y {
            get {
                return Rect.Y;
            }
        }
        public int Height {
            get {
                return Rect.Height;
            }
        }
        public int Width {
            get {
                return Rect.Width;
            }
        }
        
        private int _RowIndex;
        public int RowIndex { get => _RowIndex; internal set => _RowIndex = value; }
        private System.Drawing.Brush _BackBrush;
        internal Brush BackBrush { get => _BackBrush; set => _BackBrush = value; }
        private System.Drawing.Color _ForeColor;
        private System.Drawing.Color ForeColor { get => _ForeColor; set => _ForeColor = value; }
        private object _BindingData;
        public object BindingData { get => _BindingData; set => _BindingData = value; }
        #endregion 
        bool disposed = false;

        /// <summary>
        /// The cast to object binds the call to the object overload below instead of to this
        /// constructor again.
        /// </summary>
        internal ListViewItem(ucListView listView, int rowIdx, Rectangle rect, Color foreClr, Brush backBrush, string[] rowTexts)
            : this(listView,rowIdx, rect, foreClr, backBrush, (object)rowTexts) { 
                    }
        internal ListViewItem(ucListView listView, int itemIdx, Rectangle rect, Color foreClr, Brush backBrush, object itemData) {
            ListView = listView;         
            Rect = rect;
            RowIndex = itemIdx;
            ForeColor = foreClr;
            BackBrush = backBrush;
            BindingData = itemData;
        }
        /// <summary>
        /// 绘制并返回绘制矩形大小
        /// </summary>
        public Rectangle SetItemData(Graphics g, object data)
        {
            // Rect is not recomputed here, so the returned rectangle is the one given at
            // construction or last set internally.
            this.BindingData = data;
            OnDraw(g);
            return this.Rect;
        }

        public virtual void OnDraw(Graphics g) {
            if(Draw!=null)Draw(g);
            else DefaultDraw(g);
        }

        private void DefaultDraw(Graphics g) {
            if (g == null) return;
            // The background fill comes first so that cell text and operation buttons are drawn on
            // top of it.
            g.FillRectangle(BackBrush, Rect);
            string[] rowTexts=null;
            // Only List<string> and string[] are understood; any other bound object gives null and
            // leaves the row showing just its background.
            if (BindingData is List<string>)
                rowTexts = (BindingData as List<string>).ToArray();
            else
                rowTexts = BindingData as string[];
            if (rowTexts != null) {
                int textLength = rowTexts.Length;
                int totalColm = ListView.ColumnCount;
                for (int c = 0; c < totalColm; c++) {
                    ListViewColumn column = ListView.Columns[c];
                    // Operation columns are painted whether or not the row has text for them, and
                    // any text at that index is ignored.
                    if (column is OperationListViewColumn) {
                        OperationListViewColumn opCol = column as OperationListViewColumn;
                        opCol.DrawOperations(g, false, new Rectangle(column.Rect.Left,Rect.Top, column.Rect.Width, Rect.Height));
                    }
                    else if (c < textLength && rowTexts[c] != null) {
                        // Cells past the end of the text array, or holding null, stay blank; for
                        // example, three texts over five columns fill columns 0 to 2 only.
                        GraphicsHelper.DrawString(g, rowTexts[c], ListView.RowFont, ForeColor,
                            new Rectangle(column.Rect.Left, Rect.Top, column.Rect.Width, Rect.Height),
                            column.Alignment, true);
                    }
                }
            }
        }

        #region dispose
        /// <summary>
        /// The finalizer path only sets the flag; managed references are released only when Dispose
        /// is called explicitly.
        /// </summary>
        ~ListViewItem() {
            Dispose(false);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            if (disposed)
                return;
            // BackBrush is not released here, so the brush remains the responsibility of whoever
            // passed it in.
            if (disposing) {
                BindingData = null;
                ListView = null;
                Draw = null;
            }
            disposed = true;
        }
        #endregion
    }
}
