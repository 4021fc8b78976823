/*
 * Wraps the native OrdinateAudio.dll recorder through P/Invoke. OrdinateAudioRecorderParams
 * mirrors the native parameter struct field for field. createParamStruct fills it from the
 * caller's file, header IDs, timeouts and calibration flag, and takes the format, telephone
 * filter, speech threshold and clipping settings from the library's defaults. start hands the
 * parameter struct and a results struct to the native recorder by reference; stop, init and the
 * sidetone volume accessors forward straight to their native functions. The class keeps no state
 * of its own.
 */
namespace Evsanor.IIEditor.Components
{
			using System.Text;
			using System.Runtime.InteropServices;

			/// <summary>
			/// Sequential layout makes the marshaller place fields in declaration order, so the
			/// order and types here must stay identical to the native struct. Inserting, removing
			/// or reordering a field shifts every later one.
			/// </summary>
			[StructLayout (LayoutKind.Sequential)]
			public struct OrdinateAudioRecorderParams
			{
				/// <summary>
				/// Marshalled as a pointer to a null-terminated ANSI string.
				/// </summary>
				[MarshalAs(UnmanagedType.LPStr)]
				public	string	response_file;
				public	int		audioheader_satid;
				public	int		audioheader_localcallid;
				public	int		audioheader_grpid;
				public	int		audioheader_itemid;
				public	double	endpoint_inittimeoutsec;
				public	double	endpoint_endtimeoutsec;
				public	double	endpoint_maxtimeoutsec;
				public	double	endpoint_speech_threshold;
				[MarshalAs(UnmanagedType.LPStr)]
				public	string	audioheader_format;
				public	int		apply_telephone_filter;
				public	int		soundlevel_numclipsamples;
				public	double	soundlevel_clipthreshold;
                public int soundlevel_calibrate;
                
				/// <summary>
				/// Builds a single "name = value; ..." line covering every field. Numbers are
				/// formatted with the current culture, so a decimal comma may appear.
				/// </summary>
				public override string ToString()
				{
					StringBuilder sb = new StringBuilder();
					
					sb.Append("response_file = ").Append(response_file);
					sb.AppendFormat("; audioheader_satid =  {0}", audioheader_satid);
					sb.AppendFormat("; audioheader_localcallid =  {0}", audioheader_localcallid);
					sb.AppendFormat("; audioheader_grpid = {0}", audioheader_grpid);
					sb.AppendFormat("; audioheader_itemid = {0}", audioheader_itemid);
					sb.AppendFormat("; endpoint_inittimeoutsec = {0}", endpoint_inittimeoutsec);
					sb.AppendFormat("; endpoint_endtimeoutsec = {0}", endpoint_endtimeoutsec);
					sb.AppendFormat("; endpoint_maxtimeoutsec = {0}", endpoint_maxtimeoutsec);
					sb.AppendFormat("; endpoint_speech_threshold = {0}", endpoint_speech_threshold);
					sb.Append("; audioheader_format = ").Append(audioheader_format);
					sb.AppendFormat("; apply_telephone_filter = {0}", apply_telephone_filter);
					sb.AppendFormat("; soundlevel_numclipsamples = {0}", soundlevel_numclipsamples);
					sb.AppendFormat("; soundlevel_clipthreshold = {0}", soundlevel_clipthreshold);
					sb.AppendFormat("; soundlevel_calibrate = {0}", soundlevel_calibrate);

					return sb.ToString();
				}				
			}

			public class OrdinateAudioRecorder
			{

				/// <summary>
				/// With no EntryPoint given, each import binds to the native export of exactly the
				/// same name, case included, such as the lowercase "get" in the sidetone getters
				/// below.
				/// </summary>
				[DllImport("OrdinateAudio.dll")]
				private static extern int OrdinateAudioRecorder_GetDefaultApplyTelephoneFilter();

				[DllImport("OrdinateAudio.dll")]
				private static extern int OrdinateAudioRecorder_GetDefaultAutocalibrate();

				[DllImport("OrdinateAudio.dll")]
				private static extern double OrdinateAudioRecorder_GetDefaultClipThreshold();

				/// <summary>
				/// A StringBuilder parameter is marshalled as a writable buffer of the builder's
				/// capacity, which the native side fills.
				/// </summary>
				[DllImport("OrdinateAudio.dll")]
				private static extern void OrdinateAudioRecorder_GetDefaultFormat([MarshalAs(UnmanagedType.LPStr)]StringBuilder format);

				[DllImport("OrdinateAudio.dll")]
				private static extern int OrdinateAudioRecorder_GetDefaultNumClippedSamples();

				[DllImport("OrdinateAudio.dll")]
				private static extern double OrdinateAudioRecorder_GetDefaultSpeechThreshold();

				[DllImport("OrdinateAudio.dll")]
				private static extern int OrdinateAudioRecorder_GetMaxFormatStringLength();

				[DllImport("OrdinateAudio.dll")]
				private static extern void OrdinateAudioRecorder_Init();

				/// <summary>
				/// Declared with ref so both structs are marshalled by reference.
				/// </summary>
				[DllImport("OrdinateAudio.dll")]
				private static extern void OrdinateAudioRecorder_Start(ref OrdinateAudioRecorderParams parms, ref OrdinateAudioRecorderResults result);

				[DllImport("OrdinateAudio.dll")]
				private static extern void OrdinateAudioRecorder_Stop();

                [DllImport("OrdinateAudio.dll")]
                private static extern double OrdinateAudioRecorder_getDefaultActiveSidetoneVol();

