/*
 * Declares shared enums for the drag cursor kind, graphic dock side and token kind, plus an
 * interface for components whose content is read and set as RTF.
 */
using System.Windows.Forms;
namespace Evsanor.IIEditor.Components
{
	public enum DragCursorType
	{
		None=0,
		DragIcon=1,
		Custom=2
	}//end enum DragCursorType
	public enum DDGraphicDockStyle
	{
		Right=0,
		Left=1
	}//end enum DDGraphicDockStyle

	public interface ITextComponent
	{
		string Rtf{get;set;}
	}//end interface ITextComponent

	public enum TOKEN_TYPE
	{
		TEXT=0,
		IMAGE=1,
		RTF=2
	}//end enum TOKEN_TYPE
}//end namespace Evsanor.IIEditor.Components
