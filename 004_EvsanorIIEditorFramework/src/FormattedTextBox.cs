using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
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
		private float _zoomFactor = 1;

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

		/// <summary>
		/// Mono's RichTextBox keeps its ZoomFactor and draws without it: this box shows its RTF with
		/// every font size that many times as large, and answers the RTF with the sizes that were set.
		/// </summary>
		public new float ZoomFactor
		{
			get { return _zoomFactor; }
			set
			{
				if (_zoomFactor == value)
					return;
				_zoomFactor = value;
				if (_rtf != null)
					SetRtf();
			}
		}

		public new string Rtf
		{
			get { return (_zoomFactor == 1) ? base.Rtf : _rtf; }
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
			base.Rtf = (_zoomFactor == 1) ? _rtf : Regex.Replace(_rtf, @"\\(\\|fs(\d+))", Zoom);
			Select(0, 0);
			ScrollToCaret();
		}

		/// <summary>An escaped backslash as it is, a font size (in half points) zoomed.</summary>
		private string Zoom(Match control)
		{
			if (!control.Groups[2].Success)
				return control.Value;
			return @"\fs" + (int)Math.Round(int.Parse(control.Groups[2].Value) * _zoomFactor);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			if (_rtf != null && IsHandleCreated)
				SetRtf();
		}
	}
}
