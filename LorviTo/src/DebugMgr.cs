/*
 * Writes diagnostic output to a console window that the process allocates for itself, and writes
 * errors to a daily log file under the user profile. Open must run before console output appears
 * in a window: it allocates the console and points Console.Out at it. Print picks a text colour
 * from the message's first four characters. Error, Warning, Event and Info set a fixed colour,
 * write the text, then reset it to bright grey. Only Log and the Error overloads append to the log
 * file, through GetLogFile, which resolves the log directory and prunes old files once per
 * process.
 */
using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace LorviTo {
    public class DebugMgr {
        /// <summary>
        /// Win32 standard-device codes passed to GetStdHandle; only the output code is used here.
        /// </summary>
        private const int STD_INPUT_HANDLE = -10;
        private const int STD_OUTPUT_HANDLE = -11;
        private const int STD_ERROR_HANDLE = -12;
        /// <summary>
        /// True between a successful Open and the next Close, so repeated Open calls allocate only
        /// one console.
        /// </summary>
        private static bool bConsole;
        /// <summary>
        /// Log directory, resolved lazily by GetLogFile; once set, pruning is not repeated.
        /// </summary>
        private static string mLogHome;
        [DllImport("Kernel32.dll", EntryPoint = "GetStdHandle")]
        private static extern IntPtr GetStdHandle(int nStdHandle);
        [DllImport("Kernel32.dll", EntryPoint = "SetConsoleTextAttribute")]
        private static extern bool SetConsoleTextAttribute(IntPtr hConsoleOutput, int wAttributes);
        [DllImport("Kernel32.dll", EntryPoint = "AllocConsole")]
        public static extern IntPtr AllocConsole();
        [DllImport("Kernel32.dll", EntryPoint = "FreeConsole")]
        public static extern IntPtr FreeConsole();
        [DllImport("kernel32.dll", EntryPoint = "SetConsoleScreenBufferSize")]
        private static extern bool SetConsoleScreenBufferSize(IntPtr hConsoleOutput, COORD dwSize);
        [DllImport("kernel32.dll", EntryPoint = "SetConsoleWindowInfo")]
        private static extern bool SetConsoleWindowInfo(IntPtr hConsoleOutput, bool bAbsolute, [In] ref SMALL_RECT lpConsoleWindow);
        public struct COORD {
            public short X;
            public short Y;
            public COORD(short X, short Y) {
                this.X = X;
                this.Y = Y;
            }
        }
        public struct SMALL_RECT {
            public short Left;
            public short Top;
            public short Right;
            public short Bottom;
        }
        /// <summary>
        /// Private constructor: every member is static, so the class is used only through its type
        /// name.
        /// </summary>
        private DebugMgr() {
        }
        public static void Open() {
            if (bConsole) {
                return;
            }
            // After AllocConsole, Console.Out is rebuilt over the new console's output handle so
            // later Console.Write calls reach this window.
            AllocConsole();
            IntPtr hConsole = GetStdHandle(STD_OUTPUT_HANDLE);
            SafeFileHandle sf_handle = new SafeFileHandle(hConsole, true);
            FileStream f = new FileStream(sf_handle, FileAccess.Write);
            // AutoFlush makes each WriteLine appear at once instead of waiting in the StreamWriter
            // buffer.
            TextWriter stdout = new StreamWriter(f, Encoding.Default) { AutoFlush = true };
            Console.SetOut(stdout);
            // The buffer is 120 columns by 9999 rows, so long output can be scrolled back. The
            // window shows columns 0 to 119 and rows 0 to 24, which is 120 by 25 characters.
            COORD bufferSize;
            bufferSize.X = 120;
            bufferSize.Y = 9999;
            DebugMgr.SetConsoleScreenBufferSize(hConsole, bufferSize);
            SMALL_RECT windowBounds;
            windowBounds.Top = 0;
            windowBounds.Left = 0;
            windowBounds.Right = 119;
            windowBounds.Bottom = 24;
            DebugMgr.SetConsoleWindowInfo(hConsole, true, ref windowBounds);
            bConsole = true;
        }
        /// <summary>
        /// Releases the console but leaves Console.Out pointing at the writer that Open created.
        /// </summary>
        public static void Close() {
            if (!bConsole) {
                return;
            }
            FreeConsole();
            bConsole = false;
        }
        /// <summary>
        /// Despite the name, this never closes the console; it opens one if needed and then always
        /// calls DSRuntime.DumpConfigs.
        /// </summary>
        public static void OnOff() {
            if (!bConsole) {
                Open();
            }
            DSRuntime.DumpConfigs();
        }
        /// <summary>
        /// The parameterless overload resets to bright grey, because the one-argument overload
        /// passes brightColours as true.
        /// </summary>
        public static bool SetForeGroundColour() {
            return SetForeGroundColour(ForeGroundColour.Grey);
        }
        public static bool SetForeGroundColour(ForeGroundColour foreGroundColour) {
            return SetForeGroundColour(foreGroundColour, true);
        }
        public static bool SetForeGroundColour(ForeGroundColour foreGroundColour, bool brightColours) {
            IntPtr hConsole = GetStdHandle(STD_OUTPUT_HANDLE);
            int val;
            if (brightColours) {
                // 0x08 is the console foreground-intensity bit. OR-ing it onto the colour value
                // selects the bright variant, and the other attribute bits stay as the enum gives
                // them.
                val = (int)foreGroundColour | 0x08;
            } else {
                val = (int)foreGroundColour;
            }
            // Acts on the current standard output handle, so the colour applies to whatever
            // console that handle refers to.
            return SetConsoleTextAttribute(hConsole, val);
        }
        public static void Print(string msg) {
            // Every recognised prefix is a bracket, two characters and a bracket, which is exactly
            // four UTF-16 characters. A message shorter than four characters is compared whole and
            // so falls to the default case.
            string head = msg.Length >= 4 ? msg.Substring(0, 4) : msg;
            ForeGroundColour colour = ForeGroundColour.Grey;
            bool is_bright = false;
            switch (head) {
                case "[錯誤]":
                    colour = ForeGroundColour.Red;
                    is_bright = true;
                    break;
                case "[警告]":
                    colour = ForeGroundColour.Yellow;
                    is_bright = true;
                    break;
                case "[追蹤]":
                    colour = ForeGroundColour.Cyan;
                    is_bright = true;
                    break;
                case "[事件]":
                    colour = ForeGroundColour.Grey;
                    is_bright = true;
                    break;
                // Unprefixed messages print in normal-intensity grey, while the reset on the
                // closing line leaves bright grey for later output.
                default:
                    colour = ForeGroundColour.Grey;
                    is_bright = false;
                    break;
            }
            SetForeGroundColour(colour, is_bright);
            Console.WriteLine(msg);
            SetForeGroundColour();
        }
        /// <summary>
        /// 輸出例外，不使用log檔
        /// </summary>
        /// <param name="e"></param>
        public static void Print(Exception e) {
            Console.WriteLine(e.Message);
            Console.WriteLine(e.StackTrace);
        }
        /// <summary>
        /// The format overloads below replace null arguments with the literal text "(null)" before
        /// formatting. The object[] overloads pass the array to String.Format unchanged.
        /// </summary>
        public static void Print(string format, object arg1) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            string msg = String.Format(format, arg1);
            Print(msg);
        }

        public static void Print(string format, object arg1, object arg2) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2);
            Print(msg);
        }

        public static void Print(string format, object arg1, object arg2, object arg3) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            if (arg3 == null) {
                arg3 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2, arg3);
            Print(msg);
        }

        public static void Print(string format, object[] args) {
            string msg = String.Format(format, args);
            Print(msg);
        }
        /// <summary>
        /// Returns the path of today's log file. On the first call only, it creates the directory
        /// or deletes files whose creation time is more than seven days old. Any IO failure is
        /// written to the console, and mLogHome stays set, so the attempt is not repeated.
        /// </summary>
        private static string GetLogFile() {
            if (mLogHome == null) {
                string uhome = System.Environment.GetEnvironmentVariable("USERPROFILE");
                mLogHome = uhome + "\\.dsclient\\log\\explorer";
                try {
                    if (!Directory.Exists(mLogHome)) {
                        Directory.CreateDirectory(mLogHome);
                    } else {
                        DirectoryInfo dir = new DirectoryInfo(mLogHome);
                        FileInfo[] infos = dir.GetFiles();
                        TimeSpan errorDate = new TimeSpan(7, 0, 0, 0);
                        foreach (FileInfo info in infos) {
                            TimeSpan errorFileDate = System.DateTime.Now - info.CreationTime;
                            if (errorFileDate > errorDate) {
                                System.IO.File.Delete(info.FullName);
                            }
                        }
                    }
                } catch (Exception e) {
                    Console.WriteLine(e);
                }
            }
            // The yyMMdd pattern gives one file per calendar day, for example explorer- followed
            // by a two-digit year, month and day. Entries from the same day append to the same
            // file.
            return String.Format("{0}\\explorer-{1}.log", mLogHome, DateTime.Now.ToString("yyMMdd"));
        }

        /// <summary>
        /// Synchronized on a static method locks on the DebugMgr type. Log and every Synchronized
        /// Error, Event, Warning, Trace and Info overload therefore share one lock, which
        /// serialises their console and file writes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Log(string log) {
            try {
                // The file is opened in append mode and closed on every call. Any failure, such as
                // a locked file, is swallowed so that logging never throws to the caller.
                StreamWriter logger = new StreamWriter(GetLogFile(), true);
                logger.WriteLine(System.DateTime.Now);  // log time
                logger.WriteLine(log);
                logger.WriteLine();
                logger.Close();
            } catch (Exception) {
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Error(Exception e) {
            SetForeGroundColour(ForeGroundColour.Red, true);
            Console.WriteLine(e);
            Console.WriteLine();
            SetForeGroundColour();
            try {
                StreamWriter logger = new StreamWriter(GetLogFile(), true);
                logger.WriteLine(System.DateTime.Now);  // log time
                logger.WriteLine(e.Message);
                logger.WriteLine(e.StackTrace);
                logger.WriteLine();
                logger.Close();
            } catch (Exception) {
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Error(string format) {
            SetForeGroundColour(ForeGroundColour.Red, true);
            Console.WriteLine(format);
            Console.WriteLine();
            SetForeGroundColour();
            try {
                StreamWriter logger = new StreamWriter(GetLogFile(), true);
                logger.WriteLine(System.DateTime.Now);  // log time
                logger.WriteLine(format);
                logger.WriteLine();
                logger.Close();
            } catch (Exception) {
            }
        }
        public static void Error(string format, object arg1) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            string msg = String.Format(format, arg1);
            Error(msg);
        }
        public static void Error(string format, object arg1, object arg2) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2);
            Error(msg);
        }
        public static void Error(string format, object arg1, object arg2, object arg3) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            if (arg3 == null) {
                arg3 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2, arg3);
            Error(msg);
        }
        public static void Error(string format, object[] args) {
            string msg = String.Format(format, args);
            Error(msg);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Event(string format) {
            SetForeGroundColour(ForeGroundColour.Red, true);
            Console.WriteLine(format);
            Console.WriteLine();
            SetForeGroundColour();
        }
        public static void Event(string format, object arg1) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            string msg = String.Format(format, arg1);
            Event(msg);
        }
        public static void Event(string format, object arg1, object arg2) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2);
            Event(msg);
        }
        public static void Event(string format, object arg1, object arg2, object arg3) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            if (arg3 == null) {
                arg3 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2, arg3);
            Event(msg);
        }
        public static void Event(string format, object[] args) {
            string msg = String.Format(format, args);
            Event(msg);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Warning(string format) {
            SetForeGroundColour(ForeGroundColour.Yellow, true);
            Console.WriteLine(format);
            Console.WriteLine();
            SetForeGroundColour();
        }
        public static void Warning(string format, object arg1) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            string msg = String.Format(format, arg1);
            Warning(msg);
        }
        public static void Warning(string format, object arg1, object arg2) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2);
            Warning(msg);
        }
        public static void Warning(string format, object arg1, object arg2, object arg3) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            if (arg3 == null) {
                arg3 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2, arg3);
            Warning(msg);
        }
        public static void Warning(string format, object[] args) {
            string msg = String.Format(format, args);
            Warning(msg);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Trace(string format) {
            Console.WriteLine(format);
            Console.WriteLine();
        }
        public static void Trace(string format, object arg1) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            string msg = String.Format(format, arg1);
            Trace(msg);
        }
        public static void Trace(string format, object arg1, object arg2) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2);
            Trace(msg);
        }
        public static void Trace(string format, object arg1, object arg2, object arg3) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            if (arg3 == null) {
                arg3 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2, arg3);
            Trace(msg);
        }
        public static void Trace(string format, object[] args) {
            string msg = String.Format(format, args);
            Trace(msg);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Info(string format) {
            SetForeGroundColour(ForeGroundColour.Cyan, true);
            Console.WriteLine(format);
            Console.WriteLine();
            SetForeGroundColour();
        }
        public static void Info(string format, object arg1) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            string msg = String.Format(format, arg1);
            Info(msg);
        }
        public static void Info(string format, object arg1, object arg2) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2);
            Info(msg);
        }
        public static void Info(string format, object arg1, object arg2, object arg3) {
            if (arg1 == null) {
                arg1 = "(null)";
            }
            if (arg2 == null) {
                arg2 = "(null)";
            }
            if (arg3 == null) {
                arg3 = "(null)";
            }
            string msg = String.Format(format, arg1, arg2, arg3);
            Info(msg);
        }
        public static void Info(string format, object[] args) {
            string msg = String.Format(format, args);
            Info(msg);
        }

        /// <summary>
        /// Writes the first length bytes of data as hex, 16 per row, each row starting with its
        /// 8-digit offset. For length 20, the first row is offset 00000000 with bytes 0 to 15, and
        /// the second is 00000010 with bytes 16 to 19. The caller must keep length within
        /// data.Length.
        /// </summary>
        public static void DumpHex(byte[] data, int length) {
            int offset = 0;
            while (offset < length) {
                Console.Write(String.Format("{0:X8} ", offset));
                while (offset < length) {
                    Console.Write(" {0:X2}", data[offset]);
                    offset++;
                    // Breaking when offset reaches a multiple of 16 ends the row; the outer loop
                    // then writes the line break and the next offset.
                    if (offset % 16 == 0) {
                        break;
                    }
                }
                Console.WriteLine();
            }
        }
    }
}
