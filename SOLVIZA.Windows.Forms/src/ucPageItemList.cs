/*
 * Provides page lists whose checked-item value is the item itself. It also provides an item list
 * that draws a style-dependent mark at each row's right edge and lets a callback override how
 * active rows are drawn.
 */
namespace SOLVIZA.Windows.Forms
{
	public class ucPageList<T> : ucGenericPageList<T, T>
	{
		public ucPageList()
		{
		}

		protected override T GetCheckedDictionaryValue(T value)
		{
			return value;
		}
	}

	public class ucPageItemList<T> : ucPageList<T>
	{
		public delegate bool OnDrawActiveItemHandler(int rowIndex, T bindObj, bool active);
		public OnDrawActiveItemHandler OnDrawActiveItem = null;
		
		/// <summary>
		/// Disposes without managed cleanup, swallows any exception, then calls FlushMemory in
		/// every case.
		/// </summary>
		~ucPageItemList()
		{
			try
			{
				Dispose(false);
			}
			catch { }
			finally
			{
				SOLVIZA.Windows.GCHelper.FlushMemory();
			}
		}

		public ucPageItemList() { }

		protected override void DrawItem(System.Drawing.Graphics g, int totalRowIndex, T bindingObj, System.Drawing.Rectangle itemRect, System.Drawing.Font textFont, System.Drawing.Font secondtextFont, System.Drawing.Brush textBrush)
		{
			System.Drawing.Image img = null;
			// Radio marks only the selected row and Check marks rows in checkedItems. Next and
			// Custom draw no mark, and any other style uses _Image.
			if (ItemStyle == ListItemStyle.Radio)
			{
				if (this.SelectedRowIndex == totalRowIndex) img = _CheckedImage;
				else img = _Image;
			}
			else if (ItemStyle == ListItemStyle.Next)
			{
				// next item have not image;
			}
			else if (ItemStyle == ListItemStyle.Check)
			{
				if (this.checkedItems.ContainsKey(totalRowIndex)) img = _CheckedImage;
				else img = _Image;
			}
			else if (ItemStyle == ListItemStyle.Custom)
			{
			}
			else
			{
				img = _Image;
			}
			// The mark sits 2 px from the right edge and is centred vertically: a 16x16 mark in a
			// 200x40 row at (0,0) lands at (182,12).
			if (img != null)
				GraphicsHelper.DrawImageWithDefaultColorKey(g,
					img,
					new System.Drawing.Rectangle(itemRect.Left + itemRect.Width - 2 - img.Width, itemRect.Top + (itemRect.Height - img.Height) / 2, img.Width, img.Height), Alignment.MiddleCenter);
			// With a mark, the text area shrinks by img.Width + 2, so a 16 px image takes 18 px.
			if (OnDrawItem != null)
				OnDrawItem(g, bindingObj, new System.Drawing.Rectangle(
					itemRect.Left,
					itemRect.Top,
					itemRect.Width - (img == null ? 0 : img.Width + 2),
					itemRect.Height
					), textFont, secondtextFont, textBrush);
		}

		protected override void DrawActiveItem(int rowIndex, T bindObj, bool active, ListItemStyle itmeStyle)
		{
			if (OnDrawActiveItem != null)
			{
				// The callback's result replaces active, and the base then draws with the Next
				// style instead of ItemStyle.
				active = OnDrawActiveItem(rowIndex, bindObj, active);
				base.DrawActiveItem(rowIndex, bindObj, active, ListItemStyle.Next);
			}
			else
			{
				base.DrawActiveItem(rowIndex, bindObj, active, ItemStyle);
			}
		}
    }
}
