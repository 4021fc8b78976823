/*
 * Holds the position, size, appearance and token settings of one target as plain get/set
 * properties, with no validation or side effects. The SerializableProperties attribute names the
 * properties to be persisted, and Serializable allows the whole object to be binary serialized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Evsanor.IIEditor.Framework.Attribute;


namespace Evsanor.IIEditor.Components
{
	/// <summary>
	/// Summary description for TargetItem.
	/// </summary>
    [SerializableProperties("ID,Name,Left,Top,Height,Width,TokenID,Border,TargetColor,NoToken,MultipleTokens,GroupID")]
    [Serializable]
    public class TargetItem
    {
        #region members
		/// <summary>
		/// ID, name, TokenID and GroupID stay null until assigned.
		/// </summary>
		private string _ID;
		private int _top;
		private int _left;
        private string _name;
        private string _tokenID;
        private BorderStyle _borderStyle;
        /// <summary>
        /// Both token flags start false; nothing here keeps them consistent with TokenID.
        /// </summary>
        private bool _noToken = false;
        private bool _multipleTokens = false;
        private string _groupID;


        /// <summary>
        /// Default size of a new target in pixels, used until Height and Width are set.
        /// </summary>
        private int _height=19;
        private int _width=115;

        /// <summary>
        /// Transparent by default, so a target with no colour set lets its background show through.
        /// </summary>
        private Color _TargetColor = Color.Transparent;
        #endregion

        #region public properties
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Name
        {
            get { return  _name; }
            set { _name = value; }
        }

        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        public string TokenID
        {
            get { return _tokenID; }
            set { _tokenID = value; }
        }
        public BorderStyle Border
        {
            get { return _borderStyle; }
            set { _borderStyle = value; }
        }
        public Color TargetColor
        {
            get { return _TargetColor; }
            set { _TargetColor = value; }
        }
        public bool NoToken 
        {
            get { return _noToken; }
            set 
            { 
                _noToken = value; 
            }
        }

        public bool MultipleTokens
        {
            get { return _multipleTokens; }
            set { _multipleTokens = value; }
        }
        public string GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }
        #endregion
    }

}
