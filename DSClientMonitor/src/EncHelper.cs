/*
 * Static helpers that decide whether a file still needs encryption and that run the external
 * encryption tool. IsSecuFile first confirms the file exists and can be opened for reading and
 * writing, then classifies its format. EncryptFile runs the tool twice, first an encrypt step and
 * then a watermark reset, and turns any nonzero exit into an exception that carries the tool's
 * standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace DSClientMonitor {
    class EncHelper {
        /// <summary>
        /// Possible results of IsSecuFile; it returns only NONE, DEFAULT and OLDFMT.
        /// </summary>
        public const int SECUFILE_NONE = 0;
        public const int SECUFILE_DEFAULT = 1;
        public const int SECUFILE_OLDFMT = 2;
        public const int SECUFILE_DIFFTOKENACL = 3;

        /// <summary>
        /// HRESULTs that TryOpen treats as a locked file rather than as a real I/O failure.
        /// </summary>
        private const uint HRFileLocked = 0x80070020;
        private const uint HRPortionOfFileLocked = 0x80070021;

        /// <summary>
        /// Opens with ReadWrite access while sharing ReadWrite, so it fails only when another
        /// handle refuses that sharing. It returns false for the two lock HRESULTs and rethrows
        /// every other IOException; other exception types, such as access denied, pass through
        /// unchanged.
        /// </summary>
        public static bool TryOpen(string path) {

            Stream stream = null;
            try {
                stream = File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
                if (stream != null) {
                    stream.Close();
                }
                return true;
            } catch (IOException ioException) {
                if (!FileIsLocked(ioException)) throw;
                stream = null;
                return false;
            }
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line rules: backslashes before a quote are
        /// doubled plus one, trailing backslashes are doubled before the closing quote, and all
        /// others stay as they are. For example, C:\a\ becomes "C:\a\\" and a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArgument(string arg) {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                if (c == '"') {
                    sb.Append('\\', backslashes * 2 + 1);
                } else {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private static bool FileIsLocked(IOException ioException) {
            uint HR = (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ioException);
            return HR == HRFileLocked || HR == HRPortionOfFileLocked;
        }

        /// <summary>
        /// Throws when the file is missing or locked, so callers treat both cases as failures to
        /// retry. A null format gives NONE, a format other than FileFormat.Default gives OLDFMT,
        /// and Default gives DEFAULT.
        /// </summary>
        public static int IsSecuFile(string filename) {
            if (!File.Exists(filename)) {
                throw new Exception("File not exist!");
            }
            if (!EncHelper.TryOpen(filename)) {
                throw new Exception("File is locked!");
            }
            MINOZA.FileFormat ff = MINOZA.FileFormat.GetFileFormatEx(filename);
            if (ff == null) {
                return EncHelper.SECUFILE_NONE;
            }
            if (ff != MINOZA.FileFormat.Default) {
                return EncHelper.SECUFILE_OLDFMT;
            }
            return EncHelper.SECUFILE_DEFAULT;
        }

        /// <summary>
        /// Blocks until both tool runs finish. The encrypt run must exit with 0 before the
        /// watermark reset starts.
        /// </summary>
        public static void EncryptFile(string filename, string privatekey, int tokenid) {
            ProcessStartInfo psi = null;
            string[] pArray = null;
            string pArg = null;
            Process encProcess;
            pArray = new string[] { "<ENCDEC_TOOL_PASSPHRASE>", "advencrypt", QuoteArgument(filename), privatekey, tokenid + "", "true", "true" };

            pArg = String.Join(" ", pArray);
            psi = new ProcessStartInfo("MINOZAEncDec5.exe", pArg
                 );
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;

            encProcess = new Process();
            encProcess.StartInfo = psi;
            encProcess.Start();
            // Standard output is read to the end before WaitForExit, so the tool cannot stall on a
            // full output pipe; on failure this text becomes the exception message.
            string encError = encProcess.StandardOutput.ReadToEnd();
            encProcess.WaitForExit();
            int encResult = encProcess.ExitCode;
            if (encResult != 0) {
                throw new Exception(encError);
            }



            // Second run on the same file, with the same quoting and the same error handling.
            pArray = new string[] { "<ENCDEC_TOOL_PASSPHRASE>", "resetwm", QuoteArgument(filename), "true" };
            pArg = String.Join(" ", pArray);
            // reset watermark
            psi = new ProcessStartInfo("MINOZAEncDec5.exe", pArg);
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;

            encProcess = new Process();
            encProcess.StartInfo = psi;
            encProcess.Start();
            encError = encProcess.StandardOutput.ReadToEnd();
            encProcess.WaitForExit();
            encResult = encProcess.ExitCode;
            if (encResult != 0) {
                throw new Exception(encError);
            }
        }
    }
}
