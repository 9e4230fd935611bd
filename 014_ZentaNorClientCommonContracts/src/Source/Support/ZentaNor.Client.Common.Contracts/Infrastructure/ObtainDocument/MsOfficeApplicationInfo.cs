/*
 * Describes an Office application instance used while obtaining documents. Its type, its COM
 * object and whether an opening process started it are all fixed at construction. Only the active
 * obtaining count stays publicly settable.
 */
using ZentaNor.Client.Common.Contracts.Enums;

namespace ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument
{
    public class MsOfficeApplicationInfo
    {
        public MsOfficeApplicationInfo(bool isInitializedByOpeningProcess, MsOfficeApplication msOfficeApplicationType, object msOfficeApplicationComObject)
        {
            IsInitializedByOpeningProcess = isInitializedByOpeningProcess;
            MsOfficeApplicationType = msOfficeApplicationType;
            MsOfficeApplicationComObject = msOfficeApplicationComObject;
        }

        public MsOfficeApplication MsOfficeApplicationType { get; private set; }

        public bool IsInitializedByOpeningProcess { get; private set; }

        public object MsOfficeApplicationComObject { get; private set; }

        /// <summary>
        /// Counter that callers maintain. This class never changes it.
        /// </summary>
        public int ActiveObtainingProcessesCount { get; set; }
    }
}
