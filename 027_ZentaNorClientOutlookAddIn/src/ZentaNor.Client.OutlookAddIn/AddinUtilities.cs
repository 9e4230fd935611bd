/*
 * Converts an internet-format (RFC 822) mail file into an Outlook .msg file through a Redemption
 * session and returns the new file's path. Both public methods collect every COM object that
 * CreateMsgFile obtains and release them in a finally block, so the session and message are
 * released even when the import fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using ZentaNor.EmailManagement.OutlookUtilities;
using ZentaNor.Client.OutlookAddIn.Interfaces;
using Redemption;

namespace ZentaNor.Client.OutlookAddIn
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class AddinUtilities : StandardOleMarshalObject, IAddinUtilities
    {
        protected readonly IOutlookUtilities outlookUtilities;

        public AddinUtilities(IOutlookUtilitiesFactory outlookUtilitiesFactory)
        {
            outlookUtilities = outlookUtilitiesFactory.OutlookUtilitiesInstance;
        }

        /// <summary>
        /// Writes the converted message under a new GUID-named .msg in folderPath, so repeated
        /// calls never collide, and leaves the source file in place.
        /// </summary>
        public void GetFileNameForPrint(string path, string folderPath, out string result)
        {
            List<object> objectsToDispose = new List<object>();
            
            try
            {
                string destinationFilePath = Path.Combine(folderPath, $"{Guid.NewGuid()}.msg");
                result = CreateMsgFile(path, destinationFilePath, objectsToDispose);
            }
            finally
            {
                Globals.ThisAddIn.MarshalWrapper.ReleaseComObjects(objectsToDispose, true);
            }
        }

        /// <summary>
        /// Converts next to the source, with the same name and a .msg extension.
        /// </summary>
        public void ConvertEmlToMsg(string path, out string result)
        {
            List<object> objectsToDispose = new List<object>();

            try
            {
                string destinationFilePath = Path.ChangeExtension(path, ".msg");
                // Creates or truncates the target as an empty file, because the message is opened
                // from an existing file at that path before the import.
                System.IO.File.Create(destinationFilePath).Dispose();
                result = CreateMsgFile(path, destinationFilePath, objectsToDispose);
                // The source is deleted only after a successful save; if the conversion throws,
                // the original file is kept.
                System.IO.File.Delete(path);
            }
            finally
            {
                Globals.ThisAddIn.MarshalWrapper.ReleaseComObjects(objectsToDispose, true);
            }
        }

        /// <summary>
        /// Each COM object is added to objectsToDispose right after it is obtained, so the caller's
        /// finally block can release it even if a later step throws.
        /// </summary>
        private string CreateMsgFile(string sourceFilePath, string destinationFilePath, List<object> objectsToDispose)
        {
            var session = outlookUtilities.GetCurrentOutlookRdoSession(true);
            objectsToDispose.Add(session);
            var rdoMail = session.CreateMessageFromMsgFile(destinationFilePath);
            objectsToDispose.Add(rdoMail);
            // Import replaces the empty message's content with the parsed RFC 822 source; Save
            // then writes it to destinationFilePath.
            rdoMail.Import(sourceFilePath, rdoSaveAsType.olRFC822);
            rdoMail.Save();

            return destinationFilePath;
        }
    }
}
