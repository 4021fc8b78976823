/*
 * Keeps a typed list of ListOption objects that is mirrored into a list box's object collection.
 * Once InnerItems is set, every insert, remove, replace or clear on this list is repeated on that
 * list box collection through the CollectionBase hooks, so the two lists stay in the same order.
 * OnValidate rejects anything that is not exactly a ListOption before the change is made. The
 * nested designer editor opens the standard collection dialog and gives new options numbered IDs.
 * When the dialog closes, it rebuilds the list box collection from the edited list and notifies
 * the change service so the designer sees the edit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// The Editor attribute makes the property grid open ItemsEditor for properties of this type.
    /// </summary>
    [Editor( typeof ( Items.ItemsEditor ), typeof ( UITypeEditor ) ), TypeConverter( typeof ( Evsanor.IIEditor.Framework.Serialization.ItemsTypeConverter ) )]
    public class Items : CollectionBase
    {
        /// <summary>
        /// The items collection that corresponds to the object collection of a list box.
        /// </summary>
        protected System.Windows.Forms.ListBox.ObjectCollection mItems;

        /// <summary>
        /// Gets or sets the object collection of the associated list box.
        /// </summary>
        public System.Windows.Forms.ListBox.ObjectCollection InnerItems
        {
            get
            {
                return mItems;
            }
            set
            {
                // Assigning a collection does not copy the current items into it; only changes
                // made afterwards are mirrored.
                mItems = value;
            }
        }

        /// <summary>
        /// Gets or sets a particular item with the collection.
        /// </summary>
        public ListOption this[int index] {
            // The cast holds because OnValidate lets only ListOption values into the list.
            get { return ( (ListOption)List[index] ); }
            set { List[index] = value; }
        }
    
        /// <summary>
        /// Adds the specified item to the end of the collection.
        /// </summary>
        public int Add(ListOption value) {
            return ( List.Add( value ) );
        }

        /// <summary>
        /// Determines the index for a particular item within the collection.
        /// </summary>
        public int IndexOf(ListOption value) {
            return ( List.IndexOf( value ) );
        }
    
        /// <summary>
        /// Inserts the specified item at the specified index withing the collection.
        /// </summary>
        public void Insert(int index, ListOption value) {
            List.Insert( index, value );
        }

        /// <summary>
        /// Remove the specified item.
        /// </summary>
        public void Remove(ListOption value) {
            List.Remove( value );
        }

        /// <summary>
        /// Determines if the collection contains the specified item.
        /// </summary>
        public bool Contains(ListOption value) {
            return ( List.Contains( value ) );
        }

        /// <summary>
        /// Clears the list box items.
        /// </summary>
        protected override void OnClear() {
            // OnClear runs before the inner list is emptied, and it clears the whole list box
            // collection, including entries that were never added through this list.
            if (mItems != null) {
                mItems.Clear();
            }
        }

        /// <summary>
        /// Inserts the item completely.
        /// </summary>
        protected override void OnInsertComplete(int index, object value) {
            // this is only really necessary because we can't control when an item
            // is inserted from the collection editor, so we catch it afterwards.
            if ((this.mItems != null) && (!mItems.Contains(value)))
            {
                // Inserting at the same index keeps both lists aligned; the Contains check stops
                // an object that is already mirrored from appearing twice.
                mItems.Insert(index, value);
            }
        }

        /// <summary>
        /// Removes the item compeletely.
        /// </summary>
        protected override void OnRemoveComplete(int index, object value) {
            if (mItems != null) {
                // The removal is by value, so the list box drops its first matching entry rather
                // than the entry at index.
                mItems.Remove(value);
            }
        }

        /// <summary>
        /// On the set function insert the item within the associated object collection.
        /// </summary>
        protected override void OnSet(int index, object oldValue, object newValue) {
            if (mItems != null) {
                // Replacing by index relies on both collections having the same order and length.
                mItems[index] = newValue;
            }
        }

        /// <summary>
        /// On validation of the objects within the collection insure that they are
        /// of type ListOption.
        /// </summary>
        protected override void OnValidate(object value) {
            // The exact type comparison rejects subclasses of ListOption as well.
            if (value.GetType() != typeof ( ListOption ))
                throw new ArgumentException( "value must be of type ListOption.", "value" );
        }

        /// <summary>
        /// Initialization of the inner items object collection.
        /// </summary>
        internal class ItemsEditor : System.ComponentModel.Design.CollectionEditor
        {
            /// <summary>
            /// Seeded from the list box count on each EditValue call and increased once per created
            /// option, so new IDs continue after the existing entries.
            /// </summary>
            private int itemCount;

            public ItemsEditor(Type type): base( type )
            {
            }

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider sp, object value)
            {
                Items ci = value as Items;
                // The starting count is read from the list box collection, not from this list.
                itemCount = ci.mItems.Count;
                // Show the string collection editor by default.
                Items items = base.EditValue(context, sp, value) as Items;
            
                // When we close the editor, synchronize the values.
                if (items != null)
                {
                    // After the dialog closes, the list box is emptied and refilled in the edited
                    // order, which replaces whatever the hooks mirrored during editing.
                    items.InnerItems.Clear();
                    foreach (object comboItem in items)
                    {
                        items.InnerItems.Add(comboItem);
                    }

                    //Mark combo as dirty.
                    (context.Container as IComponentChangeService).OnComponentChanged(value, null, null, null);		   

                }
                // Returns null when the base editor does not hand back an Items instance.
                return items;
            }
        
            protected override void ShowHelp()
            {
                base.ShowHelp ();
            }

            /// <summary>
            /// function that is called when the item is created within the design area
            /// of the editor.
            /// </summary>
            protected override object CreateInstance(Type myType)
            {
                itemCount++;
                ListOption option = (ListOption)base.CreateInstance(myType);
                // With 3 existing entries, the first new option gets "04" and the next "05"; the
                // 10th gets "010", because the zero is always prefixed.
                option.ID = "0" + Convert.ToString(itemCount);
                return option;
            }
        
        }
    }

}
