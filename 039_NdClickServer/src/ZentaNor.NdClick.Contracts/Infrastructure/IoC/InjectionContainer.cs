using ZentaNor.IoC.Interfaces;

namespace ZentaNor.NdClick.Contracts.Infrastructure.IoC
{
    /// <summary>
    /// The client's container as ndClick sees it once its context is initialized.
    /// </summary>
    public static class InjectionContainer
    {
        public static IInjectionContainer Current { get; set; }
    }
}
