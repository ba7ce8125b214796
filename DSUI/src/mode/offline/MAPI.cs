using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DSShared.com.lanmeno.dsclient.util;

namespace DSUI.com.lanmeno.dsclient.ui.mode.offline
{
    /// <summary>
    /// A mail through the desktop's mail program (Simple MAPI, MAPISendMail of mapi32.dll): the
    /// attachments added, then a mail window with subject and body for the user to send. The result
    /// is MAPI's code, 0 when the window was shown; without a mail program the call fails and the
    /// caller shows the text instead.
    /// </summary>
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_E_FAILURE = 2;

        private readonly List<String> attachments = new List<String>();

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        public void AddAttachment(String filename)
        {
            attachments.Add(filename);
        }

        public int SendMailPopup(IntPtr hwnd, String subject, String body)
        {
            MapiMessage msg = new MapiMessage();
            msg.subject = subject;
            msg.noteText = body;
            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr files = IntPtr.Zero;
            try
            {
                if (attachments.Count > 0)
                {
                    files = Marshal.AllocHGlobal(size * attachments.Count);
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        MapiFileDesc fd = new MapiFileDesc();
                        fd.position = -1;
                        fd.path = attachments[i];
                        fd.name = Path.GetFileName(attachments[i]);
                        Marshal.StructureToPtr(fd, new IntPtr(files.ToInt64() + i * size), false);
                    }
                    msg.fileCount = attachments.Count;
                    msg.files = files;
                }
                return MAPISendMail(IntPtr.Zero, hwnd, msg, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            catch (Exception e)
            {
                Logger.getInstance().logException(e);
                return MAPI_E_FAILURE;
            }
            finally
            {
                if (files != IntPtr.Zero)
                {
                    for (int i = 0; i < attachments.Count; i++)
                    {
                        Marshal.DestroyStructure(new IntPtr(files.ToInt64() + i * size), typeof(MapiFileDesc));
                    }
                    Marshal.FreeHGlobal(files);
                }
            }
        }
    }
}
