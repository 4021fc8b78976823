/*
 * Label for one response item that copies the item's ID, weight, font and text; selecting it
 * switches the background between the parent's color and a highlight color.
 */
using System.Drawing;
using System.Windows.Forms;
using Evsanor.IIEditor.Framework;

namespace Evsanor.IIEditor.Components
{
    public class ResponseLabel:Label
    {
        private bool _Selected = false;
        
        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// The setter only records the state without recoloring; Select(bool) does both.
        /// </summary>
        public bool Selected {
            get { return _Selected; }
            set { _Selected = value; }
        }

        private decimal _weight;
        public decimal Weight
        {
            get { return _weight; }
        }

        private Color _backColor = SystemColors.Window;
        private Color _selectColor = Color.Yellow;
        private string _id = string.Empty;

        #region constructor

        /// <summary>
        /// Both colors are captured once here, so later changes to the parent's color are not
        /// followed.
        /// </summary>
        public ResponseLabel(ResponseItem item, Color parentBackColor, Color highlightColor)
        {
            // set the background color based on its parent's background color
            _backColor = this.BackColor = parentBackColor;
            _selectColor = highlightColor;
            // set the ID
            _id = item.ID;
            // set the weight
            _weight = item.Weight;
            // set text
            this.Text = ProcessLabelText(item.TextAnswer);
            // set font to item font
            this.Font = item.Font;
            // The control name is "lbl" followed by the item ID, for example "lbl12".
            this.Name = string.Format("lbl{0}", item.ID);
        }

        #endregion

        /// <summary>
        /// Runs of spaces are first collapsed to single spaces, then each space is widened to
        /// three: "a  b c" becomes "a b c" and then "a   b   c".
        /// </summary>
        private string ProcessLabelText(string inputText){
            // this methot makes sure there are three spaces between words
            while (inputText.IndexOf("  ") > -1) {
                inputText = inputText.Replace("  ", " ");
            }
            return inputText.Replace(" ", "   ");
        }

        // this method will just flip the color without regard to the state
        public void Select()
        {
            // Each call toggles the current state, so two calls restore the original color.
            Select(!_Selected);
        }

        public void Select(bool selectState)
        {
            _Selected = selectState;
            // The color is taken from the stored fields, not from the label's current BackColor.
            this.BackColor = _Selected ? _selectColor : _backColor;
        }
    }
}
