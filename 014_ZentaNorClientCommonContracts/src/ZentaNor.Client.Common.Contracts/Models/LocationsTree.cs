namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Locations Tree.
    /// </summary>
    [DataContract]
    public class LocationsTree : NdPathItem
    {
        /// <summary>
        /// Gets or sets Children.
        /// </summary>
        [DataMember]
        public List<LocationsTree> ChildItems { get; set; }

        /// <summary>
        /// Gets or sets a parent path.
        /// </summary>
        [DataMember]
        public List<NdPathItem> ParentPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether there are are valid path to the container.
        /// </summary>
        public bool HasValidPath { get; set; }

        /// <summary>
        /// Gets location path.
        /// </summary>
        /// <returns>Collection of name id pairs.</returns>
        public List<NdPathItem> GetPath()
        {
            // Returns a new list and never changes ParentPath. The copy is shallow, so the parent
            // items are shared. A fresh entry for this node comes last. For example, a ParentPath
            // of [A, B] gives [A, B, this], and a null ParentPath gives [this].
            return new List<NdPathItem>(this.ParentPath ?? new List<NdPathItem>())
                .Append(new NdPathItem
                {
                    Id = this.Id,
                    Name = this.Name,
                    Type = this.Type,
                    IsCollaborationSpacesEnabled = this.IsCollaborationSpacesEnabled
                }).ToList();
        }
    }
}
