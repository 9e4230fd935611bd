/*
 * Message carrying an add-in's state, how it was disabled, the Office application type and the
 * requested state action.
 */
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Common.Models.Messages
{
    public class AddinStateMessage
    {
        public AddinState AddinState { get; set; }
        public AddinDisabledType AddinDisablingType { get; set; }
        public OfficeApplicationType OfficeApplicationType { get; set; }
        public AddinStateAction Action { get; set; }
    }
}
