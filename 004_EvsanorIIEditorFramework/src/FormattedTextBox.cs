using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace Evsanor.IIEditor.Framework
{
	/// <summary>
	/// A RichTextBox that keeps the formatting of its RTF: Mono formats the whole text anew in the
	/// box's font and colour when the window is made (if either was set before) and when its colour
	/// is set, so the box sets the RTF again then. The text that the RTF leaves uncoloured takes
	/// the box's colour. Mono leaves the caret, and the view, at the end of a text that is set;
	/// the box shows it from its first line.
	/// </summary>
	public class FormattedTextBox : RichTextBox
	{
		private string _rtf;

		static FormattedTextBox()
		{
			// Mono takes the first font of a line of several fonts for a kerning font, then lays out
			// every line that begins in that font wrongly (and fails when it takes it twice).
			Type line = typeof(RichTextBox).Assembly.GetType("System.Windows.Forms.Line");
			FieldInfo kerningFonts = (line == null) ? null : line.GetField("kerning_fonts", BindingFlags.NonPublic | BindingFlags.Static);
			if (kerningFonts != null)
				kerningFonts.SetValue(null, new NoKerningFonts());
		}

		private class NoKerningFonts : Hashtable
		{
			public override void Add(object key, object value) { }
		}

		public new string Rtf
		{
			get { return base.Rtf; }
			set
			{
				_rtf = value;
				SetRtf();
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (_rtf != null)
				SetRtf();
		}

		private void SetRtf()
		{
			base.Rtf = _rtf;
			Select(0, 0);
			ScrollToCaret();
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			if (_rtf != null && IsHandleCreated)
				SetRtf();
		}
	}
}
