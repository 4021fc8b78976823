/*
 * Presents a TableControl's rows as an IList by passing every call on to the table's Controls
 * collection. Nothing is stored here, so the count, order and indexes are those of the table's
 * children and change with them.
 */
using System;
using System.Collections;
using LayoutControl.Controls;

namespace LayoutControl.Collections
{
	/// <summary>
	/// The rows of a TableControl: a view of its RowControl children.
	/// </summary>
	public class RowCollection : IList
	{
		private TableControl _owner;

		public RowCollection(TableControl owner)
		{
			_owner = owner;
		}

		public RowControl this[int index]
		{
			// Each child is cast, so every child of the table must be a RowControl.
			get { return (RowControl)_owner.Controls[index]; }
			set
			{
				_owner.Controls.RemoveAt(index);
				Insert(index, value);
			}
		}

		public int Add(RowControl row)
		{
			_owner.Controls.Add(row);
			// Controls.Add appends, so the new row is the last child.
			return Count - 1;
		}

		public void Remove(RowControl row)
		{
			_owner.Controls.Remove(row);
		}

		public int Count
		{
			get { return _owner.Controls.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _owner.Controls.GetEnumerator();
		}

		public void CopyTo(Array array, int index)
		{
			_owner.Controls.CopyTo(array, index);
		}

		public void Clear()
		{
			_owner.Controls.Clear();
		}

		public bool Contains(object value)
		{
			return _owner.Controls.Contains(value as RowControl);
		}

		public int IndexOf(object value)
		{
			return _owner.Controls.IndexOf(value as RowControl);
		}

		public void Insert(int index, object value)
		{
			// Appends the row and then moves it. With three rows, Insert(1, r) first puts r at 3,
			// then SetChildIndex moves it to 1, shifting the old rows 1 and 2 to 2 and 3.
			Add((RowControl)value);
			_owner.Controls.SetChildIndex((RowControl)value, index);
		}

		public void RemoveAt(int index)
		{
			_owner.Controls.RemoveAt(index);
		}

		int IList.Add(object value) { return Add((RowControl)value); }
		void IList.Remove(object value) { Remove((RowControl)value); }
		object IList.this[int index] { get { return this[index]; } set { this[index] = (RowControl)value; } }
		bool IList.IsReadOnly { get { return false; } }
		bool IList.IsFixedSize { get { return false; } }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
	}
}
