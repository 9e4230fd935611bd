/*
 * First handler in the chain: values of value, primitive or listed types are written with
 * ToString, and others are passed to the next handler.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public class SimpleMethodArgumentConversionChainHandler : BaseMethodArgumentConversionChainHandler
    {
        private readonly List<Type> typesToHandleAsSimple = new List<Type>() { typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid), typeof(Boolean), typeof(StringBuilder) };

        protected bool HandleAsSimpleType(Type type)
        {
            // IsValueType already covers every struct, so of the listed types only string and
            // StringBuilder add cases.
            return type.IsValueType || type.IsPrimitive || typesToHandleAsSimple.Contains(type);
        }

        protected override string ConvertToStringInternal(Type type, object value, int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            if (HandleAsSimpleType(type))
            {
                return value?.ToString();
            }

            return NextHandler?.ConvertToString(type, value, currentObjectsTreeLevel, objectsToIgnore) ?? string.Empty;
        }
    }
}
