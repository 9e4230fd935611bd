/*
 * Builds the comma-separated "select" value that names the optional attributes to return. Callers
 * pass one of the static preset lists, or their own, to AppendValue and may chain more calls; a
 * comma goes in before new items only when text is already present. Integer identifiers are
 * shifted by 1000 before being written, so they sit in the same list as enum names. Each preset
 * getter creates a new list on every access, so changing a returned list does not affect later
 * reads.
 */
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Infrastructure.RequestParameters;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZentaNor.Rest.V2.Parameters
{
    public class SelectParameter : RequestParameter<string>
    {
        /// <summary>
        /// Holds the text built so far. The protected setter replaces it wholesale with a builder
        /// seeded from the assigned string.
        /// </summary>
        private StringBuilder valueBuilder;

        public SelectParameter() : base("select", default, false)
        {
            valueBuilder = new StringBuilder();
        }

        public static List<OptionalAttributes> DefaultDocumentListAttributes =>
            new List<OptionalAttributes> { OptionalAttributes.Author, OptionalAttributes.HasAccess,
                OptionalAttributes.IsCheckedOut, OptionalAttributes.IsLaunchLockedForEdit, OptionalAttributes.IsLocal,
                OptionalAttributes.PlatformInfo};

        /// <summary>
        /// Same as the default document list, with LongName added at the end.
        /// </summary>
        public static List<OptionalAttributes> DefaultDocumentListWithLongNameAttributes =>
            new List<OptionalAttributes> { OptionalAttributes.Author, OptionalAttributes.HasAccess,
                OptionalAttributes.IsCheckedOut, OptionalAttributes.IsLaunchLockedForEdit, OptionalAttributes.IsLocal,
                OptionalAttributes.PlatformInfo, OptionalAttributes.LongName };

        /// <summary>
        /// Same as the LongName variant, with EMail added at the end.
        /// </summary>
        public static List<OptionalAttributes> DefaultDocumentListWithLongNameAttributesAndEmailAttributes =>
            new List<OptionalAttributes> { OptionalAttributes.Author, OptionalAttributes.HasAccess,
                OptionalAttributes.IsCheckedOut, OptionalAttributes.IsLaunchLockedForEdit, OptionalAttributes.IsLocal,
                OptionalAttributes.PlatformInfo, OptionalAttributes.LongName, OptionalAttributes.EMail };

        /// <summary>
        /// Compared with the document list defaults, this drops IsLocal and adds IsSearchDocument
        /// and MimeType.
        /// </summary>
        public static List<OptionalAttributes> SearchAttributes => new List<OptionalAttributes> {
            OptionalAttributes.Author
            , OptionalAttributes.HasAccess
            , OptionalAttributes.IsCheckedOut
            , OptionalAttributes.IsLaunchLockedForEdit
            , OptionalAttributes.IsSearchDocument
            , OptionalAttributes.MimeType
            , OptionalAttributes.PlatformInfo};

        /// <summary>
        /// Same as the search preset, with LongName added at the end.
        /// </summary>
        public static List<OptionalAttributes> SearchWithLongNameAttributes => new List<OptionalAttributes> {
            OptionalAttributes.Author
            , OptionalAttributes.HasAccess
            , OptionalAttributes.IsCheckedOut
            , OptionalAttributes.IsLaunchLockedForEdit
            , OptionalAttributes.IsSearchDocument
            , OptionalAttributes.MimeType
            , OptionalAttributes.PlatformInfo
            , OptionalAttributes.LongName};


        /// <summary>
        /// Container info preset; unlike the document lists it asks for Class, Type and Extension
        /// and leaves out HasAccess and IsCheckedOut.
        /// </summary>
        public static List<OptionalAttributes> ContainerInfoAttributes => new List<OptionalAttributes> {
            OptionalAttributes.Author
            , OptionalAttributes.Class
            , OptionalAttributes.IsSearchDocument
            , OptionalAttributes.PlatformInfo
            , OptionalAttributes.Type
            , OptionalAttributes.Extension};

        /// <summary>
        /// Same as the container info preset, with LongName added at the end.
        /// </summary>
        public static List<OptionalAttributes> ContainerInfoWithLongNameAttributes => new List<OptionalAttributes> {
            OptionalAttributes.Author
            , OptionalAttributes.Class
            , OptionalAttributes.IsSearchDocument
            , OptionalAttributes.PlatformInfo
            , OptionalAttributes.Type
            , OptionalAttributes.Extension
            , OptionalAttributes.LongName};

        /// <summary>
        /// Small preset of four attributes, including Description, which no other preset here
        /// requests.
        /// </summary>
        public static List<OptionalAttributes> UpdateContainerInfoAttributes => new List<OptionalAttributes> {
            OptionalAttributes.Author
            , OptionalAttributes.Type
            , OptionalAttributes.Description
            , OptionalAttributes.IsCheckedOut };

        public override string Value { get => valueBuilder.ToString(); protected set => valueBuilder = new StringBuilder(value); }

        public SelectParameter AppendValue(IEnumerable<OptionalAttributes> attributesToAppend)
        {
            // The whole built text is tested, so text assigned through the setter also counts as
            // existing content and gets a separating comma.
            if (!string.IsNullOrWhiteSpace(valueBuilder.ToString()))
            {
                valueBuilder.Append(",");
            }
            // Example: {Author, HasAccess} on an empty builder gives "Author,HasAccess". A later
            // call with {LongName} makes it "Author,HasAccess,LongName".
            valueBuilder.Append(string.Join(",", attributesToAppend.Select(attribute => attribute.ToString())));
            return this;
        }

        public SelectParameter AppendValue(IEnumerable<int> attributesToAppend)
        {
            if (!string.IsNullOrWhiteSpace(valueBuilder.ToString()))
            {
                valueBuilder.Append(",");
            }

            // Example: ids {5, 12} become "1005,1012". An id of int.MaxValue would overflow here,
            // since the addition is unchecked by default.
            valueBuilder.Append(string.Join(",", attributesToAppend.Select(attribute => (attribute + 1000).ToString())));
            return this;
        }
    }
}
