/*
 * A serializable, COM-visible data holder whose fixed GUID and ProgId identify it in registration;
 * COM clients reach its members only through IProfileAttribute.
 */
using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IProfileAttribute))]
    [Guid("5E8C1F7F-D72C-4082-A8E9-FAE5B86167AE")]
    [ProgId("ZentaNor.ProfileAttribute")]
    public class ProfileAttribute : IProfileAttribute
    {
        public int Id { get; set; }

        /// <summary>
        /// Typed as object, so COM callers see this property as a VARIANT.
        /// </summary>
        public object Value { get; set; }

        public string Name { get; set; }

        public string RepositoryId { get; set; }
    }
}
