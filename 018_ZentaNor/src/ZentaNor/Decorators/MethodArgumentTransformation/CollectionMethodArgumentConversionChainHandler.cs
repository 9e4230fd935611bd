/*
 * Renders any IEnumerable value as "[a, b, c]", converting each element from the chain's first
 * handler. Non-enumerable values go to the next handler, or become an empty string at the end of
 * the chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public class CollectionMethodArgumentConversionChainHandler : BaseMethodArgumentConversionChainHandler
    {

        protected override string ConvertToStringInternal(Type type, object value, int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            if (value is IEnumerable resultList)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("[");

                var hasValues = false;
                foreach (var obj in resultList)
                {
                    hasValues = true;
                    // Elements keep the current tree level, so collections do not use up depth. A
                    // null element has no type and becomes "Null".
                    stringBuilder.Append(FirstChainHandler.ConvertToString(obj?.GetType(), obj, currentObjectsTreeLevel, objectsToIgnore));
                    stringBuilder.Append(", ");
                }

                if (hasValues)
                {
                    // Drops the trailing ", "; an empty sequence yields "[]".
                    stringBuilder.Length -= 2;
                }
                stringBuilder.Append("]");

                return stringBuilder.ToString();
            }

            return NextHandler?.ConvertToString(type, value, currentObjectsTreeLevel, objectsToIgnore) ?? string.Empty;
        }
    }
}
