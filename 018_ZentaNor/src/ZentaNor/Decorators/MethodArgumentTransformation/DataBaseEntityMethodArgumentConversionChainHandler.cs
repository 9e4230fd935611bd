/*
 * Expands objects whose type namespace starts with the entities namespace into "[Prop: value, ...,
 * HashCode: n]" and passes other types on. Unlike the complex handler, it neither records the
 * entity in the cross-reference list nor checks the depth limit for the entity itself. Properties
 * that are themselves entities print with ToString instead of being expanded. Other property
 * values go back through the chain one level deeper.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public class DataBaseEntityMethodArgumentConversionChainHandler : BaseMethodArgumentConversionChainHandler
    {
        private const string DatabaseEntitiesNamespace = "ZentaNor.Client.Dal.Entities";

        protected override string ConvertToStringInternal(Type type, object value, int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            // StartsWith is a prefix test, so types in child namespaces match as well.
            if (type.Namespace.StartsWith(DatabaseEntitiesNamespace))
            {
                return BuildStringFromObjectProperties(type, value, currentObjectsTreeLevel, objectsToIgnore);
            }

            return NextHandler?.ConvertToString(type, value, currentObjectsTreeLevel, objectsToIgnore) ?? string.Empty;
        }

        private string BuildStringFromObjectProperties(Type type, object value, int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            var properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("[");
            foreach (var propertyInfo in properties)
            {
                if (!propertyInfo.CanRead)
                {
                    continue;
                }

                stringBuilder.Append($"{propertyInfo.Name}: {GetPropertyValue(propertyInfo, value, currentObjectsTreeLevel, objectsToIgnore)}");
                stringBuilder.Append(", ");
            }
            stringBuilder.Append($"HashCode: {value.GetHashCode()}]");

            return stringBuilder?.ToString();
        }

        private object GetPropertyValue(System.Reflection.PropertyInfo property, object targetObject,
            int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            try
            {
                if (property.PropertyType.Namespace.StartsWith(DatabaseEntitiesNamespace))
                {
                    // A null entity property yields null, which the interpolation writes as empty
                    // text rather than "Null".
                    return property.GetValue(targetObject)?.ToString();
                }

                var propertyValue = property.GetValue(targetObject);
                return FirstChainHandler.ConvertToString(property.PropertyType, propertyValue, currentObjectsTreeLevel + 1, objectsToIgnore);
            }
            catch (Exception ex)
            {
                // Getter exceptions become a text value, so the remaining properties are still
                // listed.
                return FirstChainHandler.ConvertToString(typeof(string), "Failed to retrieve property value (" + ex.Message + ").", currentObjectsTreeLevel + 1, objectsToIgnore);
            }
        }
    }
}
