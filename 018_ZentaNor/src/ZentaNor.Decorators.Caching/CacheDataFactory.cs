/*
 * Builds the cache key for an intercepted call and creates the cache-data manager that holds its
 * result, but only for methods whose return type is a generic type assignable to OperationResult.
 * The first generic argument of that return type picks the manager type and decides which argument
 * types are left out of the key. CreateMethodCallKey joins the method name with converted argument
 * strings. CreateCacheDataManagerForCall resolves the chosen manager from the container and stamps
 * it with that key. The constructor links three conversion handlers in the order simple,
 * collection, complex, passing the simple handler to each as the first argument.
 */
namespace ZentaNor.Decorators.Caching;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DecoratorAddin.Decorators;
using ZentaNor.Decorators.Caching.CacheDataManagers;
using IoC.Interfaces;
using MethodArgumentTransformation;
using Rest.Contracts.Enums.V2;
using Rest.Contracts.Models;
using Rest.Contracts.Models.V2;

public class CacheDataFactory : ICacheDataFactory
{
    private readonly Type defaultType;
    private readonly Dictionary<Type, Type> cacheDataMap;
    private readonly Dictionary<Type, List<Type>> typesToIgnoreInCacheDataKeyMap;
    private readonly IInjectionContainer container;
    private readonly IMethodArgumentConversionChainHandler methodArgumentConvertor;

    public CacheDataFactory(
        IInjectionContainer container,
        IMethodArgumentConversionChainHandler cacheSimpleMethodArgumentConversionChainHandler,
        IMethodArgumentConversionChainHandler cacheCollectionMethodArgumentConversionChainHandler,
        IMethodArgumentConversionChainHandler cacheComplexMethodArgumentConversionChainHandler)
    {
        this.container = container;
        // Every argument conversion for the key starts at the simple handler, the head of the
        // chain configured below.
        this.methodArgumentConvertor = cacheSimpleMethodArgumentConversionChainHandler;
        // Конфигурируем цепочку формирования ключа кеширования метода
        cacheSimpleMethodArgumentConversionChainHandler.ConfigureChainHandler(
            this.methodArgumentConvertor,
            cacheCollectionMethodArgumentConversionChainHandler, null, null);
        cacheCollectionMethodArgumentConversionChainHandler.ConfigureChainHandler(
            this.methodArgumentConvertor,
            cacheComplexMethodArgumentConversionChainHandler, null, null);
        cacheComplexMethodArgumentConversionChainHandler.ConfigureChainHandler(
            this.methodArgumentConvertor, null, null, null);
        // Used for any result type that has no entry in cacheDataMap.
        this.defaultType = typeof(CacheDataManager); 
        this.cacheDataMap = new Dictionary<Type, Type>
                                {{typeof(DocumentModel), typeof(DocumentModelCacheDataManager)},
                                    {typeof(MembershipModel), typeof(MembershipModelCacheDataManager)}};
        // Lists, per result type, the argument types kept out of the key. Matching uses
        // IsAssignableFrom, so for a method returning OperationResult<MembershipModel>, a
        // List<Membership> argument is skipped because it is assignable to
        // IEnumerable<Membership>.
        this.typesToIgnoreInCacheDataKeyMap = new Dictionary<Type, List<Type>>
                                            {{
                                                typeof(DocumentModel),
                                                new List<Type>
                                                {
                                                    typeof(IEnumerable<OptionalAttributes>)
                                                }
                                            },
                                             {
                                                 typeof(MembershipModel),
                                                 new List<Type>
                                                 {
                                                     typeof(IEnumerable<OptionalAttributes>),
                                                     typeof(IEnumerable<Membership>)
                                                 }
                                             }};
    }

    public BaseCacheDataManager CreateCacheDataManagerForCall(CallInformation callInfo, string cacheDataKey)
    {
        // A null result type means the method does not qualify for caching, so no manager is
        // created and null is returned.
        var methodResultType = this.GetMethodReturnType(callInfo);
        if (methodResultType != null)
        {
            if (!this.cacheDataMap.TryGetValue(methodResultType, out var cacheDataType))
            {
                cacheDataType = this.defaultType;
            }

            var cacheDataObject = this.container.Resolve(cacheDataType) as BaseCacheDataManager;
            cacheDataObject.InitializeCacheData(cacheDataKey);
            return cacheDataObject;
        }

        return null;
    }

    public string CreateMethodCallKey(
        CallInformation callInfo)
    {
        var methodResultType = this.GetMethodReturnType(callInfo);

        if (methodResultType != null)
        {
            List<string> callArgumentsWithPositions = new List<string>();

            int index = 0;
            foreach (var arg in callInfo.Method.GetParameters())
            {
                // MethodArguments is read as an object array in the same order as the declared
                // parameters, so index must advance for every parameter, skipped ones included.
                var callArgumentValue = ((object[])callInfo.MethodArguments)[index];

                // The runtime type of the value is checked first, so a derived or collection value
                // passed through a wider parameter is still matched. A null value falls back to
                // the declared parameter type.
                if (this.CheckCallArgumentShouldBeIncludedToCacheDataKey(
                        callArgumentValue?.GetType() ?? arg.ParameterType, methodResultType))
                {
                    callArgumentsWithPositions.Add(this.methodArgumentConvertor.ConvertToString(
                            arg.ParameterType,
                            callArgumentValue));
                }
                index++;
            }

            // For example, Get(int id, CancellationToken ct) returning OperationResult<X> gives
            // "Get:" followed by the converted id. Skipped arguments leave no entry, so the key
            // records only the remaining values in order.
            return callInfo.Method.Name + ":" + string.Join(",",
                                                           callArgumentsWithPositions);
        }

        return null;
    }

    private bool CheckCallArgumentShouldBeIncludedToCacheDataKey(Type callArgumentType, Type methodReturnType)
    {
        List<Type> typesToIgnore = null;
        if (methodReturnType != null)
        {
            typesToIgnore = this.typesToIgnoreInCacheDataKeyMap.ContainsKey(methodReturnType)
                ? this.typesToIgnoreInCacheDataKeyMap[methodReturnType]
                : null;
        }

        // This is true for a CancellationToken parameter and also for any wider type it converts
        // to, such as object. A null value passed to an object parameter is therefore left out of
        // the key.
        if (callArgumentType.IsAssignableFrom(typeof(CancellationToken)))
        {
            return false;
        }

        // An argument is kept unless some ignored type can hold its type.
        return typesToIgnore == null
                   ? true
                   : typesToIgnore.All(typeToIgnoreInCacheDataKey =>
                                           !typeToIgnoreInCacheDataKey
                                               .IsAssignableFrom(callArgumentType));
    }

    /// <summary>
    /// Returns the first generic argument, so OperationResult&lt;DocumentModel&gt; yields
    /// DocumentModel. A non-generic OperationResult, another return type, or a method that is not a
    /// MethodInfo yields null.
    /// </summary>
    protected virtual Type GetMethodReturnType(CallInformation callInfo)
    {
        if (callInfo.Method is MethodInfo info)
        {
            var methodReturnType = info.ReturnType;
            if (!typeof(OperationResult).IsAssignableFrom(methodReturnType) ||
                !methodReturnType.IsGenericType)
            {
                return null;
            }

            return methodReturnType.GetGenericArguments()[0];
        }

        return null;
    }
}
