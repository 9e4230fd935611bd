/*
 * Shared entry point of the argument-to-text chain. A null value becomes "Null". A non-COM value
 * whose type namespace starts with an ignored prefix becomes its ToString. Everything else goes to
 * the subclass's ConvertToStringInternal. ConfigureChainHandler must run first, because it sets
 * the next link, the handler that nested values restart from, the depth limit and the ignore list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public abstract class BaseMethodArgumentConversionChainHandler : IMethodArgumentConversionChainHandler
    {
        protected IMethodArgumentConversionChainHandler NextHandler { get; private set; }
        protected IMethodArgumentConversionChainHandler FirstChainHandler { get; private set; }
        protected int? MaxObjectsTreeLevel { get; private set; }

        private List<string> namespacesToIgnore;

        public void ConfigureChainHandler(IMethodArgumentConversionChainHandler firstChainHandler, IMethodArgumentConversionChainHandler nextHandler, List<string> namespacesToIgnore, int? maxObjectsTreeLevel)
        {
            FirstChainHandler = firstChainHandler;
            NextHandler = nextHandler;
            MaxObjectsTreeLevel = maxObjectsTreeLevel;
            this.namespacesToIgnore = namespacesToIgnore;
        }

        public string ConvertToString(Type type, object value, int currentObjectsTreeLevel = 1, IList<object> objectsToIgnore = null)
        {
            if (value == null)
            {
                return "Null";
            }

            // COM objects skip the prefix test and always reach the subclass; a null ignore list
            // turns the test off.
            if (!Marshal.IsComObject(value) && namespacesToIgnore?.Any((i) => type.Namespace.StartsWith(i)) == true)
            {
                return value?.ToString();
            }

            return ConvertToStringInternal(type, value, currentObjectsTreeLevel, objectsToIgnore);
        }

        protected abstract string ConvertToStringInternal(Type type, object value, int currentObjectsTreeLevel, IList<object> objectsToIgnore);
    }
}
