namespace Evsanor.IIEditor.Framework
{
	/// <summary>
	/// A component that plays or records media; its status is part of the item's state.
	/// </summary>
	public interface IMediaComponent
	{
		MediaStatus MediaStatus { get; set; }
		bool UseEncryption { set; }
		void AddFileReference(string uriRef);
	}
}
