/*
 * Declares a contract that reads which applications relate to which file extensions.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public interface IExtensionRelatedApplicationsSettingsReader
    {
        List<ExtensionToProcessRelation> GetExtensionRelatedApplicationsSettings();
    }
}
