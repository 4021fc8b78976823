/*
 * The answer choices of a component. Items added from text get the next free two-digit ID
 * ("01", "02", ...), which the components use as control names and state tokens.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Evsanor.IIEditor.Framework
{
	[Serializable]
	[Editor(typeof(ResponseItemCollection.ResponseItemsEditor), typeof(UITypeEditor))]
	public class ResponseItemCollection : CollectionBase
	{
		[NonSerialized] private CollectionChangeEventHandler _callback;
		[NonSerialized] private bool _editing;

		public void SetCallback(CollectionChangeEventHandler callback)
		{
			this._callback = callback;
		}

		public ResponseItem this[int index]
		{
			get { return (ResponseItem)List[index]; }
			set { List[index] = value; }
		}

		public int Add(ResponseItem value)
		{
			return List.Add(value);
		}

		public void AddRange(string[] answers)
		{
			foreach (string answer in answers)
			{
				ResponseItem item = new ResponseItem(answer);
				item.ID = NextID();
				List.Add(item);
			}
		}

		public void AddRange(ResponseItem[] items)
		{
			foreach (ResponseItem item in items)
			{
				item.ID = NextID();
				List.Add(item);
			}
		}

		public ResponseItem FindByID(string id)
		{
			foreach (ResponseItem item in List)
			{
				if (item.ID == id)
					return item;
			}
			return null;
		}

		/// <summary>
		/// The largest weight among the items marked correct, or 0 when none is: the most that
		/// one picked item can score.
		/// </summary>
		public decimal GetMaximumCorrectWeight()
		{
			decimal maxWeight = 0;
			foreach (ResponseItem item in List)
			{
				if (item.Correct)
					maxWeight = Math.Max(item.Weight, maxWeight);
			}
			return maxWeight;
		}

		/// <summary>
		/// Marks correct the items whose ID, after the prefix, is one of the IDs given, and the
		/// others not.
		/// </summary>
		public void SetCorrect(StringCollection ids, string prefix)
		{
			foreach (ResponseItem item in List)
			{
				item.Correct = ids.Contains(prefix + item.ID);
			}
		}

		/// <summary>
		/// Reports every ID that more than one item carries.
		/// </summary>
		public bool Validate(ArrayList errors)
		{
			bool valid = true;
			Hashtable ids = new Hashtable();
			foreach (ResponseItem item in List)
			{
				if (ids.ContainsKey(item.ID))
				{
					errors.Add(new ErrorReport("Responses", string.Format("The ID {0} is used by more than one response", item.ID), ERROR_LEVEL.Error));
					valid = false;
				}
				ids[item.ID] = item;
			}
			return valid;
		}

		/// <summary>
		/// The answers joined by commas, as they are written in a source text.
		/// </summary>
		public override string ToString()
		{
			string[] answers = new string[Count];
			for (int i = 0; i < Count; i++)
				answers[i] = this[i].ToString();
			return string.Join(",", answers);
		}

		private string NextID()
		{
			int number = Count + 1;
			while (FindByID(number.ToString("00")) != null)
				number++;
			return number.ToString("00");
		}

		protected override void OnInsertComplete(int index, object value)
		{
			FireChanged(CollectionChangeAction.Add);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			FireChanged(CollectionChangeAction.Remove);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			FireChanged(CollectionChangeAction.Refresh);
		}

		private void FireChanged(CollectionChangeAction action)
		{
			if (_callback != null && !_editing)
				_callback(this, new CollectionChangeEventArgs(action, null));
		}

		/// <summary>
		/// Edits the items in a dialog: new items get the next two-digit ID, and the component hears
		/// of the change once, when the dialog has set the items, not at each item it puts back.
		/// </summary>
		internal class ResponseItemsEditor : CollectionEditor
		{
			private int itemCount = 0;

			public ResponseItemsEditor(Type type) : base(type) {}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider sp, object value)
			{
				ResponseItemCollection items = value as ResponseItemCollection;
				if (items == null)
					return base.EditValue(context, sp, value);
				this.itemCount = items.Count;
				items._editing = true;
				try
				{
					base.EditValue(context, sp, items);
				}
				finally
				{
					items._editing = false;
				}
				items.FireChanged(CollectionChangeAction.Refresh);
				return items;
			}

			protected override object CreateInstance(Type itemType)
			{
				ResponseItem item = (ResponseItem)base.CreateInstance(itemType);
				item.ID = (++this.itemCount).ToString("00");
				return item;
			}
		}
	}
}
