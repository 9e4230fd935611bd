using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    /// <inheritdoc cref="IDataLossPreventionImpl" />
    public class DataLossPreventionImpl : IDataLossPreventionImpl
    {
        /// <summary>
        /// Thin pass-through with no tracing and no handle conversion. This wrapper never disposes
        /// the proxy.
        /// </summary>
        private IDataLossPreventionProxy dataLossPreventionProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLossPreventionImpl"/> class.
        /// </summary>
        /// <param name="dataLossPreventionProxy">The DataLossPrevention proxy.</param>
        public DataLossPreventionImpl(IDataLossPreventionProxy dataLossPreventionProxy)
        {
            this.dataLossPreventionProxy = dataLossPreventionProxy;
        }

        /// <inheritdoc />
        public IDlpRules GetRules(string documentId)
        {
            // documentId is forwarded unchanged, so empty or null values are left to the proxy.
            return this.dataLossPreventionProxy.GetRules(documentId);
        }
    }
}
