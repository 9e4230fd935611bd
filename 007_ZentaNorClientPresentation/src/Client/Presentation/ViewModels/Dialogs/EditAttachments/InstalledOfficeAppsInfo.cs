/*
 * Immutable snapshot of which Office applications were usable for PDF conversion, built by
 * EditAttachmentsViewModel and handed to supported attachments.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
    public class InstalledOfficeAppsInfo
    {
        /// <summary>
        /// A flag is true only if an attachment of that kind existed and the application's ProgID
        /// resolved.
        /// </summary>
        public InstalledOfficeAppsInfo(bool isWordAppInstalled, bool isExcelAppInstalled, bool isPowerPointAppInstalled, bool isVisioAppInstalled)
        {
            IsWordAppInstalled = isWordAppInstalled;
            IsExcelAppInstalled = isExcelAppInstalled;
            IsPowerPointAppInstalled = isPowerPointAppInstalled;
            IsVisioAppInstalled = isVisioAppInstalled;
        }

        public bool IsWordAppInstalled { get; private set; }
        public bool IsExcelAppInstalled { get; private set; }
        public bool IsPowerPointAppInstalled { get; private set; }
        public bool IsVisioAppInstalled { get; private set; }
    }
}
