/*
 * Parses the command line into one of several file commands and hands each to the EncDec class,
 * reporting results and errors only as console text plus an exit code. Main first checks the
 * argument count against a fixed set and the first argument against a fixed header string. It then
 * picks a branch by the command name in args[1] together with the exact argument count. Each
 * branch confirms that the target file exists and that EncDec.TryOpen succeeds before doing its
 * work, converting marker tokens and numeric or boolean strings along the way. Exceptions inside a
 * command are caught in Main, while anything that escapes goes to the unhandled-exception handler,
 * which prints the message and ends the process.
 */
using System;
using System.Threading;

namespace MINOZAEncDec5
{
    /// <summary>
    /// Command interpreter.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Registered first thing in Main. It prints only the exception message, with no newline,
        /// and the finally block ends the process with exit code 0 even if the cast to Exception or
        /// the write throws.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception ex = (Exception)e.ExceptionObject;
                Console.Write(ex.Message);
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Main thread error catcher.
        /// </summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Prints only the exception message and then, in the finally block, ends the process
            // with exit code 0 whether or not the write succeeded.
            try
            {
                Console.Write(e.Exception.Message);
            }
            finally
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Returns 0 when a command finishes, 1 only when a file exists but EncDec.TryOpen reports
        /// false, and -1 for every argument, header, missing-file or caught-exception failure.
        /// Query commands print their answer to the console, and action commands print nothing on
        /// success.
        /// </summary>
        private static int Main(String[] args)
        {
            // Subscribing before any argument is read means an exception thrown outside the try
            // block below still ends in the handler, which prints the message and exits with 0.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            // A null array skips every branch and falls through to the count error at the end.
            if (args != null)
            {
                // Passing this check does not make the command valid, because each branch below
                // also demands one exact count. For example, 8 arguments fail here with "Argument
                // count error!", while "encrypt" with 4 arguments passes here but ends at
                // "Argument error!".
                if (args.Length == 3 || args.Length == 4 || args.Length == 5 || args.Length == 6 || args.Length == 7 || args.Length == 9 || args.Length == 10 || args.Length == 11 || args.Length == 12)
                {
                    // The comparison is ordinal and case-sensitive, and a mismatch returns -1
                    // before any file is touched.
                    if (!args[0].Equals("ji9lanmeno"))
                    {
                        Console.Write("Argument header error!");
                        return -1;
                    }
                    // Any exception in here lands in the catch below and returns -1. That includes
                    // a FormatException from Convert.ToInt32 or Boolean.Parse on a bad token, and
                    // anything EncDec throws.
                    try
                    {
                        // Branches match on both the command name and the exact length, so one
                        // name with different counts reaches different EncDec overloads. Name
                        // matching is case-sensitive.
                        if (args[1].Equals("issecufile") && args.Length == 3)
                        {
                            // File.Exists also returns false for a directory, an invalid path, or
                            // a path the process cannot access, so all of these report "File not
                            // exist!" with -1.
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            // This existence check followed by TryOpen repeats in every command
                            // branch. A false result is the only path that returns 1.
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // Concatenating the bool with an empty string prints "True" or
                            // "False".
                            Console.Write(EncDec.IsSecuFile(args[2]) + "");
                        }
                        else if (args[1].Equals("issecufile") && args.Length == 5)
                        {
                            // In the five-argument form the path moves to the last position,
                            // args[4], and args[2] and args[3] are passed ahead of it.
                            if (!System.IO.File.Exists(args[4]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[4]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            Console.Write(EncDec.IsSecuFile(args[4], args[2], args[3]) + "");
                        }
                        else if (args[1].Equals("issecufile") && args.Length == 11)
                        {
                            if (!System.IO.File.Exists(args[10]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[10]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // The exact token @NULL@ becomes an empty string, which lets a caller
                            // pass an empty value on the command line. For example, "@NULL@"
                            // becomes "", while any other text, including "null", passes through
                            // unchanged.
                            string ip = args[8];
                            if (ip.Equals("@NULL@"))
                                ip = "";
                            string key = args[9];
                            if (key.Equals("@NULL@"))
                                key = "";
                            // Here the path is args[10], the last argument. Convert.ToInt32 turns
                            // "30" into 30 but throws on "abc", which sends control to the catch.
                            Console.Write(EncDec.IsSecuFile(args[10], args[2], args[3], args[4], args[5], Convert.ToInt32(args[6]), Convert.ToInt32(args[7]), ip, key) + "");
                        }
                        else if (args[1].Equals("iswmequal") && args.Length == 3)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            Console.Write(EncDec.IsWMEqual(args[2]));
                        }
                        else if (args[1].Equals("iswmequal") && args.Length == 11)
                        {
                            // Unlike the 11-argument issecufile form, which takes the path from
                            // the end, this form keeps the path at args[2].
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            string wm = args[10];
                            if (wm.Equals("@NULL@"))
                                wm = "";
                            // The marker check runs before this replacement, so only the exact
                            // token @NULL@ empties the text. Every "%N%" then becomes a newline,
                            // so "A%N%B" becomes "A", newline, "B".
                            wm = wm.Replace("%N%", "\n");
                            // args[4] through args[9] are six integers in order, and the converted
                            // text goes last.
                            Console.Write(EncDec.IsWMEqual(args[2], args[3], Convert.ToInt32(args[4]), Convert.ToInt32(args[5]), Convert.ToInt32(args[6]), Convert.ToInt32(args[7]), Convert.ToInt32(args[8]), Convert.ToInt32(args[9]), wm));
                        }
                        else if (args[1].Equals("canfvfile") && args.Length == 3)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // Same single-path layout as the three-argument issecufile branch.
                            Console.Write(EncDec.CanFreeViewerFile(args[2]) + "");
                        }
                        else if (args[1].Equals("encrypt") && args.Length == 5)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // The third EncryptFile argument is null in this form. The same parsed
                            // flag from args[4] goes to both calls. SetEncRoles runs only if
                            // EncryptFile returns without throwing.
                            EncDec.EncryptFile(args[2], args[3], null, Boolean.Parse(args[4]));
                            EncDec.SetEncRoles(args[2], null, Boolean.Parse(args[4]));
                        }
                        else if (args[1].Equals("encrypt") && args.Length == 6)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // args[4] now fills the slot that was null in the five-argument form,
                            // while the role argument stays null.
                            EncDec.EncryptFile(args[2], args[3], args[4], Boolean.Parse(args[5]));
                            EncDec.SetEncRoles(args[2], null, Boolean.Parse(args[5]));
                        }
                        else if (args[1].Equals("encrypt") && args.Length == 7)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // args[5] goes only to SetEncRoles, and the shared flag moves to
                            // args[6].
                            EncDec.EncryptFile(args[2], args[3], args[4], Boolean.Parse(args[6]));
                            EncDec.SetEncRoles(args[2], args[5], Boolean.Parse(args[6]));
                        }
                        else if (args[1].Equals("advencrypt") && args.Length == 7)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // Two flags are parsed, args[5] and args[6]. Only the second also
                            // reaches SetEncRoles, whose role argument is null.
                            EncDec.EncryptFile(args[2], args[3], args[4], Boolean.Parse(args[5]), Boolean.Parse(args[6]));
                            EncDec.SetEncRoles(args[2], null, Boolean.Parse(args[6]));
                        }
                        else if (args[1].Equals("advencrypt") && args.Length == 9)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // args[8] is shared by both calls. args[6] and args[7] go only to the
                            // four-parameter SetEncRoles overload.
                            EncDec.EncryptFile(args[2], args[3], args[4], Boolean.Parse(args[5]), Boolean.Parse(args[8]));
                            EncDec.SetEncRoles(args[2], args[6], Boolean.Parse(args[7]), Boolean.Parse(args[8]));
                        }
                        else if (args[1].Equals("decrypt") && args.Length == 5)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // Unlike encrypt, decrypt makes no SetEncRoles call.
                            EncDec.DecryptFile(args[2], args[3], Boolean.Parse(args[4]));
                        }
                        else if (args[1].Equals("freeviewer") && args.Length == 5)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // Same argument layout as decrypt, but calls FreeViewerFile.
                            EncDec.FreeViewerFile(args[2], args[3], Boolean.Parse(args[4]));
                        }
                        else if (args[1].Equals("addencfilelmt") && args.Length == 10)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // Layout: path, two strings, two integers (args[5], args[6]), two
                            // marker-aware strings (args[7], args[8]), and a trailing flag.
                            string bpass = args[7];
                            if (bpass.Equals("@NULL@"))
                                bpass = "";
                            string epass = args[8];
                            if (epass.Equals("@NULL@"))
                                epass = "";
                            EncDec.AddEncFileLmt(args[2], args[3], args[4], Convert.ToInt32(args[5]), Convert.ToInt32(args[6]), bpass, epass, Boolean.Parse(args[9]));
                        }
                        else if (args[1].Equals("addencfilelmt") && args.Length == 11)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            string bpass = args[8];
                            if (bpass.Equals("@NULL@"))
                                bpass = "";
                            string epass = args[9];
                            if (epass.Equals("@NULL@"))
                                epass = "";
                            // An extra string at args[5] shifts the integers to args[6] and
                            // args[7], the marker-aware strings to args[8] and args[9], and the
                            // flag to args[10].
                            EncDec.AddEncFileLmt(args[2], args[3], args[4], args[5], Convert.ToInt32(args[6]), Convert.ToInt32(args[7]), bpass, epass, Boolean.Parse(args[10]));
                        }
                        else if (args[1].Equals("addencfilelmt") && args.Length == 12)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            string bpass = args[9];
                            if (bpass.Equals("@NULL@"))
                                bpass = "";
                            string epass = args[10];
                            if (epass.Equals("@NULL@"))
                                epass = "";
                            // A boolean at args[4] is inserted after args[3], shifting everything
                            // after it by one more position than the 11-argument form.
                            EncDec.AddEncFileLmt(args[2], args[3], Boolean.Parse(args[4]), args[5], args[6], Convert.ToInt32(args[7]), Convert.ToInt32(args[8]), bpass, epass, Boolean.Parse(args[11]));
                        }
                        else if (args[1].Equals("addfvfilelmt") && args.Length == 10)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            string bpass = args[7];
                            if (bpass.Equals("@NULL@"))
                                bpass = "";
                            string epass = args[8];
                            if (epass.Equals("@NULL@"))
                                epass = "";
                            // Same argument layout and marker handling as the 10-argument
                            // addencfilelmt branch, but calls AddFVFileLmt.
                            EncDec.AddFVFileLmt(args[2], args[3], args[4], Convert.ToInt32(args[5]), Convert.ToInt32(args[6]), bpass, epass, Boolean.Parse(args[9]));
                        }
                        else if (args[1].Equals("addwm") && args.Length == 12)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            string wm = args[10];
                            if (wm.Equals("@NULL@"))
                                wm = "";
                            wm = wm.Replace("%N%", "\n");
                            // Same marker and newline handling and the same six-integer layout as
                            // the 11-argument iswmequal branch, plus a trailing flag in args[11].
                            EncDec.AddWM(args[2], args[3], Convert.ToInt32(args[4]), Convert.ToInt32(args[5]), Convert.ToInt32(args[6]), Convert.ToInt32(args[7]), Convert.ToInt32(args[8]), Convert.ToInt32(args[9]), wm, Boolean.Parse(args[11]));
                        }
						else if (args[1].Equals("resetwm") && args.Length == 4)
                        {
                            if (!System.IO.File.Exists(args[2]))
                            {
                                Console.Write("File not exist!");
                                return -1;
                            }
                            bool result = EncDec.TryOpen(args[2]);
                            if (!result)
                            {
                                Console.Write("File is locked!");
                                return 1;
                            }
                            // args[3] must parse as a boolean. Boolean.Parse accepts "true" or
                            // "false" in any letter case and throws on anything else.
                            EncDec.ResetWM(args[2], Boolean.Parse(args[3]));
                        }
                        else
                        {
                            // Reached by an unknown command name, or by a known name whose count
                            // passed the earlier check but matches none of its forms.
                            Console.Write("Argument error!");
                            return -1;
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the stack trace is printed, not the exception message.
                        Console.Write(e.StackTrace);
                        return -1;
                    }
                    // Reached after any branch that did not return early.
                    return 0;
                }
            }
            // Reached when args is null or its count is not one of the allowed values.
            Console.Write("Argument count error!");
            return -1;
        }
    }
}
