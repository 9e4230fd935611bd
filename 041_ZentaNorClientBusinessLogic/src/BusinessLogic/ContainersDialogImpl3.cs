/*
 * Adds trace logging around an IContainersDialogProxy3, layered on the ContainersDialogImpl2 base,
 * which receives the first two proxies. Each public member follows the same steps. It builds a
 * CallInformation record of this instance, the running method and its arguments, then calls
 * OnEntry on a shared, lazily created decorator. Next it forwards the call to
 * containersDialogProxy3 and finally calls OnExit. An exception raised inside the try goes to
 * OnException, which decides whether it is rethrown or swallowed. The dialogs are started by the
 * Show/Validate methods, and their outcome is read either through the two events, whose
 * subscriptions live on the proxy, or through the matching Check...Result method.
 */
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using System;
using System.Reflection;

namespace ZentaNor.Client.BusinessLogic
{
  public class ContainersDialogImpl3(
    IContainersDialogProxy containersDialogProxy,
    IContainersDialogProxy2 containersDialogProxy2,
    IContainersDialogProxy3 containersDialogProxy3)
    : ContainersDialogImpl2(containersDialogProxy, containersDialogProxy2), IContainersDialogImpl3
  {
    /// <summary>
    /// Handles only the version-3 members; the other two proxies are passed to the base constructor
    /// and are not kept here.
    /// </summary>
    private readonly IContainersDialogProxy3 containersDialogProxy3 = containersDialogProxy3;
    /// <summary>
    /// Despite its interface-like name, this is a static field shared by every instance. The Lazy
    /// wrapper defers the ExtensibilityFactory lookup until the first member runs, and by default
    /// it runs the factory once even under concurrent first calls.
    /// </summary>
    private static Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(() => ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>());
    /// <summary>
    /// The base class gets the context first and proxy3 second. If the base call throws and
    /// OnException swallows the exception, proxy3 is left without the new context, yet OnExit still
    /// runs.
    /// </summary>
    public override void SetAuthorizationContext(IAuthorizationContext context)
    {
      var methodArgs = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { context }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
        base.SetAuthorizationContext(context);
        containersDialogProxy3.SetAuthorizationContext(context);
      }
      catch (Exception exception)
      {
        // A true result from OnException means the decorator has handled the failure: the
        // exception is dropped and execution falls through to OnExit.
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
        {
          // A bare throw keeps the original stack trace. OnExit is skipped on this path, so the
          // decorator sees either OnException-then-rethrow or OnException-then-OnExit.
          throw;
        }
      }
      // Runs after success and after a swallowed exception; void members always report default as
      // their result.
      IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
    }

    #region 3 events
    /// <summary>
    /// There is no backing field: handlers are attached straight to proxy3's event, so only the
    /// proxy decides when they fire.
    /// </summary>
    public event MultipleSelectionDialogEventHandler MultipleSelectionDialogResultEvent
    {
      add
      {
        var methodArgs = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
          // A null value reaches the proxy's event unchanged, and the logging still records the
          // call.
          containersDialogProxy3.MultipleSelectionDialogResultEvent += value;
        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
          {
            throw;
          }
        }
        IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
      }
      remove
      {
        var methodArgs = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
          containersDialogProxy3.MultipleSelectionDialogResultEvent -= value;
        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
          {
            throw;
          }
        }
        IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
      }
    }

    /// <summary>
    /// Wrapped in the same way as MultipleSelectionDialogResultEvent, but it targets the event fed
    /// by ValidateContainersForSaving.
    /// </summary>
    public event ValidateContainersForSavingEventHandler ValidateContainersForSavingResultEvent
    {
      add
      {
        var methodArgs = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
          containersDialogProxy3.ValidateContainersForSavingResultEvent += value;
        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
          {
            throw;
          }
        }
        IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
      }
      remove
      {
        var methodArgs = new CallInformation
        {
          Instance = this,
          Method = MethodBase.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
          containersDialogProxy3.ValidateContainersForSavingResultEvent -= value;
        }
        catch (Exception exception)
        {
          if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
          {
            throw;
          }
        }
        IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
      }
    }
    #endregion

    /// <summary>
    /// The trace records the caller's raw parentWindowHandle, while the proxy receives the value
    /// returned by ComDataHelper.CheckParentWindowHandle. raiseEvent is passed through unchanged
    /// and selects between the event and a later CheckMultipleSelectionDialogResult call only as
    /// far as the proxy does.
    /// </summary>
    public void ShowMultipleSelectionDialog(string cabinetToNavigateId, IIntegerCollection notSelectableContainers,
      IStringCollection filterByCabinets, bool getCabinetProfileAttributes = false, string title = "Select location", string mainButtonCaption = "Ok",
      Object parentWindowHandle = null, bool raiseEvent = true)
    {
      var methodArgs = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { cabinetToNavigateId, notSelectableContainers,
          filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption,
          parentWindowHandle, raiseEvent }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
        // The handle check sits inside the try, so a failure there also passes through OnException
        // before proxy3 is reached.
        var parentHandle =
          ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        containersDialogProxy3.ShowMultipleSelectionDialog(cabinetToNavigateId, notSelectableContainers,
          filterByCabinets, getCabinetProfileAttributes, title, mainButtonCaption,
          parentHandle, raiseEvent);
      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
        {
          throw;
        }
      }
      IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
    }
    
    public IMultipleSelectionDialogResult CheckMultipleSelectionDialogResult()
    {
      // Starts as null, so a swallowed exception makes this method return null and report null to
      // OnExit.
      IMultipleSelectionDialogResult result = default;
      var methodArgs = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
        result = containersDialogProxy3.CheckMultipleSelectionDialogResult();
      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
        {
          throw;
        }
      }
      // Unlike the void members, OnExit receives the actual proxy result here.
      IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, result);
      return result;
    }
    
    /// <summary>
    /// Follows the same handle conversion and logging as ShowMultipleSelectionDialog. locations and
    /// useContainerProfile are forwarded unchanged, and the defaults "Save" and "Ok" apply when the
    /// caller omits dialogTitle and mainButtonCaption.
    /// </summary>
    public void ValidateContainersForSaving(ILocationInfoCollection locations, bool useContainerProfile, 
      string dialogTitle = "Save", string mainButtonCaption = "Ok", object parentWindowHandle = null, bool raiseEvent = true)
    {
      var methodArgs = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { locations, useContainerProfile,
          dialogTitle, mainButtonCaption, parentWindowHandle, raiseEvent }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
        var parentHandle =
          ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        containersDialogProxy3.ValidateContainersForSaving(locations, useContainerProfile,
          dialogTitle, mainButtonCaption, parentHandle, raiseEvent);
      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
        {
          throw;
        }
      }
      IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, default);
    }

    /// <summary>
    /// Mirrors CheckMultipleSelectionDialogResult: it returns null if the proxy call throws and
    /// OnException swallows the exception.
    /// </summary>
    public IValidateContainersForSavingResult CheckValidateContainersForSavingResult()
    {
      IValidateContainersForSavingResult result = default;
      var methodArgs = new CallInformation
      {
        Instance = this,
        Method = MethodBase.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(methodArgs);
        result = containersDialogProxy3.CheckValidateContainersForSavingResult();
      }
      catch (Exception exception)
      {
        if (!IExtensibilityTraceLogCallDecorator.Value.OnException(methodArgs, exception))
        {
          throw;
        }
      }
      IExtensibilityTraceLogCallDecorator.Value.OnExit(methodArgs, result);
      return result;
    }
  }
}
