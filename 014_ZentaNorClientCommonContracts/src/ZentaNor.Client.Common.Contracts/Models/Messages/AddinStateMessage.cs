/*
 * Carries an add-in's state, how it was disabled, which Office application it belongs to, and the
 * state action.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Messages
{
    using ZentaNor.Client.Common.Contracts.Enums;

    public class AddinStateMessage
    {
        public AddinState AddinState { get; set; }

        public AddinDisabledType AddinDisablingType { get; set; }

        public OfficeApplicationType OfficeApplicationType { get; set; }

        public AddinStateAction Action { get; set; }
    }
}
