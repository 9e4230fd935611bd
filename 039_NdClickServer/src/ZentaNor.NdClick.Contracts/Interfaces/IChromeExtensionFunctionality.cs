/*
 * Contract for the browser extension's work: choosing files for court filing, saving files with a
 * result for each, and reading the extension settings.
 */
using System.Collections.Generic;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IChromeExtensionFunctionality
    {
        string[] CourtFile(string browserAgent, bool allowMultiSelection = false);

        IEnumerable<FileUploadingResult> SaveFiles(IEnumerable<string> filePaths, string browserAgent);

        ChromeExtensionOptions GetChromeExtensionSettings();
    }
}
