// Stand-in for Enterprise Library's EnterpriseLibraryContainer (Microsoft.Practices.EnterpriseLibrary.Common.Configuration):
// hands out the blocks' services (a ValidatorFactory, ...), each made by its public parameterless constructor.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class EnterpriseLibraryContainer
    {
        public static EnterpriseLibraryContainer Current { get; } = new EnterpriseLibraryContainer();

        public T GetInstance<T>() => (T)Activator.CreateInstance(typeof(T));
    }
}
