using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    
    /// <summary>
    /// Profile attributes of a record in ZentaNor account.
    /// </summary>
    [Guid("423A438A-0E7B-47F4-BFC3-7C234C5F0420")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProfileAttribute
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [DispId(1)]
        int Id { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [DispId(2)]
        object Value { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [DispId(3)]
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the repository identifier.
        /// </summary>
        /// <value>
        /// The repository identifier.
        /// </value>
        [DispId(4)]
        string RepositoryId { get; set; }
    }
}
