/*
 * Provides one process-wide log file behind static state, so every caller shares the same stream
 * and writer. Set LogMode first, then call Open, then the Write/WriteLine calls, then Close. Open
 * does nothing in NON mode. The public Write and WriteLine calls only reach the file in DEBUG
 * mode, because NON and RELEASE fall through their switch. Every write path swallows its
 * exceptions, so a failed or unopened log never disturbs the caller.
 */
using System;
using System.IO;
using System.Text;

namespace GX_Force_Program_Loader
{
    public abstract class BaseAppLog
    {
        private static string s_LogFileName = "";

        private static FileMode s_LogFileMode;

        private static FileStream s_FileStream = null;

        private static StreamWriter s_StreamWriter = null;

        /// <summary>
        /// Starts in DEBUG, so logging is active unless a caller lowers it before Open.
        /// </summary>
        private static EnumLogMode s_LogMode = EnumLogMode.DEBUG;

        public static string LogFileName
        {
            set { s_LogFileName = value; }
            get { return s_LogFileName; }
        }

        public static EnumLogMode LogMode
        {
            set { s_LogMode = value; }
            get { return s_LogMode; }
        }


        /// <summary>
        /// 로그 디렉토리 생성
        /// 로그 오픈
        /// </summary>
        public static void Open(string OutputPath, string LogFileName)
        {
            // Creates the output folder, including missing parent folders, so the FileStream below
            // does not fail on a fresh install path.
            if (false == Directory.Exists(OutputPath))
            {
                Directory.CreateDirectory(OutputPath);
            }

            string LogFileFullName = Path.Combine(OutputPath, LogFileName);

            // Append keeps earlier runs' text and adds to the end of an existing file.
            Open(LogFileFullName, FileMode.Append);
        }

        public static void Open(string LogFileName, FileMode LogFileMode)
        {
            // In NON mode no stream is created, and both fields stay null; the matching check in
            // Close avoids touching them.
            if (EnumLogMode.NON == s_LogMode)
            {
                return;
            }

            s_LogFileName = LogFileName;

            s_LogFileMode = LogFileMode;

            s_FileStream = new FileStream(s_LogFileName, s_LogFileMode);

            // Encoding.Default depends on the platform and runtime, so the bytes written for
            // non-ASCII text can differ between machines.
            s_StreamWriter = new StreamWriter(s_FileStream, Encoding.Default);

            // AutoFlush pushes each write from the writer into the stream, so text survives a
            // crash right after the call.
            s_StreamWriter.AutoFlush = true;

        }

        public static void Write(string LogText)
        {
            try
            {
                switch (s_LogMode)
                {
                    case EnumLogMode.NON :  break;
                    case EnumLogMode.RELEASE : break;
                    // Only DEBUG, or any mode other than NON and RELEASE, reaches the file.
                    default : _Write(LogText); break;
                }
            }
            catch
            {
                //no-log
            }

        }
        /// <summary>
        /// The underscore variants skip the mode check, so they write in any mode once Open has
        /// created the stream; before Open the null writer throws and the catch drops the text.
        /// </summary>
        public static void _Write(string LogText)
        {
            try
            {
                s_StreamWriter.Write(LogText);
                s_FileStream.Flush();
            }
            catch
            {
                //no-log
            }
        }


        public static void Write(string Format, params object[] Args)
        {
            try
            {
                switch (s_LogMode)
                {
                    case EnumLogMode.NON: break;
                    case EnumLogMode.RELEASE: break;
                    default: _Write(Format, Args); break;
                }
            }
            catch
            {
                //no-log
            }
        }
        /// <summary>
        /// string.Format runs inside the try, so a bad format string or too few Args loses only
        /// this entry.
        /// </summary>
        public static void _Write(string Format, params object[] Args)
        {
            try
            {
                string LogText = string.Format(Format, Args);

                s_StreamWriter.Write(LogText);
                s_FileStream.Flush();
            }
            catch
            {
                //no-log
            }
        }


        public static void WriteLine(string LogText)
        {
            try
            {
                switch (s_LogMode)
                {
                    case EnumLogMode.NON: break;
                    case EnumLogMode.RELEASE: break;
                    default: _WriteLine(LogText); break;
                }
            }
            catch
            {
                //no-log
            }
        }
        /// <summary>
        /// Writes the text as given plus a newline, with no timestamp, unlike the formatted
        /// overload below.
        /// </summary>
        public static void _WriteLine(string LogText)
        {
            try
            {
                s_StreamWriter.WriteLine(LogText);
                s_FileStream.Flush();
            }
            catch
            {
                //no-log
            }
        }

        public static void WriteLine(string Format, params object[] Args)
        {
            try
            {
                switch (s_LogMode)
                {
                    case EnumLogMode.NON: break;
                    case EnumLogMode.RELEASE: break;
                    default: _WriteLine(Format, Args); break;
                }
            }
            catch
            {
                //no-log
            }
        }
        public static void _WriteLine(string Format, params object[] Args)
        {
            try
            {
                string LogText = string.Format(Format, Args);

                // Prefixes the local time in the "G" general format, e.g. "[<date> <time>]
                // Connected", then the formatted text.
                s_StreamWriter.WriteLine("[{0:G}] {1}", DateTime.Now, LogText);
            }
            catch
            {
                //no-log
            }
        }

        /// <summary>
        /// 로그 오픈의 대칭 크로즈 
        /// </summary>
        public static void Close()
        {
            try
            {
                if (EnumLogMode.NON == s_LogMode)
                {
                    return;
                }

                // The writer is closed before its underlying FileStream; a missing Open leaves
                // both null, and the catch hides the resulting exception.
                s_StreamWriter.Close();

                s_FileStream.Close();
            }
            catch
            {
                //no-log
            }
        }

        public enum EnumLogMode
        {
            NON,//로그 안남김
            RELEASE, //릴리즈용
            DEBUG, //디버깅용
        }
    }
}
