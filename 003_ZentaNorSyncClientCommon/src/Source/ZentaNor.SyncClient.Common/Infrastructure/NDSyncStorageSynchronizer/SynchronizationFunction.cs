using System;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer.Model;
using ZentaNor.SyncClient.Common.DAL;

namespace ZentaNor.SyncClient.Common.Infrastructure.NDSyncStorageSynchronizer
{
  /// <summary>
  /// Runs a storage read under the per-type lock. On the three exception kinds it refreshes tracked
  /// entities and retries once; a second failure yields a default-constructed T instead of
  /// throwing.
  /// </summary>
  public class SynchronizationFunction<T>
  {
    private readonly IExceptionLogger exceptionLogger;

    private readonly INDSyncStorageLocker ndSyncStorageLocker;

    private ContextManipulationHelper contextManipulationHelper;

    public SynchronizationFunction(INDSyncStorageLocker ndSyncStorageLocker,
                                   IExceptionLogger exceptionLogger)
    {
      this.ndSyncStorageLocker = ndSyncStorageLocker;
      this.exceptionLogger = exceptionLogger;
      contextManipulationHelper = new ContextManipulationHelper();
    }

    public INdSyncStorage NdSyncStorage { get; set; }

    public Func<T> Function { get; set; }

    public Type TypeOfStorageItem { get; set; }

    public RefreshMode RefreshMode { get; set; }

    public SynchronizationFunction<T> Initialize(SynchronizationFunctionModel<T> synchronizationFunctionModel)
    {
      NdSyncStorage = synchronizationFunctionModel.NdSyncStorage;
      TypeOfStorageItem = synchronizationFunctionModel.TypeOfStorageItem;
      Function = synchronizationFunctionModel.Function;
      RefreshMode = synchronizationFunctionModel.RefreshMode;

      return this;
    }

    [HandleProcessCorruptedStateExceptions]
    [System.Security.SecurityCritical]
    protected virtual T GetLocalFunction()
    {
      try
      {
        // it's a local function
        // we cannot pass it as a function argument to 'GetFunction'
        // because of it's impossible to use 'HandleProcessCorruptedStateExceptions',
        // 'SecurityCritical' here ('Common Language Runtime detected an invalid program').
        return GetFunction(Function, true);
      }
      catch (Exception e)
      {
        if (e is AccessViolationException or DbUpdateConcurrencyException or InvalidOperationException)
        {
          // This means that the entity that was updated is no longer exist
          // We need to remove the entity and try to use the function again
          contextManipulationHelper.RefreshContextItems(NdSyncStorage, TypeOfStorageItem, RefreshMode);

          // The retry passes false, so a second failure of those kinds is logged and answered by
          // CreateInstance rather than rethrown; Function may therefore run twice.
          return GetFunction(Function, false);
        }

        throw;
      }
    }

    [HandleProcessCorruptedStateExceptions]
    [System.Security.SecurityCritical]
    private T GetFunction(Func<T> function, bool throwException)
    {
      try
      {
        return function();
      }
      catch (Exception e)
      {
        if (e is AccessViolationException or DbUpdateConcurrencyException or InvalidOperationException)
        {
          // This means that the entity that was updated is no longer exist
          exceptionLogger.Log(e, true, false);

          // The first failure is logged even when it is rethrown to trigger the retry.
          if (throwException)
          {
            throw;
          }

          // T must be a value type or have a public parameterless constructor. Otherwise this
          // fallback throws NotSupportedException, e.g. for string or an interface.
          return (T)CreateInstance(typeof(T));
        }

        throw;
      }
    }

    /// <summary>
    /// The lock covers the attempt, the refresh and the retry, so other work on the same storage
    /// type waits for all three.
    /// </summary>
    public T GetFunction()
    {
      return ndSyncStorageLocker.ExecuteLocked(GetLocalFunction, TypeOfStorageItem);
    }

    private static object CreateInstance(Type type)
    {
      // get constructor or throw if not found
      ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
      if (ctor == null && !type.IsValueType)
      {
        throw new NotSupportedException("Type '" + type.FullName + "' doesn't have a parameterless constructor");
      }

      // bypass default constructor, if any
      object instance = FormatterServices.GetUninitializedObject(type);

      // Invoking the constructor on an existing object returns null, so ?? yields that object; a
      // struct with no such constructor stays zeroed.
      return ctor?.Invoke(instance, new object[] { }) ?? instance;
    }
  }
}
