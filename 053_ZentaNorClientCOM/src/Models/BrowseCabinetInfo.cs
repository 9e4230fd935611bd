/*
 * Settable data bag describing one cabinet, exposed to COM through IBrowseCabinetInfo. Every
 * property has a public setter and can be changed after creation.
 */
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("487BC9F6-7422-4E35-AB68-4391A5802B78")]
    [ProgId("ZentaNor.BrowseCabinetInfo")]
    [ComDefaultInterface(typeof(Interfaces.IBrowseCabinetInfo))]
    public class BrowseCabinetInfo
        : Interfaces.IBrowseCabinetInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string RepositoryId { get; set; }
        public string RepositoryName { get; set; }
        public Interfaces.IStringCollection ForbiddenContainerTypes { get; set; }
        public int ProfileAttributesPresence { get; set; }

        public override string ToString()
        {
            // The doubled braces emit literal { and }, so the text reads like {Id: 5; Name: 'X';
            // RepositoryId: '...'; ...}, and null values appear as empty quotes.
            return
                $"{{Id: {Id}; Name: '{Name}'; RepositoryId: '{RepositoryId}'; RepositoryName: '{RepositoryName}'; ForbiddenContainerTypes: '{ForbiddenContainerTypes}'; ProfileAttributesPresence: '{ProfileAttributesPresence}'}}";
        }
    }
}
