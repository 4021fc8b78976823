using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Xml.Serialization;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// This Class represents a collection of <see cref="TargetItem"/> objects
	/// </summary>
	/// <remarks>
	/// Available to all Components that have a TargetItems property of this type
	/// e.g.:<see cref="EFFECTIVELYTarget"/>
	/// </remarks>
	[Serializable]
	[TypeConverter( typeof( ItemsTypeConverter ) )]
	[Editor( typeof( TargetItemsEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
	public class TargetItemCollection : CollectionBase
	{
		#region Design Time Collection Changed

		[NonSerialized] private CollectionChangeEventHandler _callback;
		private bool isNotified	= false;
		
		public void SetCallback( CollectionChangeEventHandler callback )
		{
			this._callback = callback;
		}

		protected void FireItemCollectionChanged( CollectionChangeAction action )
		{
			this.FireItemCollectionChanged( action, false );
		}
		
		protected void FireItemCollectionChanged( CollectionChangeAction action, bool forceNotify )
		{
			if ( this._callback != null )
			{
				if ( !this.isNotified || forceNotify )
				{
					this._callback.DynamicInvoke( this, new CollectionChangeEventArgs( action, null ) );
					this.isNotified = true;
				}
			}
		}

		#endregion
		/// <summary>
		/// Gets/Sets the TargetItem at the given index
		/// </summary>
		public TargetItem this[int index]
		{
			get { return (TargetItem)base.List[index]; }
			set	{ base.List[index] = value; }
		}

		/// <summary>
		/// Adds the given <see cref="TargetItem"/> to this TargetItemCollection
		/// </summary>
		/// <param name="value"><see cref="TargetItem"/> to add</param>
		/// <returns>The index at which the <c>value</c> was inserted</returns>
		public int Add( TargetItem value )
		{
			return base.InnerList.Add( value );
		}
		
		#region TargetItemsEditor
		/// <summary>
		/// This class provides advanced Collection Editing support to for 
		/// TargetItemCollection objects.
		/// <br>
		/// Items that are added into any TargetItemCollection are given a default
		/// ID that follows the number of items already in the collection.
		/// </br>
		/// </summary>
		/// <remarks>
		/// Available to <see cref="TargetItemCollection">TargetItemCollection</see>
		/// Applies to any property in any EFFECTIVELY component that contains a
		/// TargetItemCollection
		/// </remarks>
		internal class TargetItemsEditor : CollectionEditor
		{
			private int itemCount		= 0;
			/// <summary>
			/// Constructor for TargetItemsEditor
			/// </summary>
			/// <param name="type">Type of object to Add</param>
			public TargetItemsEditor( Type type ) : base( type ) {} 

			protected override bool CanRemoveInstance( object value )
			{
				return base.CanRemoveInstance (value);
			}

			protected override object SetItems( object editValue, object[] value )
			{
				return base.SetItems (editValue, value);
			}

			public override object EditValue( ITypeDescriptorContext context
				, System.IServiceProvider sp, object value )
			{
				TargetItemCollection StoredCollection	= value as TargetItemCollection;
				this.itemCount			= StoredCollection == null ? 0 : StoredCollection.InnerList.Count;
				TargetItemCollection NewCollection		= value == null 
					? new TargetItemCollection() : value as TargetItemCollection;
				
				base.EditValue( context, sp, NewCollection );
				if ( NewCollection != null )
				{
					value				= NewCollection;
					NewCollection.FireItemCollectionChanged( CollectionChangeAction.Add, true );
					return NewCollection;
				}
				return value;
			}
			protected override object CreateInstance( Type myType )
			{
				itemCount ++;
				TargetItem NewItem	= (TargetItem)base.CreateInstance( myType );
				NewItem.ID			= "0" + Convert.ToString( itemCount );
				return NewItem;
			}
		} 
		#endregion

	}
}
