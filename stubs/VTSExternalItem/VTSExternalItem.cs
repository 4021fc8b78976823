/*
 * Stand-in for the test driver's type library VTSExternalItem (a COM interop assembly that is
 * not available here): the interfaces between the driver and an external item, with the members
 * the item code calls, and the enums it names.
 */
using System.Runtime.InteropServices;

namespace VTSExternalItem
{
	/// <summary>
	/// Information an item asks the driver for.
	/// </summary>
	public enum Request
	{
		AccessionNumber = 1,
		RegistrationID,
		ExamineeTempDirectory,
		QueryForResponse,
		PackageSeries,
		LibraryPath,
		CompletePathName,
		GamePath,
		FlashMediaSource,
		ITEM_NAME,
		ITEM_PATH,
		MEDIA_URL,
		SaveDirectory,
		reqGetColorAccommodation = 29,
		reqGetFontAccommodation = 30
	}

	public enum NavigationCommand
	{
		vtsNavCmdBack = 1,
		vtsNavCmdNext,
		ExitActiveItem,
		commandSaveState
	}

	public enum vtsMsgBoxStyle
	{
		vtsMsgOK = 0,
		vtsMsgInformation = 64
	}

	/// <summary>
	/// The driver, as an item calls it.
	/// </summary>
	[ComVisible(true)]
	public interface INCSExternalParent
	{
		void LogNote(string module, string note, ref object[] args);
		void LogError(int number, string description, string detail, string module, string method, int code, ref object[] args);
		void LogWarning(string description, string module, ref object[] args);
		void InfoRequest(Request request, ref object data, ref object result);
		void Navigate(NavigationCommand command);
		void ShowMessage(string text, vtsMsgBoxStyle style, string title);
		void CloseMessage();
	}

	/// <summary>
	/// An external item, as the driver calls it. Sizes and positions are in twips.
	/// </summary>
	[ComVisible(true)]
	public interface INCSExternalDisplay
	{
		void set_ExternalParent(ref INCSExternalParent newParent);
		bool InitExternalDisplay(ref byte[] arInit, int lInitBytes, int lOptions);
		int SetParentWnd(int hParentWnd);
		bool ShowExternalDisplay(int lLeft, int lTop, int lWidth, int lHeight);
		bool HideExternalDisplay();
		bool ResizeExternalDisplay(int lLeft, int lTop, int lWidth, int lHeight);
		void GetExternalDisplayStatus(ref int lDispState, ref bool viewedAll, ref string sStateMsg);
		bool ScoreExternalDisplay(ref short nCorrect, ref short nIncorrect, ref short nNotAttempted, ref short nNotScored, ref float fRawScore);
		bool RescoreExternalDisplay(ref byte[] arResponse, int lRespBytes, ref short nCorrect, ref short nIncorrect, ref short nNotAttempted, ref short nNotScored, ref float fRawScore);
		bool GetResponse(int lRespType, ref byte[] arResponse, int lBuffer);
		int GetResponseBytes(int lRespType, ref bool bIsASCII);
		void GetExternalStateArray(ref byte[] arState, int lBytes);
		void SetExternalStateArray(ref byte[] arState, int lBytes);
		int GetExternalStateBytes();
		bool GetScoreInfo(ref short nItems, ref float fMaxScore, ref float fMinScore);
		bool FreeExternalDisplay();
		int hWnd { get; }
		bool SelfNavigation { get; }
	}
}
