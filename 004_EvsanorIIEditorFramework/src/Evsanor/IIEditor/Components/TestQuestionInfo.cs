/*
 * Declares an empty InfoItem class and a ComponentBase subclass for test question information. The
 * subclass lists Version, UpdateTime and Items as browsable and serializable, and sizes itself to
 * a 10 x 10 control at the origin.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

using System.Windows.Forms;
using System.Runtime.InteropServices;

using Evsanor.IIEditor.Framework;
using Evsanor.IIEditor.Framework.Acc;
using Evsanor.IIEditor.Framework.Accommodation;
using Evsanor.IIEditor.Framework.Attribute;

namespace Evsanor.IIEditor.Components
{
    public class InfoItem
    {
        public InfoItem() { }
    }

    /// <summary>
    /// The serializer accepts names from this list as well as from ComponentBase's list, so
    /// DisplayName, Size, Location and the other base properties are still written.
    /// </summary>
    [Evsanor.IIEditor.Framework.Attribute.BrowsableProperties("Version,UpdateTime,Items")]
    [Evsanor.IIEditor.Framework.Attribute.SerializableProperties("Version,UpdateTime,Items")]
    [TypeConverter(typeof(Evsanor.IIEditor.Framework.Serialization.ComponentConverter))]
    [ComVisible(false)]
	public class TestQuestionInfoComponent : ComponentBase
	{
        /// <summary>
        /// The base constructor runs first, so this InitializeComponent replaces the base Name
        /// "ExternalItem" with "TestQuestionInfo".
        /// </summary>
        public TestQuestionInfoComponent()
        {
            Visible = true;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TestQuestionInfoComponent
            // 
            this.Name = "TestQuestionInfo";
            this.Location = new System.Drawing.Point(0,0);
            this.Size = new System.Drawing.Size(10,10);
            this.ResumeLayout(false);
        }

        #region Rendering and event firing methods

        public override void UpdateControl()
        {
        }

        #endregion
    }
}
