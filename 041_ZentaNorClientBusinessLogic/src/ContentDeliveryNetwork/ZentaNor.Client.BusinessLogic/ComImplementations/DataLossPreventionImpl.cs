/*
 * Forwards a request for one document's data loss prevention rules, identified by its id string,
 * to the wrapped proxy and returns the proxy's rules object unchanged.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DataLossPreventionImpl : IDataLossPreventionImpl
    {
        private IDataLossPreventionProxy dataLossPreventionProxy;

        public DataLossPreventionImpl(IDataLossPreventionProxy dataLossPreventionProxy)
        {
            this.dataLossPreventionProxy = dataLossPreventionProxy;
        }

        public IDlpRules GetRules(string documentId)
        {
            return dataLossPreventionProxy.GetRules(documentId);
        }
    }
}
