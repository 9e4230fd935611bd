/*
 * Sends upload errors to the echoing service through the CallService helper of
 * EchoingServiceAdapterBase, one service call per error model. ShowUploadErrors turns each
 * location and its list of document errors into an UploadErrorModel and passes it to
 * ShowUploadError. Both methods run between the trace decorator's entry, exception and exit hooks,
 * and an exception that the decorator handles is swallowed.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.Client.AddIn.Dal
{
    public class NotifyUploadFailedAdapter : EchoingServiceAdapterBase, INotifyUploadFailedAdapter
    {
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        public void ShowUploadError(UploadErrorModel uploadErrorModel)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { uploadErrorModel }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // The lambda receives the service client from the base class and sends the model
                // as it is.
                CallService(client => client.ShowUploadError(uploadErrorModel));
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void ShowUploadErrors(List<KeyValuePair<LocationModel, IList<DocumentError>>> uploadErrors)
        {
            var callInformation = new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodInfo.GetCurrentMethod(),
                MethodArguments = new object[] { uploadErrors }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);
                // Example: a list of two pairs yields two models and two service calls, and an
                // empty list makes none; ToList copies each error list into its model.
                foreach (var model in uploadErrors
                    .Select(error => new UploadErrorModel { LocationModel = error.Key, DocumentErrors = error.Value.ToList() }))
                {
                    // An exception that ShowUploadError's decorator does not handle ends the loop,
                    // so later entries are not sent.
                    ShowUploadError(model);
                }
            }
            catch (Exception callTargetMethodException)
            {
                var handled = ITraceLogCallDecorator.Value.OnException(callInformation, callTargetMethodException);
                if (!handled)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public NotifyUploadFailedAdapter(IEnvironmentHelper environmentHelper) : base(environmentHelper)
        {
        }
    }
}
