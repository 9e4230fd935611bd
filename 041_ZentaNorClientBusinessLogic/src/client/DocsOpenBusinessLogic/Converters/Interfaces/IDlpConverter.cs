using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V2;

using System.Collections.Generic;

namespace ZentaNor.Client.BusinessLogic.Converters.Interfaces {
    /// <summary>
    /// Converter for settings on the DLP policy between backend model (as int value that represents flags)
    /// and client model of the same flags
    /// </summary>
    public interface IDlpConverter {
        /// <summary>
        /// Converts the backend value of the flags to the client representation
        /// </summary>
        List<DlpRules> ConvertFromFlags(int flags);
        /// <summary>
        /// Converts the client representation to the backend value of flags
        /// </summary>
        int ConvertToFlags(List<DlpRules> rules);

        /// <summary>
        /// Converts the settings of a whole DLP policy to the backend int value of flags, as an
        /// overload of the list-based conversion above.
        /// </summary>
        int ConvertToFlags(DlpPolicy dlpPolicy);
    }
}
