/*
 * Exposes save options as NdDocumentInfo and accepts a Func<NdDocumentInfo> getter through
 * SetGetter.
 */
using System;

using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IPredefinedSaveOptionsHelper
    {
        NdDocumentInfo GetSaveOptions();

        void SetGetter(Func<NdDocumentInfo> getter);
    }
}