                [DllImport("OrdinateAudio.dll")]
                private static extern double OrdinateAudioRecorder_getActiveSidetoneVol();

                [DllImport("OrdinateAudio.dll")]
                private static extern void OrdinateAudioRecorder_SetActiveSidetoneVol(double val);

                [DllImport("OrdinateAudio.dll")]
                private static extern double OrdinateAudioRecorder_getDefaultStandbySidetoneVol();

                [DllImport("OrdinateAudio.dll")]
                private static extern double OrdinateAudioRecorder_getStandbySidetoneVol();

                [DllImport("OrdinateAudio.dll")]
                private static extern void OrdinateAudioRecorder_SetStandbySidetoneVol(double val);

				/// <summary>
				/// Six native calls supply the defaults: getDefaultFormat makes two, and the
				/// filter, speech threshold, clip-sample count and clip threshold take one each.
				/// Calibration comes from the caller, and getDefaultAutocalibrate can supply the
				/// library's default for it.
				/// </summary>
				public static OrdinateAudioRecorderParams createParamStruct(
					string response_file, 
					int audioheader_satid, 
					int audioheader_localcallid, 
					int audioheader_grpid, 
					int audioheader_itemid, 
					double endpoint_inittimeoutsec, 
					double endpoint_endtimeoutsec, 
					double endpoint_maxtimeoutsec,
                    int autoCalibrate)
				{
					// Every one of the struct's fourteen fields is assigned below.
					OrdinateAudioRecorderParams parms = new OrdinateAudioRecorderParams();
					
					parms.response_file = response_file;
					parms.audioheader_satid = audioheader_satid;
					parms.audioheader_localcallid = audioheader_localcallid;
					parms.audioheader_grpid= audioheader_grpid;
					parms.audioheader_itemid = audioheader_itemid;
					parms.endpoint_inittimeoutsec = endpoint_inittimeoutsec;
					parms.endpoint_endtimeoutsec = endpoint_endtimeoutsec;
					parms.endpoint_maxtimeoutsec = endpoint_maxtimeoutsec;
					parms.audioheader_format = getDefaultFormat();
					parms.apply_telephone_filter = getDefaultApplyTelephoneFilter();
					parms.endpoint_speech_threshold = getDefaultSpeechThreshold();
					parms.soundlevel_numclipsamples = getDefaultNumClippedSamples();
					parms.soundlevel_clipthreshold = getDefaultClipThreshold();
					parms.soundlevel_calibrate = autoCalibrate;
					
					return parms;
				}

				/// <summary>
				/// Returns a zero-initialised results struct to pass to start.
				/// </summary>
				public static OrdinateAudioRecorderResults createResultStruct()
				{
					return new OrdinateAudioRecorderResults();
				}

				public static int getDefaultApplyTelephoneFilter()
				{
					return OrdinateAudioRecorder_GetDefaultApplyTelephoneFilter();
				}

				public static int getDefaultAutocalibrate()
				{
					return OrdinateAudioRecorder_GetDefaultAutocalibrate();
				}

				public static double getDefaultClipThreshold()
				{
					return OrdinateAudioRecorder_GetDefaultClipThreshold();
				}

				public static string getDefaultFormat()
				{
					// The capacity is the library's maximum format length plus one for the
					// terminating null: a maximum of 31 gives a 32-character buffer.
					StringBuilder sb = new StringBuilder(OrdinateAudioRecorder_GetMaxFormatStringLength() + 1);

					OrdinateAudioRecorder_GetDefaultFormat(sb);

					return sb.ToString();
				}

				public static int getDefaultNumClippedSamples()
				{
					return OrdinateAudioRecorder_GetDefaultNumClippedSamples();
				}

				public static double getDefaultSpeechThreshold()
				{
					return OrdinateAudioRecorder_GetDefaultSpeechThreshold();
				}

				/// <summary>
				/// Forwards directly; the wrapper itself does not track whether initialisation has
				/// happened.
				/// </summary>
				public static void init()
				{
					OrdinateAudioRecorder_Init();
				}

                /// <summary>
                /// The sidetone getters and setters pass values through unchanged, and no range is
                /// checked on this side.
                /// </summary>
                public static double getDefaultActiveSidetoneVol()
                {
                    return OrdinateAudioRecorder_getDefaultActiveSidetoneVol();
                }
                public static double getActiveSidetoneVol()
                {
                    return OrdinateAudioRecorder_getActiveSidetoneVol();
                }

                public static void setActiveSidetoneVol(double val)
                {
                    OrdinateAudioRecorder_SetActiveSidetoneVol(val);
                }

                public static double getDefaultStandbySidetoneVol()
                {
                    return OrdinateAudioRecorder_getDefaultStandbySidetoneVol();
                }
                public static double getStandbySidetoneVol()
                {
                    return OrdinateAudioRecorder_getStandbySidetoneVol();
                }

                public static void setStandbySidetoneVol(double val)
                {
                    OrdinateAudioRecorder_SetStandbySidetoneVol(val);
                }
                
				/// <summary>
				/// The structs are passed on by reference, so whatever the native call writes into
				/// result is visible to the caller after it returns.
				/// </summary>
				public static void start(ref OrdinateAudioRecorderParams parms, ref OrdinateAudioRecorderResults result)
				{
					OrdinateAudioRecorder_Start(ref parms, ref result);
				}
				
				public static void stop()
				{
					OrdinateAudioRecorder_Stop();
				}
			}
}
