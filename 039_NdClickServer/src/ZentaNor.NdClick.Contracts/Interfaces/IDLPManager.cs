/*
 * Contract that takes a callback for deleting a local document and tracks changes to one document
 * when needed.
 */
using System;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IDLPManager
    {
        void InitDLPManager(Func<LocalDocument, bool> deleteMethod);

        void StartTrackingChangesIfNeeded(LocalDocument document);
    }
}
