/*
 * The values the framework exchanges with the test driver and with its components. Display
 * states, display flags and response types are the driver's codes; the names of MediaStatus and
 * SCORINGMODEL_TYPE are written into saved states and items.
 */
using System;

namespace Evsanor.IIEditor.Framework
{
	/// <summary>
	/// The driver's display state codes, as GetExternalDisplayStatus reports them.
	/// </summary>
	public enum DISPLAY_STATE
	{
		DISPLAY_UNKNOWN = 0,
		DISPLAY_COMPLETED = 3
	}

	/// <summary>
	/// The answer state of a scoring component, in the driver's display state codes. The
	/// components name the same three states in their own words.
	/// </summary>
	public enum DisplayStatus
	{
		NotAttempted = 1,
		notAttempted = NotAttempted,
		NotAnswered = NotAttempted,
		Unanswered = NotAttempted,
		Empty = NotAttempted,
		NoAnswerAvailable = NotAttempted,
		NoFile = NotAttempted,
		Viewed = NotAttempted,
		Wrong = NotAttempted,
		Partial = 2,
		Incomplete = Partial,
		Browsed = Partial,
		viewed = Partial,
		Completed = 3,
		Complete = Completed,
		Completed_100 = Completed,
		Answered = Completed,
		ValidFile = Completed,
		Correct = Completed
	}

	/// <summary>
	/// The driver's display flags.
	/// </summary>
	[Flags]
	public enum ItemOptions
	{
		DISPFLAG_LOCK_CONTROLS = 0x1,
		DISPFLAG_DONT_SHOW_CORRECT_ANSWER = 0x2,
		ShowCorrect = 0x4,
		ShowCorrectIfWrong = ShowCorrect,
		OPT_DISPLAY_CORRECT = ShowCorrect,
		ATTACHMENTS = ShowCorrect,
		Scoring = ShowCorrect,
		InEditor = 0x8,
		ShowInEditor = InEditor,
		OPT_SHOW_IN_TESTDRIVER = InEditor,
		RUB_CONTENTARTICLES = InEditor,
		ShowSolution = InEditor,
		WorkSet = 0x10,
		RandomLayout = 0x20,
		UnorderedList = 0x40,
		ForceSavedResponse = 0x80
	}

	public enum MediaStatus
	{
		Unknown = 0,
		Complete = 1,
		FILE_COMPLETED = Complete,
		Error = 2,
		FILE_NOT_FOUND = Error,
		Waiting = 3,
		FILE_READY = Waiting,
		Recording = 4
	}

	public enum SCORINGMODEL_TYPE
	{
		Dichotomous = 0,
		MultipleOptionSum,
		MultipleOptionSumNegative,
		AdjacentOrdering,
		WeightedImperfectMatching,
		WordListMatching,
		External
	}

	/// <summary>
	/// The response the driver asks GetResponse for.
	/// </summary>
	public enum ResponseType
	{
		CorrectResponse = 0,
		CandidateResponse = 1
	}

	public enum RESPONSE_TYPE
	{
		TEXT = 0,
		Text = TEXT,
		PARAGRAPH = TEXT,
		IMAGE = 1,
		Image = IMAGE,
		RTF = 2,
		Rtf = RTF,
		RICH_TEXT = RTF,
		COLLECTION = 3,
		ANSWER = COLLECTION,
		FILL_IN_BLANK = COLLECTION,
		Target = COLLECTION,
		ANCHOR_ITEM = 4
	}

	public enum ERROR_LEVEL
	{
		Unknown = 0,
		Warning = 1,
		WARNING = Warning,
		WARN = Warning,
		ERROR_WARNING = Warning,
		LIGHT = Warning,
		Medium = Warning,
		Error = 2,
		ERROR = Error,
		Critical = 3,
		SEVERE = Critical
	}
}
