#region using directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using DecoratorAddin.Decorators;
using ZentaNor.Client.AddIn.Dal.EchoingService;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.IoC.SimpleInjector;

#endregion

namespace ZentaNor.Client.AddIn.Dal {
  public partial class EchoingServiceAdapter : EchoingServiceAdapterBase, IEchoingServiceAdapter, IAreaAwareClass {

    public int GetOutlookEmailUploadLimit()
    {
      int returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetOutlookEmailUploadLimit());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public RegionStates GetOutlookNavigationPaneRegionState()
    {
      RegionStates returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetOutlookNavigationPaneRegionState());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    #region Implementation of IEchoingServiceAdapter

    /// <inheritdoc/>
    public Task CreateEmailWithDocumentsLinksExtended(
      List<DocumentLinkInfo> documentLinksInfo,
      string hostName,
      string userName,
      string subject = null,
      List<string> recipients = null,
      string text = null,
      bool allowDownloadForSecuredLinks = false,
      DateTime? expirationDate = null)
    {
      Task returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { documentLinksInfo,hostName,userName,subject,recipients,text,allowDownloadForSecuredLinks,expirationDate }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CreateEmailWithDocumentLinksAsync(
              documentLinksInfo,
              hostName,
              userName,
              subject,
              recipients,
              text,
              allowDownloadForSecuredLinks,
              expirationDate);
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

#if MULTI_FILE_LINK_OPERATIONS // the client's IEchoingService contract has no multi-file link operations: the client builds the links (CreateEmailWithDocumentsLinksExtendedAsync)
    private async Task CreateEmailWithDocumentsLinksExtendedCore(
      List<DocumentLinkInfo> documentLinksInfo,
      string hostName,
      string userName,
      string subject,
      List<string> recipients,
      string text,
      bool allowDownloadForSecuredLinks,
      DateTime? expirationDate)
    {
      await Task.Run(() => {
        SafeExecute.Execute(
          () => OnActionExecuted?.Invoke(AddInActions.GettingMultiFileLinkFormData),
          "GettingMultiFileLinkFormData");
        var formData = CallServiceWithResult(
          client => client.GetMultiFileLinkFormData(new Collection<DocumentLinkInfo>(documentLinksInfo.ToArray())));
        return formData != null
          ? Task.Run(() => {
              SafeExecute.Execute(
                () => OnActionExecuted?.Invoke(AddInActions.ShorteningLinks),
                "ShorteningLinks");

              var accessLinkRequest = new List<AccessLinkInfo> {
                new AccessLinkInfo {
                  RedirectZentaNor = false,
                  DocumentId = formData.Id,
                  Host = hostName
                }
              };

              if (allowDownloadForSecuredLinks && expirationDate.HasValue) {
                accessLinkRequest = accessLinkRequest.Concat(
                  documentLinksInfo.Select(d => new AccessLinkInfo {
                      RedirectZentaNor = false,
                      DocumentId = d.ItemId,
                      Host = hostName,
                      DownloadLink = true,
                      ExpirationDate = expirationDate.Value,
                    })
                ).ToList();
              }

              IList<string> shLinks = CallServiceWithResult(client => client.GetMultiFileShortLink(new Collection<AccessLinkInfo>(accessLinkRequest)));

              SafeExecute.Execute(
                () => OnActionExecuted?.Invoke(AddInActions.CreatingNewEmail),
                "CreatingNewEmail");
              CallService(client => client.CreateMultiFileLinkEmail(
                                      shLinks[0],
                                      subject,
                                      recipients,
                                      text));

              return Task.CompletedTask;
            })
          : Task.FromResult(true);
      });
    }
#endif

    public string GetCurrentUserName()
    {
      string returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetCurrentUserName());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public bool CheckNdLocationColumnAddedToFolder(string folderId, string viewName)
    {
      bool returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { folderId,viewName }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            {
              string _folderId = folderId;
              string _viewName = viewName;
              returnValue = CallServiceWithResult(client => client.CheckNdLocationColumnAddedToFolder(_folderId, _viewName));
            }
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public void UpdateNdLocationColumnInfo(string folderId, string viewName, bool hasBeenAdded)
    {
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { folderId,viewName,hasBeenAdded }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            {
              string _folderId = folderId;
              string _viewName = viewName;
              bool _hasBeenAdded = hasBeenAdded;
              CallService(client => client.UpdateNdLocationColumnInfo(_folderId, _viewName, _hasBeenAdded));
            }
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = null;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = null;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, null);
    }

    #endregion

    public bool GetDeliverSecuredLinkEnabled()
    {
      bool returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetDeliverSecuredLinkEnabled());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public bool GetDeDupeEML()
    {
      bool returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetDeDupeEML());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public bool GetSaveEmailBodiesWithRdo()
    {
      bool returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetSaveEmailBodiesWithRdo());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public bool GetConvertToMht()
    {
      bool returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetConvertToMht());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public string GetCompareDialogExtendedExtensions()
    {
      string returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetCompareDialogExtendedExtensions());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }

    public bool GetFileSMIMEDecrypted()
    {
      bool returnValue = default;
      CallInformation _callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      RetryContext _retryContext = new RetryContext();
      Exception retryCausedByException;
      bool shouldRetry;

      do {
        retryCausedByException = null;
        try {
          try {
            ITraceLogCallDecorator.Value.OnEntry(_callInformation);
            returnValue = CallServiceWithResult(client => client.GetFileSMIMEDecrypted());
          } catch (Exception exception) {
            retryCausedByException = exception;
            if (!ITraceLogCallDecorator.Value.OnException(_callInformation, retryCausedByException)) {
              throw;
            }
          }
        } catch (Exception unhandledException) {
          retryCausedByException = unhandledException;
          _retryContext.Exception = retryCausedByException;
          _retryContext.ExecutionResult = returnValue;
          shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
          if (shouldRetry) {
            continue;
          }
          throw;
        }
        _retryContext.Exception = retryCausedByException;
        _retryContext.ExecutionResult = returnValue;
        shouldRetry = IRestartHostDecorator.Value.ShouldRetry(_callInformation, _retryContext);
      } while (shouldRetry);
      ITraceLogCallDecorator.Value.OnExit(_callInformation, returnValue);
      return returnValue;
    }
  }
}
