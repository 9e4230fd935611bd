/*
 * Builds, once at construction, a list that maps file extensions to the process names that can
 * handle them. It adds the built-in Word, Excel, PowerPoint and Visio lists, then one PDF entry
 * for each PDF application the reader reports. Registry settings are applied last and replace
 * every built-in entry for each extension they mention. GetProcessName returns all names for an
 * extension, ignoring case, and one extension can have several: "xml" maps to WINWORD, EXCEL and
 * POWERPNT, and "htm" maps to WINWORD and EXCEL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic.OpenDocuments
{
    public class FileExtensionMapper : IFileExtensionMapper
    {
        private const string PdfExtension = "pdf";
        private const string WordProcessName = "WINWORD";
        private const string ExcelProcessName = "EXCEL";
        private const string PowerPointProcessName = "POWERPNT";
        private const string VisioPointProcessName = "VISIO";

        /// <summary>
        /// Entries are in insertion order: built-ins list by list, then PDF entries, then registry
        /// overrides appended at the end.
        /// </summary>
        private readonly List<ExtensionToProcessRelation> extensionsMap;
        private readonly IExtensionRelatedApplicationsSettingsReader extensionRelatedApplicationsSettingsReader;

        private readonly List<string> wordExtensions =
            new List<string>
            {
                "docx", "docm", "dotx", "dotm", // main Word extensions
                "doc", "dot", // old Word formats
                "htm", "html",
                "rtf", // Universal formats
                "mht", "mhtml", // Web formats
                "xml", // Web and Office formats formats
                "odt",
                "txt", // other Word extensions
                "wps", "wp", "wp7", "wp6", "wp5", "wp4", // other
            };

        private readonly List<string> excelExtensions = new List<string>
        {
            "xl*", "xlsx", "xlsm", "xlsb", "xlam", "xltx", "xltm", "xls", "xlt", "htm", "html", "mht", "mhtml", "xml",
            "xla", "xlm", "xlv", "odc", "uxdc", "ods", "txt", "csv", "prn", "dif", "slk"
        };

        private readonly List<string> powerPointExtensions = new List<string> { "pptx", "ppt", "pptm", "ppsx", "pps", "ppsm", "potx", "pot", "potm", "odp", "xml" };

        private readonly List<string> visioExtensions = new List<string>
        {
            "vsdx", "vssx", "vstx", "vsdm", "vssm", "vstm", "vsd", "vdw", "vss", "vst"
        };

        public FileExtensionMapper(IPdfApplicationsInfoReader pdfApplicationsInfoReader,
            IExtensionRelatedApplicationsSettingsReader extensionRelatedApplicationsSettingsReader)
        {
            this.extensionRelatedApplicationsSettingsReader = extensionRelatedApplicationsSettingsReader;
            extensionsMap = new List<ExtensionToProcessRelation>();
            wordExtensions.ForEach(extension => { extensionsMap.Add(new ExtensionToProcessRelation(extension, WordProcessName)); });
            excelExtensions.ForEach(extension =>
            { 
                extensionsMap.Add(new ExtensionToProcessRelation(extension, ExcelProcessName));
            });
            powerPointExtensions.ForEach(
                extension =>
                {
                    extensionsMap.Add(new ExtensionToProcessRelation(extension, PowerPointProcessName));
                });
            visioExtensions.ForEach(extension => { extensionsMap.Add(new ExtensionToProcessRelation(extension, VisioPointProcessName)); });
            // A full executable path is reduced to its bare file name, e.g. a path ending in
            // "\App.exe" gives "App", the form the process-name lookup uses.
            if (!string.IsNullOrEmpty(pdfApplicationsInfoReader.AcrobatExecutablePath))
            {
                extensionsMap.Add(new ExtensionToProcessRelation(PdfExtension,
                    Path.GetFileNameWithoutExtension(pdfApplicationsInfoReader.AcrobatExecutablePath)));
            }

            if (!string.IsNullOrEmpty(pdfApplicationsInfoReader.ReaderExecutablePath))
            {
                extensionsMap.Add(new ExtensionToProcessRelation(PdfExtension,
                    Path.GetFileNameWithoutExtension(pdfApplicationsInfoReader.ReaderExecutablePath)));
            }

            if (pdfApplicationsInfoReader.IsNuanceInstalled)
            {
                extensionsMap.Add(new ExtensionToProcessRelation(PdfExtension, pdfApplicationsInfoReader.NuanceProcessName));
            }

            if (pdfApplicationsInfoReader.IsKofaxInstalled)
            {
                extensionsMap.Add(new ExtensionToProcessRelation(PdfExtension, pdfApplicationsInfoReader.KofaxProcessName));
            }

            // Must run after all built-in entries are added, so the overrides can remove them.
            ApplyUserSettingsToExtensionsMap(extensionsMap);
        }

        /// <summary>
        /// Returns an empty list when no entry matches the extension.
        /// </summary>
        public List<string> GetProcessName(string extension)
        {
            return extensionsMap
                .Where(i => string.Equals(i.Extension, extension, StringComparison.OrdinalIgnoreCase))
                .Select(i => i.ProcessName).ToList();
        }

        /// <summary>
        /// Example: the built-ins give txt→WINWORD and txt→EXCEL, and the registry gives txt→ProcA.
        /// Both txt built-ins are removed and txt→ProcA is appended. Extensions absent from the
        /// registry keep their built-ins. The match ignores case, so a registry "TXT" also replaces
        /// "txt". A null or empty result leaves the map unchanged.
        /// </summary>
        private void ApplyUserSettingsToExtensionsMap(List<ExtensionToProcessRelation> extensionsMap)
        {
            var userSettingsMap = extensionRelatedApplicationsSettingsReader
                .GetExtensionRelatedApplicationsSettings();
            if (userSettingsMap != null && userSettingsMap.Any())
            {
                var userSettingsExtensions = userSettingsMap.Select(i => i.Extension).Distinct();
                extensionsMap.RemoveAll(extensionMapItem => userSettingsExtensions.Any(
                    suerSettingMapItem => string.Equals(extensionMapItem.Extension, suerSettingMapItem,
                        StringComparison.OrdinalIgnoreCase)));
                extensionsMap.AddRange(userSettingsMap);
            }
        }
    }
}
