/*
 * Sends the check-out requirement as the checkOutRequired request parameter, turning a
 * CheckOutState into text each time Value is read.
 */
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class CheckOutRequiredParameter : RequestParameter<string>
    {
        private CheckOutState state;

        /// <summary>
        /// The base value is null because Value is overridden to compute the text from the stored
        /// state.
        /// </summary>
        public CheckOutRequiredParameter(CheckOutState state) : base("checkOutRequired", null)
        {
            this.state = state;
        }

        public override string Value => CheckOutStateToString();

        private string CheckOutStateToString()
        {
            switch(state)
            {
                case CheckOutState.None:
                    return "none";

                // Enabled and Disabled map to capitalised "True" and "False", while None maps to
                // lowercase "none".
                case CheckOutState.Enabled:
                    return "True";

                case CheckOutState.Disabled:
                    return "False";
                // Any state outside the three named members falls back to the same "False" that
                // Disabled gives.
                default:
                    return "False";
            }
        }
    }
}
