/*
 * Adds trace logging around the document save dialog proxies, extending the inherited
 * DocumentSaveDialogImpl with the members of the second proxy interface. Each member records the
 * instance, the running method and its arguments in a CallInformation, calls OnEntry, forwards to
 * documentSaveDialogProxy2 and finishes with OnExit. An exception thrown anywhere in the try
 * block, including from OnEntry, goes to OnException. If OnException returns false the exception
 * is rethrown; if it returns true the exception is dropped, OnExit still runs and result methods
 * return null.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using JetBrains.Annotations;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.BusinessLogic
{
  public class DocumentSaveDialogImpl2 : DocumentSaveDialogImpl, IDocumentSaveDialogImpl2
  {
    /// <summary>
    /// Created by ExtensibilityFactory on first use of Value and then shared by every instance of
    /// this class.
    /// </summary>
    private static readonly Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    /// <summary>
    /// Receives the events and calls this class adds; the first proxy is handed to the base class.
    /// </summary>
    private readonly IDocumentSaveDialogProxy2 documentSaveDialogProxy2;

    public DocumentSaveDialogImpl2(IDocumentSaveDialogProxy documentSaveDialogProxy, IDocumentSaveDialogProxy2 documentSaveDialogProxy2) : base(documentSaveDialogProxy)
    {
      this.documentSaveDialogProxy2 = documentSaveDialogProxy2;
    }

    /// <summary>
    /// Handlers are not stored here but attached to the proxy's own event, so removing one only
    /// works with the same delegate that was added. The trace records the add_ or remove_ accessor
    /// as the method.
    /// </summary>
    public event SaveResultEventHandler ShowSaveDialogResultEvent
    {
      add
      {
        var callInfo = new CallInformation
        {
          Instance = this,
          Method = MethodInfo.GetCurrentMethod(),
          MethodArguments = new object[] {value}
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
          documentSaveDialogProxy2.ShowSaveDialogResultEvent += value;
        }
        catch (Exception e)
        {
          var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
          // A bare throw keeps the original stack trace; a true answer drops the exception
          // instead.
          if (!retValue)
          {
            throw;
          }
        }

        // Sits outside the try, so it runs after success or a dropped exception but not after a
        // rethrow.
        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
      }
      remove
      {
        var callInfo = new CallInformation
        {
          Instance = this,
          Method = MethodInfo.GetCurrentMethod(),
          MethodArguments = new object[] {value}
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
          documentSaveDialogProxy2.ShowSaveDialogResultEvent -= value;
        }
        catch (Exception e)
        {
          var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
          if (!retValue)
          {
            throw;
          }
        }

        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
      }
    }

    public override void SetAuthorizationContext([NotNull] IAuthorizationContext context)
    {
      var callInfo = new CallInformation
      {
        Instance = this,
        Method = MethodInfo.GetCurrentMethod(),
        MethodArguments = new object[] {context}
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
        // Runs before the second proxy: if the base call throws, the second proxy never receives
        // the context, even when the exception is then dropped.
        base.SetAuthorizationContext(context);

        documentSaveDialogProxy2.SetAuthorizationContext(context);
      }
      catch (Exception e)
      {
        var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
        if (!retValue)
        {
          throw;
        }
      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
    }

    public ISaveResult CheckShowSaveDialogResult()
    {
      // Stays null when the proxy call throws and OnException drops the exception.
      ISaveResult retResult = default(ISaveResult);
      var callInfo = new CallInformation
      {
        Instance = this,
        Method = MethodInfo.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
        retResult = documentSaveDialogProxy2.CheckShowSaveDialogResult();
      }
      catch (Exception e)
      {
        var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
        if (!retValue)
        {
          throw;
        }
      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, retResult);
      return retResult;
    }

    public void ShowSaveDialog([CanBeNull] string fullFilePath, [CanBeNull] string supportedExtensions,
      [CanBeNull] string selectedExtension, [CanBeNull] string initialNavigationPath = null, [CanBeNull] string cabinetId = null,
      [CanBeNull] IProfileAttributesCollection attributes = null,
      [CanBeNull] string documentName = null, bool makeOfficial = true,
      [CanBeNull] string versionDescription = "", bool showAllFiles = false, [CanBeNull] object parentWindowHandle = null,
      bool showBrowseLocal = false, bool raiseEvent = true)
    {
      var callInfo = new CallInformation
      {
        Instance = this,
        Method = MethodInfo.GetCurrentMethod(),
        MethodArguments = new[] { fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath, cabinetId, attributes, documentName, makeOfficial, versionDescription, showAllFiles, parentWindowHandle, showBrowseLocal, raiseEvent }
      };

      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);

        // Runs inside the try, so a failing check is routed through OnException like a proxy
        // failure; only the checked handle reaches the proxy.
        var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        documentSaveDialogProxy2.ShowSaveDialog(fullFilePath, supportedExtensions, selectedExtension, initialNavigationPath,
          cabinetId, attributes, documentName, makeOfficial, versionDescription, showAllFiles, handle, showBrowseLocal, raiseEvent);
      }
      catch (Exception e)
      {
        var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
        if (!retValue)
        {
          throw;
        }
      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
    }
  }
}
