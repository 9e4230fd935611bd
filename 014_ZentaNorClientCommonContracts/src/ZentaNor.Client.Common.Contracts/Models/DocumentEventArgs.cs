/*
 * Event arguments that carry the IDocument an event concerns.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;

namespace ZentaNor.Client.Common.Contracts.Models
{
    public class DocumentEventArgs : EventArgs
    {
        public IDocument Document { get; set; }
    }
}
