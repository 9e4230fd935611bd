using System.Collections.Generic;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Common.Contracts.Interfaces.Converters
{
    /// <summary>
    /// Translates between the integer DLP restriction code and a list of DlpRules values. Both
    /// ConvertToFlags overloads produce the same integer code, one from a list and one from a
    /// DlpPolicy.
    /// </summary>
    public interface IDlpConverter
    {
        /// <summary>
        ///     Converts DLP restriction code flags to separate enums
        /// </summary>
        /// <param name="flags">DLP restriction code flags</param>
        /// <returns>List of enums</returns>
        List<DlpRules> ConvertFromFlags(int flags);

        /// <summary>
        ///     Converts DLP restriction enums to integer flags
        /// </summary>
        /// <param name="rules">List of enums</param>
        /// <returns>DLP restriction code flags</returns>
        int ConvertToFlags(List<DlpRules> rules);

        /// <summary>
        ///     Converts DLP restriction enums to integer flags
        /// </summary>
        /// <param name="dlpPolicy">DLP policy containing enums</param>
        /// <returns>DLP restriction code flags</returns>
        int ConvertToFlags(DlpPolicy dlpPolicy);
    }
}
