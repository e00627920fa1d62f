using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace IXRIRIO.Win32Mapi
{
    /// <summary>
    /// Hands files to the user's mail program through Simple MAPI (MAPI32.DLL): a new mail with
    /// the attached files opens for the user to address and send. Where the system has no MAPI
    /// library, sending fails with an error text instead of an exception.
    /// </summary>
    public class CMapi
    {
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_USER_ABORT = 1;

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
        private static extern int MAPISendMail(IntPtr a_session, IntPtr a_hwnd, MapiMessage a_message, int a_nFlags, int a_nReserved);

        private List<string> m_attachments = new List<string>();
        private int m_nLastError = SUCCESS_SUCCESS;
        private string m_strLastError = null;

        public void Attach(string a_strFileName)
        {
            m_attachments.Add(a_strFileName);
        }

        /// <summary>
        /// Opens the mail program with all attached files. False when the mail could not be handed
        /// over; Error() then tells why. A mail the user discards counts as sent.
        /// </summary>
        public bool sendAttachmentEMail()
        {
            MapiMessage message = new MapiMessage();
            int descSize = Marshal.SizeOf(typeof(MapiFileDesc));
            IntPtr files = Marshal.AllocHGlobal(descSize * Math.Max(m_attachments.Count, 1));
            try
            {
                for (int i = 0; i < m_attachments.Count; i++)
                {
                    MapiFileDesc desc = new MapiFileDesc();
                    // -1: the attachment is not placed inside the note text
                    desc.position = -1;
                    desc.path = m_attachments[i];
                    desc.name = Path.GetFileName(m_attachments[i]);
                    Marshal.StructureToPtr(desc, files + i * descSize, false);
                }
                message.fileCount = m_attachments.Count;
                message.files = files;

                try
                {
                    m_nLastError = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                    m_strLastError = null;
                }
                catch (DllNotFoundException x)
                {
                    m_nLastError = -1;
                    m_strLastError = x.Message;
                }
                catch (EntryPointNotFoundException x)
                {
                    m_nLastError = -1;
                    m_strLastError = x.Message;
                }
            }
            finally
            {
                for (int i = 0; i < m_attachments.Count; i++)
                {
                    Marshal.DestroyStructure(files + i * descSize, typeof(MapiFileDesc));
                }
                Marshal.FreeHGlobal(files);
            }
            return m_nLastError == SUCCESS_SUCCESS || m_nLastError == MAPI_USER_ABORT;
        }

        /// <summary>
        /// The text of the last failure of sendAttachmentEMail.
        /// </summary>
        public string Error()
        {
            if (m_strLastError != null)
            {
                return m_strLastError;
            }
            switch (m_nLastError)
            {
                case SUCCESS_SUCCESS:
                    return "OK";
                case MAPI_USER_ABORT:
                    return "User aborted.";
                case 2:
                    return "General MAPI failure.";
                case 3:
                    return "MAPI login failure.";
                case 5:
                    return "Insufficient memory.";
                case 11:
                    return "Attachment not found.";
                case 12:
                    return "Attachment open failure.";
                case 13:
                    return "Attachment write failure.";
                case 26:
                    return "No default mail program is set up.";
                default:
                    return "MAPI error " + m_nLastError.ToString();
            }
        }
    }
}
