/*
 * Extends the open-dialog implementation with read-only PDF opening. Each call and event
 * subscription is forwarded to a second proxy and wrapped in the trace decorator's entry,
 * exception and exit hooks. Every member puts the instance, the running method and its arguments
 * into a CallInformation, calls OnEntry, does the work, then calls OnExit with the result or null.
 * If the work throws, OnException decides what happens. A false return rethrows and skips OnExit;
 * a true return swallows the exception and OnExit still runs. The authorization context goes to
 * both the base class and the second proxy.
 */
using System;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.BusinessLogic
{
  public class DocumentOpenDialogImpl2 : DocumentOpenDialogImpl, IDocumentOpenDialogImpl2
  {
    /// <summary>
    /// Receives the read-only PDF calls and event subscriptions; the first proxy is handed to the
    /// base constructor instead.
    /// </summary>
    private readonly IDocumentOpenDialogProxy2 documentOpenDialogProxy2;

    #region Internals

    /// <summary>
    /// Resolved from the factory on first use and shared by every instance of this class, so
    /// constructing an instance never touches the factory.
    /// </summary>
    private static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator =
      new(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    #endregion

    public DocumentOpenDialogImpl2(IDocumentOpenDialogProxy documentOpenDialogProxy, IDocumentOpenDialogProxy2 documentOpenDialogProxy2) : base(documentOpenDialogProxy)
    {
      this.documentOpenDialogProxy2 = documentOpenDialogProxy2;
    }

    #region IDocumentOpenDialog2 implementation

    public override void SetAuthorizationContext(IAuthorizationContext context)
    {
      var callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { context }
      };

      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

        // The base class gets the context first, then the second proxy. If the base call throws,
        // the second proxy never gets the context, even when OnException swallows the exception.
        base.SetAuthorizationContext(context);
        documentOpenDialogProxy2.SetAuthorizationContext(context);

      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
          throw;

      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
    }

    public event ProcessDocumentEventHandler OpenReadOnlyPdfResultEvent
    {
      add
      {
        // Inside an event accessor, GetCurrentMethod reports the event's add accessor, so the
        // trace shows a subscription, with the handler as its only argument.
        var callInformation = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };

        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

          documentOpenDialogProxy2.OpenReadOnlyPdfResultEvent += value;

        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
            throw;

        }

        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
      }
      remove
      {
        var callInformation = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };

        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

          documentOpenDialogProxy2.OpenReadOnlyPdfResultEvent -= value;

        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
            throw;

        }

        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
      }
    }

    public IOpenResultsCollection CheckOpenReadOnlyPdfResult()
    {
      var callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = Array.Empty<Object>()
      };

      // Stays null if the proxy throws and OnException swallows it, so OnExit and the caller both
      // receive null.
      IOpenResultsCollection result = default;
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

        result = documentOpenDialogProxy2.CheckOpenReadOnlyPdfResult();

      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
          throw;

      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);
      return result;
    }

    public void OpenReadOnlyPdf(
      string navigationPath = null,
      string dialogTitle = null,
      string fileTypes = null,
      bool showBrowseLocal = false,
      bool allowMultiSelection = false,
      object parentWindowHandle = null,
      bool raiseEvent = true,
      bool doNotShowActivity = false)
    {
      // The recorded arguments hold the caller's raw parentWindowHandle object, not the converted
      // value, so traces show what was passed in.
      var callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[]
        {
          navigationPath,
          dialogTitle,
          fileTypes,
          showBrowseLocal,
          allowMultiSelection,
          parentWindowHandle,
          raiseEvent,
          doNotShowActivity,
        }
      };

      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

        // The conversion sits inside the try, so a failure here reaches OnException just like a
        // proxy failure.
        var parentWindowHandlePointer = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        documentOpenDialogProxy2.OpenReadOnlyPdf(
          navigationPath,
          dialogTitle,
          fileTypes,
          showBrowseLocal,
          allowMultiSelection,
          parentWindowHandlePointer,
          raiseEvent,
          doNotShowActivity);

      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
          throw;

      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
    }
    #endregion
  }
}
