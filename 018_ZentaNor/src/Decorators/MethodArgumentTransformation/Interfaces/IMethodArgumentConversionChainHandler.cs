/*
 * Contract for one link of a chain that renders a typed value as a string, given the chain's first
 * and next links, namespaces to ignore and an optional depth limit.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public interface IMethodArgumentConversionChainHandler
    {
        void ConfigureChainHandler(IMethodArgumentConversionChainHandler firstChainHandler, IMethodArgumentConversionChainHandler nextHandler, List<string> namespacesToIgnore, int? maxObjectsTreeLevel);

        string ConvertToString(Type type, object value, int currentObjectsTreeLevel = 1, IList<object> objectsToIgnore = null);
    }
}
