/*
 * Serializable description of a token: an ID, a name, a layout box, an alignment, a colour, flags,
 * and an answer held as object. _type records the answer's kind and has no public setter. Only an
 * Image passed to a constructor makes it IMAGE; assigning RtfAnswer forces RTF. Copy builds a new
 * token from the same answer, so the kind is worked out again, then copies the other properties
 * one by one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;

using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Serialization;
using Evsanor.IIEditor.Components;

namespace Evsanor.IIEditor.Components
{
	[Serializable]
	public class TokenItem
	{
		private Font _font;
		private bool _multipleTargets;
		private decimal _Weight = new decimal( 0.1 );
		private string _ID					= "01";
		private string _Name			= string.Empty;
		private object _Answer	= string.Empty;
		/// <summary>
		/// RTF is the default, so a token built with no answer, or with any answer that is not an
		/// Image, reports RTF.
		/// </summary>
		private TOKEN_TYPE _type = TOKEN_TYPE.RTF;
		private HorizontalAlignment _alignment =
						HorizontalAlignment.Center;
    	private Color _TokenColor = SystemColors.Window;

		private int _top;
		/// <summary>
		/// A new token's box is 115 wide and 19 high at (0,0).
		/// </summary>
		private int _height			= 19;
		private int _left;
		private int _width			= 115;
		
		private bool _enabled		= true;

		public string ID
		{
			get { return this._ID; }
			set
			{	this._ID   = value;				}
		}
		public string Name
		{
			get { return this._Name; }
			set
			{
				this._Name = value;
			}
		}
		/// <summary>
		/// Read-only: it changes only through a constructor or the RtfAnswer setter.
		/// </summary>
		public TOKEN_TYPE Type
		{
			get { return this._type; }
		}
		public HorizontalAlignment Alignment
		{
			get { return this._alignment; }
			set { this._alignment = value; }
		}
		public int Left
		{
			get { return this._left; }
			set { this._left = value; }
		}
		public int Top
		{
			get { return _top; }
			set { this._top = value; }
		}
		public int Height
		{
			get {  return this._height; }
			set { this._height = value; }
		}
		public int Width
		{
			get { return this._width; }
			set { this._width = value; }
		}
		public bool Enabled
		{
			get { return this._enabled; }
			set {	this._enabled = value;	}
		}
		[Editor(typeof(TextTypeEditor),typeof(UITypeEditor))]
		public string RtfAnswer
		{
			get
			{
				// IMAGE tokens return null. For RTF, an answer that is not a string also yields
				// null because of the "as" cast.
				if ( this._type != TOKEN_TYPE.RTF ) return null;
				return this._Answer as string;
			}
			set 
			{
				// Any assignment, null included, switches the token to RTF and replaces an image
				// answer.
				this._type = TOKEN_TYPE.RTF;
				this._Answer = value;
			}
		}

		public bool MultipleTargets
		{
			get { return _multipleTargets; }
			set { _multipleTargets = value; }
		}
		
		public Color TokenColor
		{
			get {	return this._TokenColor;	}
			set {	this._TokenColor = value;	}
		}


		#region Class members
		public TokenItem() 
		{
		}
		/// <summary>
		/// Overload Constructor taking one argument
		/// </summary>		
		public TokenItem(object Answer)
		{			
			_Answer = Answer;
			// A Bitmap gives IMAGE; "{\rtf1..." and "plain" both end up RTF, the second only
			// through the default.
			if ( Answer is System.Drawing.Image )
				this._type = TOKEN_TYPE.IMAGE;
			else if ( this._Answer is String && (this._Answer as String).StartsWith("{") )
				this._type = TOKEN_TYPE.RTF;
		}
		/// <summary>
		/// Overload Constructor taking three arguments
		/// </summary>		
		/// <param name="ID">ID of the token</param>
		/// <param name="Answer">Answer</param>
		public TokenItem(string ID, object Answer, bool isCorrect)
			: this(Answer)
		{			
			// The chained constructor has already stored the answer and set its kind before the ID
			// is assigned.
			this._ID		= ID;
		}
	
		/// <summary>
		/// Copy this instance.
		/// </summary>
		/// <returns>Copy of this instance.</returns>
		public virtual TokenItem Copy()
		{
			//Create a copy
			TokenItem copy = new TokenItem( this._Answer );
			// The answer object is shared by reference with the copy. _font and _Weight are not
			// carried over, so the copy keeps its own defaults for those.
			copy.ID	= this.ID;
			copy.Name = this.Name;
			copy.Alignment = this.Alignment;
			copy.Left = this.Left;
			copy.Top = this.Top;
			copy.Height = this.Height;
			copy.Width = this.Width;
			copy.Enabled = this.Enabled;
			copy.MultipleTargets = this.MultipleTargets;
			copy.TokenColor = this.TokenColor;

			//Return the copy
			return copy;
			
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Overrides ToString(); returns the string representation of the answer.
		/// Supports the GraphicResponse type.
		/// </summary>
		/// <returns>String representation of the Answer</returns>
		public override string ToString()
		{
			// A null answer is replaced by an empty string, so ToString returns "" instead of
			// throwing. A GraphicResponse answer with ID "03" prints "Selected Image: 03".
			if ( this._Answer == null ) 
				this._Answer = string.Empty;
			
			if ( this._Answer is Evsanor.IIEditor.Framework.GraphicResponse )
				return string.Format( "Selected Image: {0}", this._ID );
				
			return this._Answer.ToString();
		}
		#endregion

	}
}
