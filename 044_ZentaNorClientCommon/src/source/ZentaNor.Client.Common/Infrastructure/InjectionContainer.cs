/*
 * Holds one process-wide Unity container, created on first access to Current through a thread-safe
 * Lazy and shared by every caller.
 */
using System;
using Microsoft.Practices.Unity;

namespace ZentaNor.Client.Common.Infrastructure
{
    public static class InjectionContainer
    {
        private static readonly Lazy<IUnityContainer> container = new Lazy<IUnityContainer>(() => new UnityContainer());

        public static IUnityContainer Current { get { return container.Value; } }
    }
}
