/*
 * Keeps the ordered list of flip-tab pages for one owner control. Adds, inserts, removals and
 * clears are mirrored into the owner's Controls, and the owner is refreshed after adds and
 * inserts. The non-generic IList members cast their argument to a page and forward to the typed
 * methods, ignoring other objects. RemoveAt also adjusts the owner's SelectedIndex.
 */
namespace SOLVIZA.Windows.Forms
{
	using System;
	using System.Collections;
	using SOLVIZA.Resources;

	public class ucFlipTabPageCollection : System.Collections.IList
	{
		private ucFlipTabControl Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}
		private System.Collections.Generic.List<ucFlipTabPage> _pages = new System.Collections.Generic.List<ucFlipTabPage>();
		private ucFlipTabControl _owner = null;

		public ucFlipTabPageCollection(ucFlipTabControl owner)
		{
			Owner = owner;
		}

		public void Add(ucFlipTabPage value)
		{
			// A page already in the list is skipped, so adding it twice neither duplicates it nor
			// adds it to Controls again.
			if (_pages.IndexOf(value) == -1)
			{
				_pages.Add(value);
				Owner.Controls.Add(value);
				Owner.Refresh();
			}
		}
		public virtual void Clear()
		{
			_pages.Clear();
			// This empties the owner's whole Controls collection, not only the entries that belong
			// to pages.
			Owner.Controls.Clear();
		}
		public bool Contains(ucFlipTabPage page)
		{
			return _pages.Contains(page);
		}
		public System.Collections.IEnumerator GetEnumerator()
		{
			return (System.Collections.IEnumerator)_pages.GetEnumerator();
		}
		public int IndexOf(ucFlipTabPage page)
		{
			return _pages.IndexOf(page);
		}
		public void Insert(int index, ucFlipTabPage tabPage)
		{
			_pages.Insert(index, tabPage);
			Owner.Controls.Add(tabPage);
			Owner.Refresh();
		}

		/// <summary>
		/// Out-of-range indices are ignored. The page leaves the list before the selection is
		/// stepped back, so SelectedIndex refers to the new list and the page leaving the owner's
		/// Controls is no longer found. Removing the selected first page assigns -1.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= _pages.Count) return;
			ucFlipTabPage page = _pages[index];
			_pages.RemoveAt(index);
			if (index <= Owner.SelectedIndex)
				Owner.SelectedIndex -= 1;
			Owner.Controls.Remove(page);
		}

		void System.Collections.ICollection.CopyTo(Array dest, int index)
		{
			// Copies through a snapshot array, so dest receives the pages in list order starting
			// at index.
			ucFlipTabPage[] arr = _pages.ToArray();
			arr.CopyTo(dest, index);
		}
		/// <summary>
		/// Returns the new page's position, the existing position for a page already present, or -1
		/// for a non-page value.
		/// </summary>
		int System.Collections.IList.Add(object value)
		{
			var page = value as ucFlipTabPage;
			if (page != null)
			{
				Add(page);
				return _pages.IndexOf(page);
			}
			return -1;
		}
		bool System.Collections.IList.Contains(object value)
		{
			var page = value as ucFlipTabPage;
			if (page != null) return _pages.Contains(page);
			return false;
		}
		int System.Collections.IList.IndexOf(object value)
		{
			var page = value as ucFlipTabPage;
			if (page != null) return _pages.IndexOf(page);
			return -1;
		}
		void System.Collections.IList.Insert(int index, object value)
		{
			var page = value as ucFlipTabPage;
			if (page != null) Insert(index, page);
		}
		void System.Collections.IList.Remove(object value)
		{
			var page = value as ucFlipTabPage;
			// A page not in the list gives IndexOf -1, which RemoveAt ignores.
			if (page != null) RemoveAt(_pages.IndexOf(page));
		}

		public int Count
		{
			get { return _pages.Count; }
		}
		public bool IsReadOnly
		{
			get { return false; }
		}

		public virtual ucFlipTabPage this[int index]
		{
			get { return _pages[index]; }
			// Only the list entry changes; the owner's Controls is not touched here.
			set { _pages[index] = value; }
		}

		bool System.Collections.ICollection.IsSynchronized
		{
			get { return false; }
		}

		object System.Collections.ICollection.SyncRoot
		{
			get { return this; }
		}

		// IList
		bool System.Collections.IList.IsFixedSize
		{
			get { return false; }
		}
		object System.Collections.IList.this[int index]
		{
			get { return this[index]; }
			// A value of another type throws InvalidCastException at the cast.
			set { this[index] = (ucFlipTabPage)value; }
		}
		void System.Collections.IList.Clear()
		{
			Clear();
		}
		bool System.Collections.IList.IsReadOnly
		{
			get { return false; }
		}
		void System.Collections.IList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		int System.Collections.ICollection.Count
		{
			get { return _pages.Count; }
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return (System.Collections.IEnumerator)_pages.GetEnumerator();
		}
	}
}
