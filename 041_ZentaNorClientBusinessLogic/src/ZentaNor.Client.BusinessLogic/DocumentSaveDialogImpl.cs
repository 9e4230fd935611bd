/*
 * Wraps the save-as dialog proxy so every call and event subscription passes through the trace
 * decorator. Each member records the instance, the running method and its arguments in a
 * CallInformation, calls OnEntry, forwards to the proxy, then calls OnExit with the result or
 * null. An exception from the forwarded work goes to OnException. A false return rethrows and
 * skips OnExit; a true return swallows it, and OnExit runs as if the call had succeeded.
 * SetAuthorizationContext is virtual, so a subclass can pass the context on to more targets.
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
  public class DocumentSaveDialogImpl : IDocumentSaveDialogImpl
  {
    /// <summary>
    /// Target of every forwarded call and subscription; set once by the constructor and never
    /// replaced.
    /// </summary>
    private readonly IDocumentSaveDialogProxy documentSaveDialogProxy;

    #region Internals

    /// <summary>
    /// Lazily resolved decorator shared by all instances of this class. The factory is first called
    /// when a traced member runs, not when an instance is built.
    /// </summary>
    private static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator =
      new(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    #endregion

    public DocumentSaveDialogImpl(IDocumentSaveDialogProxy documentSaveDialogProxy)
    {
      this.documentSaveDialogProxy = documentSaveDialogProxy;
    }

    #region IDocumentSaveDialog implementation

    public event SaveResultEventHandler SaveAsResultEvent
    {
      add
      {
        // The logged method is the event's add accessor, and the only recorded argument is the
        // handler being subscribed.
        var callInformation = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };

        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

          // The handler is stored on the proxy's event, not on this object, so removal must also
          // reach the proxy through this accessor or directly.
          documentSaveDialogProxy.SaveAsResultEvent += value;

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

          documentSaveDialogProxy.SaveAsResultEvent -= value;

        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
            throw;

        }

        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
      }
    }

    public event SaveTargetSelectedEventHandler SaveTargetSelectedEvent
    {
      add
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

          documentSaveDialogProxy.SaveTargetSelectedEvent += value;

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

          documentSaveDialogProxy.SaveTargetSelectedEvent -= value;

        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
            throw;

        }

        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
      }
    }

    /// <summary>
    /// Virtual, so a subclass can extend it. An override that calls base gets two nested trace
    /// records per call, one from each level.
    /// </summary>
    public virtual void SetAuthorizationContext(IAuthorizationContext context)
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

        documentSaveDialogProxy.SetAuthorizationContext(context);

      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
          throw;

      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, null);
    }

    public ISaveResult CheckResult()
    {
      var callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = Array.Empty<Object>()
      };

      // Null when the proxy throws and OnException swallows the exception; OnExit then receives
      // that null, and so does the caller.
      ISaveResult result = default;
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

        result = documentSaveDialogProxy.CheckResult();

      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(callInformation, exception))
          throw;

      }

      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInformation, result);
      return result;
    }

    /// <summary>
    /// Defaults pass through unchanged: makeOfficial is true, descr is an empty string, and
    /// raiseEvent is true unless the caller sets them.
    /// </summary>
    public void SaveAs(
      string fullFilePath,
      string supportedExtensions,
      string selectedExtension,
      string initialNavigationPath = null,
      string cabinetId = null,
      IProfileAttributesCollection attributes = null,
      string documentName = null,
      bool checkin = false,
      bool makeOfficial = true,
      string descr = "",
      object parentWindowHandle = null,
      bool useCustomSaveTargetSelectedLogic = false,
      bool showBrowseLocal = false,
      bool raiseEvent = true)
    {
      // Arguments are recorded in declaration order, with parentWindowHandle kept as the caller's
      // raw object rather than the converted pointer.
      var callInformation = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[]
        {
          fullFilePath,
          supportedExtensions,
          selectedExtension,
          initialNavigationPath,
          cabinetId,
          attributes,
          documentName,
          checkin,
          makeOfficial,
          descr,
          parentWindowHandle,
          useCustomSaveTargetSelectedLogic,
          showBrowseLocal,
          raiseEvent
        }
      };

      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInformation);

        // The conversion sits inside the try, so a handle it rejects is reported through
        // OnException like any proxy failure.
        var parentWindowHandlePointer = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        documentSaveDialogProxy.SaveAs(
          fullFilePath,
          supportedExtensions,
          selectedExtension,
          initialNavigationPath,
          cabinetId, attributes,
          documentName,
          checkin,
          makeOfficial,
          descr,
          parentWindowHandlePointer,
          useCustomSaveTargetSelectedLogic,
          showBrowseLocal,
          raiseEvent);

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
