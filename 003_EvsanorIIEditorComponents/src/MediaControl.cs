using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace Evsanor.IIEditor.Components
{
    /// <summary>
    /// Managed class for playing MP3 or other audio files via the mciSendString API in winmm.dll
    /// </summary>
    public class MediaControl : IDisposable
    {
        #region pinvoke
        [DllImport("winmm.dll", EntryPoint = "mciSendString", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern int mciSendString(string command, System.Text.StringBuilder buffer, int bufferSize, System.IntPtr hwndCallback);

        [DllImport("winmm.dll", EntryPoint = "mciGetErrorString", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern bool mciGetErrorString(int fdwError, System.Text.StringBuilder lpszErrorText,[MarshalAs(UnmanagedType.I4)] int cchErrorText);

        [DllImport("msvfw32.dll", EntryPoint = "MCIWndCreate", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        internal static extern IntPtr MCIWndCreate(IntPtr hwndParent, IntPtr hInstance, int dwStyle, [MarshalAs(UnmanagedType.LPWStr)] string szFile);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public const int MM_MCINOTIFY = 0x03B9;
        private const int WM_USER = 0x0400;
        private const int WM_SETTEXT = 0x000C;
        private const int SW_MAXIMIZE = 3;
        private const int SW_SHOWDEFAULT = 10;

        private const int MCI_PLAY = 0x0806;
        private const int WM_CLOSE = 16;
        private const int WS_CHILD = 0x40000000;

        private const int MCIWNDM_GETLENGTH     = (WM_USER + 104);
        private const int MCIWNDM_VALIDATEMEDIA = (WM_USER + 121);
        private const int MCIWNDF_NOOPEN         = 0x08000;
        private const int MCIWNDF_NOMENU         = 0x0008;
        private const int MCIWNDM_CAN_PLAY       = (WM_USER + 144);
        private const int MCIWNDM_EJECT          = (WM_USER + 107);
        private const int MCIWNDM_SENDSTRINGW    = (WM_USER + 201);	
        #endregion

        #region constructors
        public MediaControl()
        {
            _currentDevice = String.Format("iiiedevice{0}", _rand.Next(1000));
        }
        public MediaControl(IntPtr hwnd):this()
        {
            _hwnd = hwnd;
        }
        #endregion

        #region private members
        IntPtr _hwnd = IntPtr.Zero;
        int _lastReturn = 0;
        const int _bufferSize = 1000;
        private StringBuilder _lastMessage = new System.Text.StringBuilder(_bufferSize);

        private string _currentDevice = string.Empty;
        static float _fVolume = 500;

        System.Random _rand = new Random();
        #endregion

        #region IDispose members
        public void Dispose()
        {
            // close the device used by this instance

            try {
                _lastReturn = mciSendString(String.Format("close {0}", _currentDevice),
                    _lastMessage,_bufferSize,_hwnd);
            } catch (Exception e) {
                Debug.Assert(false, e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Test to determine if the device name has already been used.
        /// </summary>
        /// <remarks>
        /// To avoid potiential conflicts when using several
        /// copies of this control, each copy has its own unique device name. 
        /// </remarks>
        private bool IsDeviceNamed(string deviceName) 
        {
            try {
                _lastReturn = mciSendString("sysinfo digitalvideo quantity open",
                    _lastMessage, _bufferSize, _hwnd);

                if(_lastReturn == 0 && _lastMessage.ToString() != string.Empty) 
                {
                    _lastReturn = mciSendString( "sysinfo digitalvideo name 1 open",
                        _lastMessage, _bufferSize, _hwnd);
                    return (_lastMessage.ToString() == deviceName);
                }
            } catch {
            }
            return false;
        }

        /// <summary>
        /// Check a default location for the file and if it's not there
        /// use the path provided (below the exe in Media).  This allows the Ed. to work and the 
        /// VTS Player to work simultaneously.
        /// </summary>
        /// <remarks>
        /// If the file does not exist in teh root folder, default to the media folder.
        /// </remarks>
        /// <param name="fileLocation">Unnecessary. This is the local path.</param>
        /// <param name="systemDirectory">The user's My Documents directory</param>
        /// <param name="examSeries">User's Exam series ID.</param>
        /// <returns></returns>
        public static string FindMediaFile(string fileLocation, string systemDirectory, string examSeries)
        {
            if (File.Exists(fileLocation))
                return fileLocation;

            //Get local file name
            string sFileName = Path.GetFileName(fileLocation);
            fileLocation = Path.Combine(systemDirectory,"IIMedia.xml");

            // Read the configuration file and locate the correct media path for the movie
            try
            {
                if (File.Exists(fileLocation))
                {
                    XmlTextReader reader = new XmlTextReader(fileLocation);
                    reader.XmlResolver = null;
                    // Read the xml file for the path associated to the correct examSeries ID
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            reader.MoveToAttribute("id");

                            if (reader.Value == examSeries)
                            {
                                reader.MoveToAttribute("path");
                                return Path.GetFullPath(Path.Combine(reader.Value, sFileName));
                            }
                        }
                    }
                    throw new ArgumentException("Series ID could not be located in IIMedia.xml: " + examSeries);
                }
                else
                    throw new ArgumentException("Media file could not be located and IIMedia.xml configuration file does not exist here: " + systemDirectory);
            }
            catch (Exception exc)
            {
                throw new ArgumentException("Getting attribute 'MediaDirectory' failed: " + fileLocation + " " + systemDirectory + " " + examSeries, exc);
            }
        }//FindMediaFile

        /// <summary>
        /// Check a location for an encrypted media file using the fileLocation without the path.
        /// </summary>
        /// <remarks>
        /// If the file does not exist in the support folder, default to the media folder.
        /// </remarks>
        /// <param name="fileLocation"></param>
        /// <param name="supportDirectory"></param>
        /// <returns></returns>
        public static string FindEncryptedMediaFile(string fileLocation, string supportDirectory)
        {
            if (File.Exists(supportDirectory))
                return supportDirectory;

            //Get local file name
            string sFileName = Path.GetFileName(fileLocation);
            fileLocation = Path.Combine(supportDirectory,sFileName);

            return fileLocation;
        }//FindEncryptedMediaFile


        /// <summary>
        /// set the volume of the media file proportianate to track bar
        /// </summary>
        public static long SetVolume(float volumePercent)
        {
            try 
            {
                _fVolume = volumePercent;
                StringBuilder sb = new StringBuilder(_bufferSize);
                IntPtr ptr = IntPtr.Zero;

                int retVal = mciSendString("sysinfo digitalvideo name 1 open", sb, _bufferSize, ptr);
                retVal = mciSendString(String.Format("setaudio {1} volume to {0}", volumePercent, sb.ToString()), sb, _bufferSize, ptr);

                return retVal;
            } catch(Exception e) {
                Debug.Assert(false, e.Message);
            }
            return 0;
        }

        /// <summary>
        /// set the volume to last media file
        /// </summary>
        public static long SetVolume()
        {
            try 
            {
                StringBuilder sb = new StringBuilder(_bufferSize);
                IntPtr ptr = IntPtr.Zero;

                int retVal = mciSendString("sysinfo digitalvideo name 1 open", sb, _bufferSize, ptr);
                retVal = mciSendString(String.Format("setaudio {1} volume to {0}", _fVolume, sb.ToString()), sb, _bufferSize, ptr);

                return retVal;
            } catch(Exception e) {
                Debug.Assert(false, e.Message);
            }
            return 0;
        }

        /// <summary>
        /// return volume of last file played
        /// </summary>
        
        public static float GetVolume()
        {
            return _fVolume;
        }

        /// <summary>
        /// Returns a long used by MCI commands
        /// </summary>
        public long GetPosition()
        {
            long position=0;
            try 
            {
                _lastReturn = mciSendString(String.Format("status {0} position", _currentDevice),
                    _lastMessage,_bufferSize,_hwnd);
           
                if(_lastMessage.ToString().Trim() != string.Empty)
                {
                    position=int.Parse(_lastMessage.ToString());
                }
            }
            catch(Exception e) 
            {
                Debug.Assert(false, e.Message);
            }
            return position;
        }

        /// <summary>
        /// return length of media file in ms
        /// </summary>
        public int GetLength(string fileInput)
        {
            int returnValue = 0;
            try 
            {
                if (fileInput == string.Empty)
                    return 0;

                _lastReturn = mciSendString(String.Format("open \"{0}\" type MpegVideo alias {1} style child", 
                    fileInput.Replace("\"", string.Empty), _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);

                _lastReturn = mciSendString(String.Format("set {0} time format ms", _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);

                _lastReturn = mciSendString(String.Format("status {0} length", _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);

                returnValue = Int32.Parse(_lastMessage.ToString());

                _lastReturn = mciSendString(String.Format("close {0}", _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);
            } catch(Exception e) {
                Debug.Assert(false, e.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// stop / close media file.  returns length of media file
        /// </summary>
        public int PlayAudioFile(string fileInput)
        {
            int returnValue = 0;
            try 
            {
                if (fileInput == string.Empty)
                    return 0;

                while (IsDeviceNamed(_currentDevice))
                    _currentDevice += "a";

                // query for device capabilities
                _lastReturn = mciSendString(String.Format("capability {0} device type", _currentDevice),  
                   _lastMessage, _bufferSize, _hwnd);
                if (_lastReturn > 0) GetMCIError(_lastReturn);

                // open the file if it is valid
                // this.currentDevice lets each instance of this control to 
                // use a different device
                // the MpegVideo type allows sound (and video) files to play
                _lastReturn = mciSendString(String.Format("open \"{0}\" type MpegVideo alias {1} style child", fileInput.Replace("\"", string.Empty),
                    _currentDevice), _lastMessage, _bufferSize, _hwnd);
                if (_lastReturn > 0) GetMCIError(_lastReturn);

                // setting the time format in ms allows usage of the length
                _lastReturn = mciSendString(String.Format("set {0} time format ms",
                    _currentDevice), _lastMessage, _bufferSize, _hwnd);
                if (_lastReturn > 0) GetMCIError(_lastReturn);

                // ask for the length
                _lastReturn = mciSendString(String.Format("status {0} length", _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);
                if (_lastReturn > 0) GetMCIError(_lastReturn);

                returnValue = Int32.Parse(_lastMessage.ToString());

                // play the file
                if (returnValue > 0)
                {
                    _lastReturn = mciSendString(String.Format("play {0} from 0 notify", _currentDevice),
                        _lastMessage, _bufferSize, _hwnd);
                }

                else
                {
                    StopAudioFile();
                }
            } catch(Exception e) {
                Debug.Assert(false, e.Message);
            }
            return returnValue;
        }

        /// <summary>
        /// Stop and close the media file, return 0.
        /// </summary>
        public long StopAudioFile()
        {
            try 
            {
                // stop and close the file
                _lastReturn = mciSendString(String.Format("stop {0}", _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);
                _lastReturn = mciSendString(String.Format("close {0}", _currentDevice),
                    _lastMessage, _bufferSize, _hwnd);
            }
            catch(Exception e) {
                Debug.Assert(false, e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Play a video file simultaneously into the editor at the proper resolution.
        /// </summary>
        /// <param name="fileInput">The path to the video file.</param>
        /// <param name="hwnd">The window handle inside the editor where the movie should be displayed.</param>
        /// <returns></returns>
        public long PlayVideoFile(string fileInput, IntPtr hwnd)
        {
            try
            {
                Assembly assy = System.Reflection.Assembly.GetExecutingAssembly();
                IntPtr hInst = Marshal.GetHINSTANCE(assy.GetModules(false)[0]);
                IntPtr hwndmvideocontrol = MCIWndCreate(hwnd, hInst,
                                                 WS_CHILD
                                                 | MCIWNDF_NOOPEN
                                                 | MCIWNDF_NOMENU, fileInput);

                SendMessage(hwndmvideocontrol, WM_SETTEXT, IntPtr.Zero, IntPtr.Zero);
                ShowWindow(hwndmvideocontrol, SW_MAXIMIZE);
                SendMessage(hwndmvideocontrol, MCI_PLAY, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }

            return 0;
        }

        /// <summary>
        /// Uses the MCI to record a sound file of the specified duration.
        /// </summary>
        /// <param name="saveFile">The name of the file to save the audio under.</param>
        /// <param name="recordDuration">The duration of the test.</param>
        /// <returns></returns>
        public long RecordFile(string saveFile, int recordDuration)
        {
            try
            {
                _lastReturn = mciSendString("open new type waveaudio alias iierecord", _lastMessage,
                    _bufferSize, System.IntPtr.Zero);
                _lastReturn = mciSendString("Set RecWavFile time format milliseconds", _lastMessage,
                    _bufferSize, System.IntPtr.Zero);
                _lastReturn = mciSendString(String.Format("record iierecord to {0} wait", recordDuration), 
                    _lastMessage, _bufferSize, System.IntPtr.Zero);
                _lastReturn = mciSendString(String.Format("save iierecord \"{0}\"", saveFile.Replace("\"", string.Empty)), 
                    _lastMessage, _bufferSize, System.IntPtr.Zero);
                _lastReturn = mciSendString("close iierecord", _lastMessage,
                    _bufferSize, System.IntPtr.Zero);
            }
            catch (Exception e)
            {
                Debug.Assert(false, e.Message);
            }
            return 0;

        }

        /// <summary>
        /// decipher MCI errors into text errors
        /// </summary>
        private string GetMCIError(int errorValue)
        {
            int bufferSize = 256;
            StringBuilder buffer = new StringBuilder(bufferSize);
            if (mciGetErrorString(errorValue, buffer, bufferSize) == true)
            {
                return buffer.ToString();
            }
            else
            {
                return "Bad error value";
            }
        }


    }

}
