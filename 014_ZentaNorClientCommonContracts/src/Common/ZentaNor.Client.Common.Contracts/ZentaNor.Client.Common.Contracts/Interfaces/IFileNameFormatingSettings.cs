/*
 * Settings for file name formatting: a USPTO format toggle and where the document ID is placed.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFileNameFormatingSettings : IBaseSettings
{
    bool EnableUSPTOFileNameFormat { get; set; }
    DocIDLocation DocIDLocation { get; set; }
}
