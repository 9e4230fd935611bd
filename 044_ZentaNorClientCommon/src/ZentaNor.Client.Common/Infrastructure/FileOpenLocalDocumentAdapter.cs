/*
 * Shows a single-selection open-file dialog filtered to the given extensions and returns the
 * chosen path, or an empty string when the dialog is cancelled.
 */
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Linq;

namespace ZentaNor.Client.Common.Infrastructure
{ 
    public class FileOpenLocalDocumentAdapter : IFileOpenLocalDocumentAdapter
    {
        public string OpenLocalOpenDialog(string commaSeparatedExtensions, string initialDirectory, string fileExtensionLabel)
        {
            var openFileDialog = new OpenFileDialog {Multiselect = false};
            // Example: "docx,pdf" becomes "*.docx;*.pdf". Items are not trimmed, so a space after
            // a comma stays in the pattern.
            var fileFilterValues = string.Join(";", commaSeparatedExtensions
                .Split(",".ToCharArray())
                .Select(@extension => "*." + @extension));
            // Builds the single label|pattern pair that the Filter property expects.
            openFileDialog.Filter = fileExtensionLabel + "|" + fileFilterValues;
            openFileDialog.InitialDirectory = initialDirectory;
            if (openFileDialog.ShowDialog() == true)
            {
                return openFileDialog.FileName;
            }

            return string.Empty;
        }
    }
}
