// Stand-in for Unity 4's UnityContainerExtension (Microsoft.Practices.Unity): a module that registers into the container it is added to.
namespace Microsoft.Practices.Unity
{
    public abstract class UnityContainerExtension
    {
        protected IUnityContainer Container { get; private set; }

        internal void InitializeExtension(IUnityContainer container)
        {
            Container = container;
            Initialize();
        }

        protected abstract void Initialize();
    }
}
