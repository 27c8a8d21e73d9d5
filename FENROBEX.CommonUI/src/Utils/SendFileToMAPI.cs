using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SendFileTo
{
    /// <summary>
    /// Opens the default mail program's new-message window (Simple MAPI, MAPISendMail with a dialog) with a subject,
    /// a body and the files added as attachments. Used to send a licence request file or an investigation export.
    /// </summary>
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;

        private readonly List<string> _attachments = new List<string>();

        public void AddAttachment(string strAttachmentFileName)
        {
            _attachments.Add(strAttachmentFileName);
        }

        /// <summary>
        /// Shows the mail window; returns the MAPI result code (0 = sent or handed to the mail program).
        /// </summary>
        public int SendMailPopup(string strSubject, string strBody)
        {
            MapiMessage msg = new MapiMessage();
            msg.subject = strSubject;
            msg.noteText = strBody;

            int size = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr files = IntPtr.Zero;
            if (_attachments.Count > 0)
            {
                files = Marshal.AllocHGlobal(_attachments.Count * size);
                for (int i = 0; i < _attachments.Count; i++)
                {
                    MapiFileDesc file = new MapiFileDesc();
                    file.position = -1;
                    file.path = _attachments[i];
                    file.name = Path.GetFileName(_attachments[i]);
                    Marshal.StructureToPtr(file, new IntPtr(files.ToInt64() + i * size), false);
                }
            }
            msg.fileCount = _attachments.Count;
            msg.files = files;

            try
            {
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, msg, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                if (files != IntPtr.Zero)
                {
                    for (int i = 0; i < _attachments.Count; i++)
                        Marshal.DestroyStructure(new IntPtr(files.ToInt64() + i * size), typeof(MapiFileDesc));
                    Marshal.FreeHGlobal(files);
                }
            }
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr sess, IntPtr hwnd, MapiMessage message, int flg, int rsv);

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
    }
}
