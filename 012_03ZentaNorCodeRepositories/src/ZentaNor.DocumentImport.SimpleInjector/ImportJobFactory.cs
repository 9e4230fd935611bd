/*
 * Resolves jobs and other types from the SimpleInjector container it is given, so each request
 * goes back to the container's registrations and lifestyles instead of building objects itself.
 */
using EnsureThat;
using ZentaNor.DocumentImport.Interfaces;
using SimpleInjector;
using SimpleInjector.Lifestyles;
using System;

namespace ZentaNor.DocumentImport.Infrastructure
{
    internal class ImportJobFactory : IImportJobFactory
    {
        private readonly Container container;

        public ImportJobFactory(Container container)
        {
            // A null container is rejected here at construction rather than on the first resolve.
            this.container = Ensure.Any.IsNotNull(container, nameof(container));
        }

        public T GetInstance<T>()
            where T : class, IJob
        {
            return container.GetInstance<T>();   
        }

        public object GetInstance(Type type)
        {
            return container.GetInstance(type);
        }
    }
}
