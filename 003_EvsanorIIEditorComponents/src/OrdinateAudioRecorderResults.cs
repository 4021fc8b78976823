/*
 * Holds the result block a native audio recorder fills in: why recording stopped, the sound
 * quality verdict, clipping and level figures, and an error text. Sequential layout with ANSI
 * strings lets the struct be marshalled to and from unmanaged code field by field. ToString turns
 * the numeric codes into their names and appends the measurements, so a result can be logged as
 * one readable line.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Evsanor.IIEditor.Components
{
    // structure for result information
    // timeouts
    // end: timeout since silence is longer than end_silence timeout
    // length: total recording time is longer than audio_length
    // init: silence is longer than init_silence timeout

    //VOLUME LEVEL QUALITY EXCEPTIONS:
    // soundquality[0]: sound is loud enough for output and no clipping is detected
    // soundquality[1]: SILENT recording, which means no sound was recorded during the entire recording period. It may be due to microphone problems
    // soundquality[2]: TOO_SOFT recording. The player should raise his/her voice or speak closer to the microphone.
    // soundquality[3]: TOO_LOUD recording. The player should speak softer or more far away from the microphone
    // soundquality[4]: TOO_NOISY. the player should speak closer to the microphone or adjust gain.
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct OrdinateAudioRecorderResults
    {
        /// <summary>
        /// Codes for stopcondition; ToString has no case for 0 or any other value, so those print
        /// nothing after "stopcondition = ".
        /// </summary>
        public const int INIT_TIMEOUT = 1;
        public const int END_TIMEOUT = 2;
        public const int MAX_TIMEOUT = 3;
        public const int ABORTED = 4;
        public const int ERROR_OCCURRED = 5;

        /// <summary>
        /// Codes for soundquality. They reuse the numbers of the stop codes (1 is INIT_TIMEOUT for
        /// stopcondition but SILENT here), so always read a value against its own field.
        /// </summary>
        public const int OK = 0;
        public const int SILENT = 1;
        public const int TOO_SOFT = 2;
        public const int TOO_LOUD = 3;
        public const int TOO_NOISY = 4;

        /// <summary>
        /// Length of the character buffer that error_info occupies inline in the native struct; it
        /// must match the native declaration or every field after it would be misread.
        /// </summary>
        private const int ERROR_INFO_BUFFER_LENGTH = 1000;

        /// <summary>
        /// Field order and types define the marshalled layout, so they must not be reordered or
        /// retyped independently of the native side.
        /// </summary>
        public int stopcondition;
        public int soundquality;
        public int numclippedsamples;
        public double maxrmslevel;
        public double snr;
        public double volumelevelbefore;
        public double volumelevelafter;

        /// <summary>
        /// ByValTStr stores the string as a fixed inline ANSI array of ERROR_INFO_BUFFER_LENGTH
        /// characters, including the terminating null, rather than as a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = ERROR_INFO_BUFFER_LENGTH)]
        public string error_info;

        /// <summary>
        /// Builds a "name = value" list separated by "; ". error_info is only included for
        /// ERROR_OCCURRED. For example, stopcondition 2 and soundquality 3 give "stopcondition =
        /// END_TIMEOUT; soundquality = TOO_LOUD; numclippedsamples = ...", followed by the doubles
        /// formatted in the current culture.
        /// </summary>
        public override string ToString()
        {
            StringBuilder info = new StringBuilder();
            info.Append("stopcondition = ");
            switch (stopcondition)
            {
                case INIT_TIMEOUT:
                    info.Append("INIT_TIMEOUT");
                    break;
                case END_TIMEOUT:
                    info.Append("END_TIMEOUT");
                    break;
                case MAX_TIMEOUT:
                    info.Append("MAX_TIMEOUT");
                    break;
                case ABORTED:
                    info.Append("ABORTED");
                    break;
                case ERROR_OCCURRED:
                    info.Append("ERROR_OCCURRED");
                    info.Append("; error_info = ").Append(error_info);
                    break;
            }
            info.Append("; soundquality = ");
            switch (soundquality)
            {
                case OK:
                    info.Append("OK");
                    break;
                case SILENT:
                    info.Append("SILENT");
                    break;
                case TOO_SOFT:
                    info.Append("TOO_SOFT");
                    break;
                case TOO_LOUD:
                    info.Append("TOO_LOUD");
                    break;
                case TOO_NOISY:
                    info.Append("TOO_NOISY");
                    break;
            }
            info.AppendFormat("; numclippedsamples = {0}", numclippedsamples);
            info.AppendFormat("; maxrmslevel = {0}", maxrmslevel);
            info.AppendFormat("; snr = {0}", snr);
            info.AppendFormat("; volumelevelbefore = {0}", volumelevelbefore);
            info.AppendFormat("; volumelevelafter = {0}", volumelevelafter);
            return info.ToString();
        }
    }


}
