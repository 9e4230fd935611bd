using System;
using DecoratorAddin.Attributes;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.AddIn.Dal
{
    // The aspects that the not yet woven pieces of EchoingServiceAdapter and NdFileExplorerAdapter are marked with.
    // The weaver (DecoratorAddin) reads them at build time and is not rebuilt here, so they only name the decorators.

    /// <summary>Aspect: restarts the echoing host when it cannot be reached and retries the call.</summary>
    public class RestartEchoingHostAttribute : AspectAttribute
    {
        public RestartEchoingHostAttribute() => Decorators = new[] { typeof(IRestartHostDecorator) };
    }

    /// <summary>Aspect: traces entering and leaving the call.</summary>
    public class LogEnterExitAttribute : AspectAttribute
    {
        public LogEnterExitAttribute() => Decorators = new[] { typeof(ITraceLogCallDecorator) };
    }

    /// <summary>Aspect: lets the named exceptions pass through the other aspects to the caller.</summary>
    public class CarryThroughExceptionsAttribute : AspectAttribute
    {
        public CarryThroughExceptionsAttribute(params Type[] exceptionTypes) => ExceptionTypes = exceptionTypes;

        public Type[] ExceptionTypes { get; }
    }

    /// <summary>The session has expired and signing in again did not renew it: the call ends with it (CarryThroughExceptions).</summary>
    public class OperationUnauthenticatedException : Exception
    {
    }

    /// <summary>Aspect: retries the call when the connection to ZentaNor fails.</summary>
    public class RetryAfterWebExceptionAttribute : AspectAttribute
    {
        public RetryAfterWebExceptionAttribute() => Decorators = new[] { typeof(IOperationConnectionIssueDecorator) };
    }

    /// <summary>Aspect: signs in again and retries the call when the session has expired.</summary>
    public class RetryAfterTouchServiceOperationUnauthenticatedAttribute : AspectAttribute
    {
        public RetryAfterTouchServiceOperationUnauthenticatedAttribute() => Decorators = new[] { typeof(IOperationUnauthenticatedDecorator) };
    }

    /// <summary>Aspect: traces the call and logs the exception it ends with.</summary>
    public class TraceLogOnExceptionAttribute : AspectAttribute
    {
        public TraceLogOnExceptionAttribute() => Decorators = new[] { typeof(ITraceLogCallDecorator) };

        public string ActivityTrace { get; set; }

        public string ActivityId { get; set; }

        public string ComponentNames { get; set; }

        public int MinLevelForMethodLogging { get; set; }

        public bool IsErrorLoggingSuppressedOnExit { get; set; }

        public bool LogInputValues { get; set; }
    }

    /// <summary>Aspect: the decorators every call to the client host takes (trace, connection issue, sign-in again, host restart).</summary>
    public class BulkDecoratorAttribute : AspectAttribute
    {
        public BulkDecoratorAttribute() => Decorators = new[]
        {
            typeof(ITraceLogCallDecorator), typeof(IOperationConnectionIssueDecorator), typeof(IOperationUnauthenticatedDecorator), typeof(IRestartHostDecorator)
        };
    }

    /// <summary>Aspect: the call runs as an operation of the area the instance names (IAreaAwareClass).</summary>
    public class OperationFromClassInstanceMethodAreaAttributeValueAttribute : AspectAttribute
    {
    }

    /// <summary>Aspect on a class: traces every call of its methods.</summary>
    public class TraceLogCallDecoratorClassAttribute : AspectAttribute
    {
        public TraceLogCallDecoratorClassAttribute() => Decorators = new[] { typeof(ITraceLogCallDecorator) };
    }
}

namespace ZentaNor.Decorators.Contract.TraceLogger
{
    /// <summary>Aspect: traces the call (written [Call] beside the other decorators of a call to the client host).</summary>
    public class CallAttribute : AspectAttribute
    {
        public CallAttribute() => Decorators = new[] { typeof(ITraceLogCallDecorator) };
    }
}
