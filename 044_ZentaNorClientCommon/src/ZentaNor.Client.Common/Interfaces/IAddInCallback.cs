/*
 * Callback contract with OperationContract methods for moving a local file and for signalling
 * login status changes.
 */
using System.ServiceModel;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IAddInCallback
    {
        [OperationContract]
        bool MoveTo(string localFileName, string newFileName);

        [OperationContract]
        void LoginStatusChanged();
    }
}
