/*
 * Message classes for document events, login and logout, online and echoing state, and open, save
 * and move requests. Document events share a base holding the IDocument. The saving, saved and
 * opened events add the DocumentEchoInfo and a cached ComDocumentInfo. LoginMessage and
 * LogoutMessage inherit the ClientId rule of LoginMessageBase. The two state messages override
 * Equals, so messages with the same state compare equal.
 */
using System.Runtime.Remoting.Messaging;
using System.Windows;
using ZentaNor.Client.COM;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Models.COM;

namespace ZentaNor.Client.Common.Models.Messages
{
    public abstract class OfficeDocumentMessageBase
    {
        public IDocument Document { get; set; }
    }

    public abstract class DocumentMessageBase : OfficeDocumentMessageBase
    {
        public DocumentEchoInfo DocumentEchoInfo { get; set; }
        public ComDocumentInfo CachedDocument { get; set; }
    }

    public class DocumentSavingMessage : DocumentMessageBase
    {
    }

    public class DocumentSavedMessage : DocumentMessageBase
    {
    }

    public class DocumentOpenedMessage : DocumentMessageBase
    {
    }
    
	public class LoginMessage:LoginMessageBase
    {
        

	}
    
    public class LogoutMessage : LoginMessageBase
    {
        public LogoutMessage()
        {
            // A new LogoutMessage has ResetAddInsOfflineState true unless the sender sets it false
            // afterward.
            ResetAddInsOfflineState = true;
        }

        public bool ResetAddInsOfflineState { get; set; }
    }

    public class LoginStatusChangedMessage
    {
        
    }

    /// <summary>
    /// Move request between a local file name and a new one; Handled is writable by whoever
    /// processes the message.
    /// </summary>
    public class MoveDocumentMessage
    {
        public string LocalFileName { get; set; }
        public string NewFileName { get; set; }
        public bool Handled { get; set; }
    }

    public class DocumentStatusMessage
    {
        public NotifyStatusModel Model { get; set; }
    }

    public class OpenDocumentSilentMessage
    {
        /// <summary>
        /// True only when DocumentId is neither null nor empty; DocumentVersion is separate and may
        /// be null.
        /// </summary>
        public bool HasDocumentId
        {
            get { return !string.IsNullOrEmpty(DocumentId); }
        }

        public string DocumentId { get; set; }

        public int? DocumentVersion { get; set; }
    }

    public class SaveDocumentMessage
    {
        public string Cabinet { get; set; }

        /// <summary>
        /// Profile attributes to save with the document, in the same collection type
        /// ComDocumentInfo uses.
        /// </summary>
        public NdProfileAttributesCollection Attributes { get; set; }

        public string Path { get; set; }

        public string FileName { get; set; }

        public string ContainerId { get; set; }

        public string ContainerExtension { get; set; }

        /// <summary>
        /// Used to show dialog while we normaly Save 
        /// </summary>
        public bool ForceShowSaveAsDialog { get; set; }

        public string DocumentId { get; set; }

        public bool IsOfficialVersion { get; set; }

        public bool ShowBrowseLocal { get; set; }
    }

    public class EchoingStateMessage
    {
        public EchoingState State { get; set; }

        /// <summary>
        /// Equal only when the other object is an EchoingStateMessage with the same State; null or
        /// another type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var msg = obj as EchoingStateMessage;
            return msg != null && msg.State == State;
        }

        public override int GetHashCode()
        {
            // Hashes State alone, matching what Equals compares.
            return State.GetHashCode();
        }
    }

    public class OnlineStateChangedMessage
    {
        public bool IsOnline {get;set;}

        /// <summary>
        /// Equal only when the other object is an OnlineStateChangedMessage with the same IsOnline
        /// value.
        /// </summary>
        public override bool Equals(object obj)
        {
            var msg = obj as OnlineStateChangedMessage;
            return msg != null && msg.IsOnline == IsOnline;
        }
    }

    public class OpenDocumentMessage
    {
        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        public bool ShowBrowseLocal { get; private set; }
        public OpenDocumentMessage(bool showBrowseLocal)
        {
            ShowBrowseLocal = showBrowseLocal;
        }
    }

	public class UnauthenticatedMessage {}
}
