using System;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The Office application that hosts an add-in (its ThisAddIn): its start and end, its version and its documents.
    /// </summary>
    public interface IOfficeApplication : IMultiDocumentApplication
    {
        event EventHandler Startup;

        event EventHandler Shutdown;

        OfficeVersions OfficeVersion { get; }

        OfficeApplications OfficeApplication { get; }

        IOfficeDocument GetActiveDocument();
    }
}
