using System;
using System.Xml.Serialization;

namespace Evsanor.IIEditor.Framework.Accommodation
{
	public sealed class Requests
	{
		public const int vtsColorSchemes = 29;
		public const int vtsFontSizes = 30;
	}


	/// <summary>
	/// Serializable class to enable Color accommodation info downloaded
	/// in StateItems XML to used in renderer.
	/// </summary>
	public class ColorScheme
	{
		/// <summary>
		/// Name represents one of the options for accommodation -
		/// ie. NCAR_HC_BK
		/// </summary>
		[XmlAttribute]
		public string Name;

		/// <summary>
		/// Back color of above option
		/// </summary>
		[XmlAttribute("BackColor")]
		public int BackColor;

		/// <summary>
		/// Fore color of above option
		/// </summary>
		[XmlAttribute("ForeColor")]
		public int ForeColor;
	}

	
	/// <summary>
	/// Serializable class to enable Color accommodation collections
	/// to be serialized and represente in XML
	/// </summary>
	[XmlRoot("ColorSchemes")]
	public class ColorAccommodation
	{
		/// <summary>
		/// Represents one of the Schemes in the "Schemes" array
		/// </summary>
		[XmlAttribute]
		public string SelectedColorScheme;

		/// <summary>
		/// Collection of Color Schemes
		/// </summary>
		[XmlElement("ColorScheme")]
		public ColorScheme[] Schemes;

		/// <summary>
		/// Object with selected accommodation option
		/// </summary>
		public ColorScheme SelectedScheme
		{
			get
			{
				foreach(ColorScheme cs in Schemes)
					if(cs.Name.Equals(this.SelectedColorScheme))
						return cs;
				return null;
			}
		}
	}


	/// <summary>
	/// Serializable class to enable Font accommodation info downloaded
	/// in StateItems XML to used in renderer.
	/// </summary>
	public class FontScheme
	{
		/// <summary>
		/// Name represents one of the options for accommodation -
		/// ie. NCAR_FONT_08
		/// </summary>
		[XmlAttribute]
		public string Name;

		/// <summary>
		/// Font size of the above option
		/// </summary>
		[XmlAttribute]
		public int Size;
	}


	/// <summary>
	/// Serializable class to enable Font accommodation collections
	/// to be serialized and represente in XML
	/// </summary>
	[XmlRoot("FontSizes")]
	public class FontAccommodation
	{
		/// <summary>
		/// Name of the selected accommodation option
		/// </summary>
		[XmlAttribute("SelectedFontSize")]
		public string SelectedFont;

		/// <summary>
		/// Collection of Font Schemes
		/// </summary>
		[XmlElement("FontSize")]
		public FontScheme[] Schemes;

		/// <summary>
		/// Object with selected accommodation option
		/// </summary>
		public FontScheme SelectedScheme
		{
			get
			{
				foreach(FontScheme fs in Schemes)
					if(fs.Name.Equals(this.SelectedFont))
						return fs;
				return null;
			}
		}
	}

	/// <summary>
	/// Serializable class to enable Time accommodation collections
	/// to be serialized and represente in XML
	/// </summary>
	[XmlRoot("TimeFactor")]
	public class TimeAccommodation
	{
		private double _factor = -1;

		[XmlAttribute("Factor")]
		public double Factor
		{
			get{ return _factor; }
			set {_factor = value;}
		}

	}

	public class AccommodationService : IAccommodationService
	{
		private FontAccommodation mFontAccommodation;
		private ColorAccommodation mColorAccommodation;
		private TimeAccommodation mTimeAccommodation;

		public AccommodationService()
		{
		}

		public FontAccommodation FontAccommodation
		{
			set{mFontAccommodation = value;}
			get{return mFontAccommodation;}
		}

		public ColorAccommodation ColorAccommodation
		{
			get{return mColorAccommodation;}	 
			set{mColorAccommodation = value;}
		}

		public TimeAccommodation TimeAccommodation
		{
			get{ return mTimeAccommodation; }
			set { mTimeAccommodation = value;}
		}
	}
}
