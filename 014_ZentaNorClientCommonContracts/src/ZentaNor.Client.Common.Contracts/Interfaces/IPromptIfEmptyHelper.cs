using System.Collections.Generic;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    /// <summary>
    /// Both check methods return bool? with three outcomes: success, failure, or null when no
    /// attribute needed updating. Because invalidLocations is an out parameter, it is always
    /// assigned when the method returns normally. UpdateTreatAsRequired needs cabinetId and both
    /// flags, because administrator rights and document newness change which attributes count as
    /// required.
    /// </summary>
    public interface IPromptIfEmptyHelper
    {
        /// <summary>
        /// Checks the values of the specified attributes and opens modal dowloads if any empty attributes or not-required attributes with the default value are found.
        /// </summary>
        /// <param name="attributes">Attributes to check.</param>
        /// <returns>Boolean value indicating whether operation completed successfully or not. Null if there were no attributes to update.</returns>
        bool? CheckAndPrompt(IEnumerable<ProfileAttribute> attributes);

        /// <summary>
        /// Checks the values of the specified attributes for the specified locations and opens modal dowloads 
        /// if any empty attributes or not-required attributes with the default value are found.
        /// </summary>
        /// <param name="locationsAttributes">A locations dictionary where the value contains attribytes to check</param>
        /// <param name="invalidLocations">A collection of locations containing invalid attributed</param>
        /// <returns>Boolean value indicating whether operation completed successfully or not. Null if there were no attributes to update.</returns>
        bool? CheckAndPromptMultipleLocations<TLocation>(IDictionary<TLocation, IEnumerable<ProfileAttribute>> locationsAttributes, out ICollection<TLocation> invalidLocations);

        /// <summary>
        /// Checks the attribute list for the specified values and marks them with the IsEmpty flag.
        /// </summary>
        /// <param name="attributes">An attribute list to check.</param>
        /// <param name="cabinetId">Cabinet Id for validation.</param>
        /// <param name="isDocumentAdministrator">Is the user administrator or not.</param>
        /// <param name="isNewDocument">Is the document new.</param>
        void UpdateTreatAsRequired(IEnumerable<ProfileAttribute> attributes, string cabinetId, bool isDocumentAdministrator, bool isNewDocument);
    }
}
