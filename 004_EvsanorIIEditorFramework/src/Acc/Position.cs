namespace Evsanor.IIEditor.Framework.Acc
{
	/// <summary>
	/// The position a component is given in its item.
	/// </summary>
	public class Position
	{
	}
}
