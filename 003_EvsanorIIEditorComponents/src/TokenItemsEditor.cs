/*
 * A CollectionBase of TokenItem objects with a designer collection editor. The owner registers a
 * callback with SetCallback. FireItemCollectionChanged invokes that callback at most once unless
 * forced, and the nested editor forces it after every edit dialog. The editor numbers each new
 * item by continuing from the count of items present when editing began.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// Collection of token items, edited in the designer through TokenItemsEditor.
    /// </summary>
    [Serializable]
    [global::System.ComponentModel.TypeConverterAttribute(typeof(global::Evsanor.IIEditor.Framework.Serialization.ItemsTypeConverter))]
    [global::System.ComponentModel.EditorAttribute(typeof(TokenItemCollection.TokenItemsEditor), typeof(UITypeEditor))]
    public class TokenItemCollection : CollectionBase
    {
        #region Private Members
        /// <summary>
        /// NonSerialized keeps the handler and its target out of binary serialization, so a
        /// deserialized collection has no callback until SetCallback is called again.
        /// </summary>
        [NonSerialized]private CollectionChangeEventHandler _callback;
        /// <summary>
        /// Set after the first notification and never reset, so later unforced notifications are
        /// dropped.
        /// </summary>
        private bool isNotified = false;
        #endregion
        #region Public API
        public void SetCallback(CollectionChangeEventHandler callback)
        {
            _callback = callback;
        }

        protected void FireItemCollectionChanged(CollectionChangeAction action)
        {
            FireItemCollectionChanged(action, false);
        }

        protected void FireItemCollectionChanged(CollectionChangeAction action, bool forceNotify)
        {
            if (_callback != null && (isNotified == false || forceNotify == true))
            {
                // The changed element is passed as null, so receivers learn only the action.
                _callback.DynamicInvoke(new object[] { this, new CollectionChangeEventArgs(action, null) });
                isNotified = true;
            }
        }

        #region Working with items

        public TokenItem this[int index]
        {
            get
            {
                return (TokenItem)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(TokenItem value)
        {
            // InnerList bypasses CollectionBase's OnInsert and OnValidate hooks, unlike the
            // indexer, which goes through List.
            return InnerList.Add(value);
        }
        #endregion

        #endregion

        #region Items Editor Implementation

        internal class TokenItemsEditor : CollectionEditor
        {
            private int itemCount = 0;

            public TokenItemsEditor(Type type)
                : base(type)
            {
            }
            protected override bool CanRemoveInstance(object value)
            {
                return base.CanRemoveInstance(value);
            }

            protected override object SetItems(object editValue, object[] value)
            {
                return base.SetItems(editValue, value);
            }

            /// <summary>Base class override that counts the existing items
            /// and notifies the collection once editing is done
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider sp, object value)
            {
                TokenItemCollection items = value as TokenItemCollection;
                // Starting count for numbering new items; zero for a null value or a value of
                // another type.
                itemCount = (items == null) ? 0 : items.InnerList.Count;

                // A null value is replaced with an empty collection so the dialog has something to
                // edit; a value of another type yields null and is returned unchanged.
                TokenItemCollection potentialItems = (value == null) ? new TokenItemCollection() : value as TokenItemCollection;
                base.EditValue(context, sp, potentialItems);
                if (potentialItems != null)
                {
                    value = potentialItems;
                    // Forced so the owner hears about every completed edit, even after an earlier
                    // notification.
                    potentialItems.FireItemCollectionChanged(CollectionChangeAction.Add, true);
                    return potentialItems;
                }

                return value;
            }

            protected override object CreateInstance(Type myType)
            {
                itemCount++;
                TokenItem item = (TokenItem)base.CreateInstance(myType);
                // IDs are the running count with a leading "0": with three existing items the next
                // new ones get "04" and "05", and with nine existing items the next gets "010".
                item.ID = "0" + Convert.ToString(itemCount);
                return item;
            }

        }
        #endregion
    }
}
