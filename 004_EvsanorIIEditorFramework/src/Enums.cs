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
	/// The answer state of a scoring component, in the driver's display state codes.
	/// </summary>
	public enum DisplayStatus
	{
		NotAttempted = 1,
		Completed = 3
	}

	/// <summary>
	/// The driver's display flags.
	/// </summary>
	[Flags]
	public enum ItemOptions
	{
		DISPFLAG_LOCK_CONTROLS = 0x1,
		DISPFLAG_DONT_SHOW_CORRECT_ANSWER = 0x2
	}

	public enum MediaStatus
	{
		Unknown = 0,
		Complete,
		Error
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
		IMAGE = 1,
		RTF = 2,
		COLLECTION = 3
	}

	public enum ERROR_LEVEL
	{
		Unknown = 0,
		Error
	}
}
