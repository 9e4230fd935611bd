/*
 * Read-write string of extended extensions for the Word compare dialog.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IWordCompareSettings
    {
        string CompareDialogExtendedExtensions { get; set; }
    }
}
