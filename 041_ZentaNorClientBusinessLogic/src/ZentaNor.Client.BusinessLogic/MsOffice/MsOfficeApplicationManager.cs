/*
 * Routes document operations to one of four application wrappers. Create, open and activate choose
 * a wrapper by file extension, while close and release choose by the application type stored in
 * the info. Each public method catches and logs every exception and returns null or false, or
 * nothing, instead of throwing. A typical caller gets an info for an extension, opens or activates
 * a file with it, then closes and releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic.MsOffice
{
    public class MsOfficeApplicationManager : IMsOfficeApplicationManager
    {
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Order matters for lookup: FirstOrDefault returns the first wrapper whose list holds the
        /// extension, so Word beats Excel, PowerPoint and Visio on any shared extension.
        /// </summary>
        private List<IMsOfficeApplicationOperationsWrapper> officeApplicationWrappers;

        public MsOfficeApplicationManager(
            IExceptionLogger exceptionLogger,
            IMsOfficeApplicationOperationsWrapper wordApplicationOperationsWrapper,
            IMsOfficeApplicationOperationsWrapper excelApplicationOperationsWrapper,
            IMsOfficeApplicationOperationsWrapper powerPointApplicationOperationsWrapper,
            IMsOfficeApplicationOperationsWrapper visioApplicationOperationsWrapper
            )
        {
            this.exceptionLogger = exceptionLogger;
            officeApplicationWrappers = new List<IMsOfficeApplicationOperationsWrapper>()
            {
                wordApplicationOperationsWrapper,
                excelApplicationOperationsWrapper,
                powerPointApplicationOperationsWrapper,
                visioApplicationOperationsWrapper,
            };
        }

        /// <summary>
        /// Returns null when no wrapper lists the extension, such as an Excel file with Excel
        /// startup disabled, or when creation throws.
        /// </summary>
        public MsOfficeApplicationInfo GetMsOfficeApplicationForDocument(string documentExtension)
        {
            try
            {
                return GetMsOfficeApplicationOperationsWrapper(documentExtension)?.CreateMsApplication();
            }
            catch (Exception exc)
            {
                this.exceptionLogger.Log(exc, true, false);
            }

            return null;
        }

        /// <summary>
        /// The wrapper is chosen again from filePath's extension. If none matches, the call fails
        /// inside the try and the method returns false after logging.
        /// </summary>
        public bool OpenDocumentInMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo, bool shouldOpenReadOnly, string filePath)
        {
            try
            {
                if (msOfficeApplicationInfo != null)
                {
                    return GetMsOfficeApplicationOperationsWrapper(filePath.GetFileExtensionWithoutDot())
                        .OpenDocument(msOfficeApplicationInfo, shouldOpenReadOnly, filePath);
                }
            }
            catch (Exception exc)
            {
                this.exceptionLogger.Log(exc, true, false);
            }

            return false;
        }

        public bool ActivateDocumentInMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo, string filePath)
        {
            try
            {
                if (msOfficeApplicationInfo != null)
                {
                    return GetMsOfficeApplicationOperationsWrapper(filePath.GetFileExtensionWithoutDot())
                        .ActivateDocument(msOfficeApplicationInfo, filePath);
                }
            }
            catch (Exception exc)
            {
                this.exceptionLogger.Log(exc, true, false);
            }

            return false;
        }

        public void CloseMsOfficeApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            try
            {
                if (msOfficeApplicationInfo != null)
                {
                    var wrapper = this.GetMsOfficeApplicationOperationsWrapper(msOfficeApplicationInfo.MsOfficeApplicationType);

                    // Closing is delegated only when the info's IsInitializedByOpeningProcess flag
                    // is true; otherwise the application is left running. The wrapper is still
                    // looked up first.
                    if (msOfficeApplicationInfo?.IsInitializedByOpeningProcess == true)
                    {
                        wrapper.CloseMsOfficeApplication(msOfficeApplicationInfo);
                    }
                }
            }
            catch (Exception exc)
            {
                this.exceptionLogger.Log(exc, true, false);
            }
        }

        public void ReleaseMsApplication(MsOfficeApplicationInfo msOfficeApplicationInfo)
        {
            try
            {
                if (msOfficeApplicationInfo != null)
                {
                    this.GetMsOfficeApplicationOperationsWrapper(msOfficeApplicationInfo.MsOfficeApplicationType).ReleaseMsApplication(msOfficeApplicationInfo);
                }
            }
            catch (Exception exc)
            {
                this.exceptionLogger.Log(exc, true, false);
            }
        }

        /// <summary>
        /// List.Contains compares exactly and is case-sensitive, so "XLSX" does not match "xlsx".
        /// </summary>
        private IMsOfficeApplicationOperationsWrapper GetMsOfficeApplicationOperationsWrapper(string extension)
        {
            return officeApplicationWrappers.FirstOrDefault(i => i.ExtensionsForHandling.Contains(extension));
        }

        private IMsOfficeApplicationOperationsWrapper GetMsOfficeApplicationOperationsWrapper(MsOfficeApplication msOfficeApplication)
        {
            return officeApplicationWrappers.FirstOrDefault(i => i.MsOfficeApplication == msOfficeApplication);
        }
    }
}
