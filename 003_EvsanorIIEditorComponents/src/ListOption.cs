using System;
using System.ComponentModel;
using System.Drawing;
using Evsanor.IIEditor.Framework.Attribute;
using Evsanor.IIEditor.Framework.Serialization;

namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// Class representing each option in a EFFECTIVELYListOption Component
	/// <remarks>
	/// Available to <see cref="EFFECTIVELYListOptions"/>
	/// </remarks>
	/// </summary>
	[Serializable]
	[SerializablePropertiesAttribute("ForeColor,Text,ID,TextFont")]
	public class ListOption
	{
		/// <summary>
		/// Stores the Text property
		/// </summary>
		private string mText		= "Text goes here";
		/// <summary>
		/// Stores the ID property
		/// </summary>
		private string mID			= "01";
		/// <summary>
		/// Stores the ForeColor property
		/// </summary>
        private Color mfColor		= SystemColors.WindowText;
		/// <summary>
		/// Stores the TextFont property
		/// </summary>
        private Font mFont	= new Font("Tahoma", 12f );

		/// <summary>
		/// Overload Constructor taking two arguments
		/// </summary>
		/// <param name="text"><see cref="Text"/></param>
		/// <param name="id"><see cref="ID"/></param>
		public ListOption(string text, string id)
		{
			this.mText			= text;
			this.mID			= id;
		}

		/// <summary>
		/// Overload Constructor taking one argument
		/// </summary>
		/// <param name="text"><see cref="Text"/></param>
		public ListOption(string text ) : this(text,"01")
		{
		}

		/// <summary>
		/// Overload Constructor taking no arguments
		/// </summary>
		public ListOption(  ) : this("Option")
		{
		}

		/// <summary>
		/// Gets/Sets the text of the Option
		/// </summary>
		public string Text
		{
			get { return mText;  }
			set 
			{
				if ( value.Trim().Length == 0 )
					throw new ApplicationException("The \"Text\" property can not have only blank characters"); 
				mText = value; 
			}
		}

		/// <summary>
		/// Gets/Sets the ID of the Option
		/// </summary>
		public string ID
		{
			get { return mID; }
			set { mID = value; }
		}

		/// <summary>
		/// Overrides ToString(); returns the string representation of the text.
		/// </summary>
		/// <returns>String representation of the Text</returns>
		public override string ToString()
		{
			return this.mText;
		}

		public Color ForeColor
		{
			get { return mfColor; }
			set { mfColor = value; }
		}

		public Font TextFont
		{
			get { return mFont; }
			set { mFont = value; }
		}

	}
}
