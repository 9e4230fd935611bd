/*
 * Lists installed Microsoft Office products; an optional flag, true by default, controls whether
 * exceptions are published to Splunk.
 */
using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IOfficeInstalledProductsChecker
    {
        List<OfficeApplicationInfo> GetInstalledMicrosoftOfficeProducts(bool publishExceptionsToSplunk = true);
    }
}
