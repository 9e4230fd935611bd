/*
 * Adds trace logging around the edit-profile dialog proxy, passing every event subscription and
 * call straight to it. Each member builds a CallInformation from the instance, the running method
 * and its arguments, then calls OnEntry and the proxy inside a try. A failure from either one is
 * handed to OnException, which decides whether to rethrow it or drop it. OnExit runs after success
 * or a dropped exception and receives the result, which is null for void members. The class holds
 * no dialog state of its own, so results and events come only from the proxy.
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
  public class EditProfileDialogImpl : IEditProfileDialogImpl
  {
    /// <summary>
    /// Resolved lazily from ExtensibilityFactory and shared by all instances of the class.
    /// </summary>
    private static readonly Lazy<IExtensibilityTraceLogCallDecorator> IExtensibilityTraceLogCallDecorator = new Lazy<IExtensibilityTraceLogCallDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityTraceLogCallDecorator>);
    private readonly IEditProfileDialogProxy editProfileDialogProxy;

    /// <summary>
    /// The proxy is not checked for null; if it is null, each member's call fails inside the try
    /// and goes to OnException.
    /// </summary>
    public EditProfileDialogImpl(IEditProfileDialogProxy editProfileDialogProxy)
    {
      this.editProfileDialogProxy = editProfileDialogProxy;
    }

    /// <summary>
    /// Subscriptions live on the proxy's event, so unsubscribing needs the same delegate instance.
    /// MethodInfo.GetCurrentMethod logs the accessor, not the event.
    /// </summary>
    public event EditProfileEventHandler EditProfileResultEvent
    {
      add
      {
        var callInfo = new CallInformation
        {
          Instance = this,
          Method = MethodInfo.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
          editProfileDialogProxy.EditProfileResultEvent += value;
        }
        catch (Exception e)
        {
          var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
          // False means the exception is rethrown unchanged and OnExit is skipped; true means it
          // is dropped and execution continues.
          if (!retValue)
          {
            throw;
          }
        }

        IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, null);
      }
      remove
      {
        var callInfo = new CallInformation
        {
          Instance = this,
          Method = MethodInfo.GetCurrentMethod(),
          MethodArguments = new object[] { value }
        };
        try
        {
          IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
          editProfileDialogProxy.EditProfileResultEvent -= value;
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

    public void SetAuthorizationContext([NotNull] IAuthorizationContext context)
    {
      var callInfo = new CallInformation
      {
        Instance = this,
        Method = MethodInfo.GetCurrentMethod(),
        MethodArguments = new object[] { context }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
        editProfileDialogProxy.SetAuthorizationContext(context);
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

    public IEditProfileResult CheckResult()
    {
      // Returned as null if the proxy throws and OnException drops the exception.
      IEditProfileResult retResult = default(IEditProfileResult);
      var callInfo = new CallInformation
      {
        Instance = this,
        Method = MethodInfo.GetCurrentMethod(),
        MethodArguments = new object[] { }
      };
      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
        retResult = editProfileDialogProxy.CheckResult();
      }
      catch (Exception e)
      {
        var retValue = IExtensibilityTraceLogCallDecorator.Value.OnException(callInfo, e);
        if (!retValue)
        {
          throw;
        }
      }

      // The result is traced before it is returned.
      IExtensibilityTraceLogCallDecorator.Value.OnExit(callInfo, retResult);
      return retResult;
    }

    public void Show(string docID, IProfileAttributesCollection attributes = null, object parentWindowHandle = null, bool raiseEvent = true)
    {
      var callInfo = new CallInformation
      {
        Instance = this,
        Method = MethodInfo.GetCurrentMethod(),
        MethodArguments = new[] { docID, attributes, parentWindowHandle, raiseEvent }
      };

      try
      {
        IExtensibilityTraceLogCallDecorator.Value.OnEntry(callInfo);
        // Checked inside the try so a failing conversion is traced like a proxy error; the proxy
        // receives only the checked value.
        var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
        editProfileDialogProxy.Show(docID, attributes, handle, raiseEvent);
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
