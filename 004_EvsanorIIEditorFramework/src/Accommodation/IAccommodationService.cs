namespace Evsanor.IIEditor.Framework.Accommodation
{
	/// <summary>
	/// The colour and font accommodations a component applies.
	/// </summary>
	public interface IAccommodationService
	{
		ColorAccommodation ColorAccommodation { get; }
		FontAccommodation FontAccommodation { get; }
	}
}
