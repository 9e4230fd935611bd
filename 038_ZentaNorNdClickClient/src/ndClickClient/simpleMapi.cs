/*
 * Builds a Simple MAPI message in unmanaged memory and hands it to MAPISendMail. Recipients and
 * attachments are copied into native arrays, the message points at them, and a finally block frees
 * both arrays whatever the call does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClickClient
{
    /// <summary>
    /// Simple MAPI: hands a new e-mail with its attachments to the default mail program when Outlook is not there.
    /// Answers MAPISendMail's code (0 sent, 1 cancelled by the user).
    /// </summary>
    internal static class simpleMapi
    {
        /// <summary>
        /// Simple MAPI flag that shows the compose dialog, so the user reviews and sends the
        /// message.
        /// </summary>
        private const int MapiDialog = 0x8;
        private const int MapiLogonUi = 0x1;
        private const int MapiTo = 1;

        public static uint SendMail(string addresses, string subject, string body, List<EmailAttachment> attachments)
        {
            // Splits on semicolons, drops empty entries and trims each one, so "a; b;" gives two
            // recipients; a null string throws.
            var recipients = addresses.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(address => new MapiRecipDesc { recipClass = MapiTo, name = address.Trim() })
                .ToArray();
            // A position of -1 keeps each attachment out of the body text.
            var files = attachments
                .Select(attachment => new MapiFileDesc { position = -1, path = attachment.Path, name = attachment.DisplayName })
                .ToArray();

            var recipientsMemory = Marshal(recipients);
            var filesMemory = Marshal(files);
            try
            {
                var message = new MapiMessage
                {
                    subject = subject,
                    noteText = body,
                    recipCount = recipients.Length,
                    recips = recipientsMemory,
                    fileCount = files.Length,
                    files = filesMemory
                };

                // Passing no session handle lets MAPI log on by itself; the flags 0x1 | 0x8 = 9
                // allow a logon prompt and the compose dialog.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
            }
            finally
            {
                Release<MapiRecipDesc>(recipientsMemory, recipients.Length);
                Release<MapiFileDesc>(filesMemory, files.Length);
            }
        }

        /// <summary>
        /// Copies the structs back to back into one HGlobal block. An empty array gives
        /// IntPtr.Zero, which pairs with a count of 0.
        /// </summary>
        private static IntPtr Marshal<T>(T[] items)
        {
            if (items.Length == 0)
            {
                return IntPtr.Zero;
            }

            // If a struct marshals to 24 bytes, three items take 72 bytes at offsets 0, 24 and 48.
            var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            var memory = System.Runtime.InteropServices.Marshal.AllocHGlobal(size * items.Length);
            for (var i = 0; i < items.Length; i++)
            {
                // false, because the new block holds no earlier structure to free.
                System.Runtime.InteropServices.Marshal.StructureToPtr(items[i], memory + i * size, false);
            }

            return memory;
        }

        /// <summary>
        /// Must get the same count that was marshalled: DestroyStructure frees the strings
        /// StructureToPtr allocated for each element, and then the block itself is freed.
        /// </summary>
        private static void Release<T>(IntPtr memory, int count)
        {
            if (memory == IntPtr.Zero)
            {
                return;
            }

            var size = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            for (var i = 0; i < count; i++)
            {
                System.Runtime.InteropServices.Marshal.DestroyStructure(memory + i * size, typeof(T));
            }

            System.Runtime.InteropServices.Marshal.FreeHGlobal(memory);
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern uint MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Declared as a class, so the P/Invoke passes a pointer to it as MAPISendMail expects; the
        /// field order must match the native struct.
        /// </summary>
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
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        /// <summary>
        /// Field order and types mirror the native descriptor; reordering them breaks the layout
        /// MAPI reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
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
