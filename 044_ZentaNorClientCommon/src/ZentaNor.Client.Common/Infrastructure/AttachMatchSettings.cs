using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Properties;

namespace ZentaNor.Client.Common.Infrastructure
{
    /// <summary>
    /// Whether the Excel add-in takes Excel's share command and sends the workbook as an attachment itself (AttachMatch).
    /// </summary>
    public class AttachMatchSettings : IAttachMatchSettings
    {
        public bool InterceptExcelShareAction
        {
            get => Settings.Default.InterceptExcelShareAction;
            set => Settings.Default.InterceptExcelShareAction = value;
        }
    }
}
