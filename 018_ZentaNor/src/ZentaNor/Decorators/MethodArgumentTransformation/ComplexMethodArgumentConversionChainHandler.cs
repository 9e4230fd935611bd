/*
 * Catch-all handler that expands an object into "[Prop: value, ..., HashCode: n]". It reads the
 * public readable instance properties and converts each one through the chain's first handler one
 * tree level deeper. A list of objects already expanded stops cycles, and past the maximum level a
 * value falls back to ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZentaNor.Decorators.MethodArgumentTransformation
{
    public class ComplexMethodArgumentConversionChainHandler : BaseMethodArgumentConversionChainHandler
    {
        /// <summary>
        /// Properties with these names are skipped unless the inspected type is itself generic.
        /// </summary>
        private List<string> genericObjectProperties = new List<string> {"GenericParameterPosition", "GenericParameterAttributes", "DeclaringMethod"};

        protected override string ConvertToStringInternal(Type type, object value, int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            // The list is shared by the whole recursion and never pruned. So an object met again
            // anywhere, not only on a cycle, prints as CrossReferenceObject(hash).
            if (objectsToIgnore != null && objectsToIgnore.Contains(value))
            {
                return $"CrossReferenceObject({value.GetHashCode()})";
            }

            // With a limit of 2, the argument (level 1) and its properties (level 2) are expanded,
            // while objects at level 3 print via ToString.
            if (MaxObjectsTreeLevel.HasValue && currentObjectsTreeLevel > MaxObjectsTreeLevel.Value)
            {
                return value?.ToString();
            }

            // The list is created at the first expanded object and then handed down, so nested
            // calls add to the same list.
            objectsToIgnore = objectsToIgnore ?? new List<object>();
            objectsToIgnore.Add(value);

            return BuildStringFromObjectProperties(type, value, currentObjectsTreeLevel, objectsToIgnore);
        }

        private string BuildStringFromObjectProperties(Type type, object value, int currentObjectsTreeLevel,
            IList<object> objectsToIgnore)
        {
            var properties = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("[");
            foreach (var propertyInfo in properties)
            {
                if (!propertyInfo.CanRead ||
                    genericObjectProperties.Contains(propertyInfo.Name) && !type.IsGenericType)
                {
                    continue;
                }

                stringBuilder.Append($"{propertyInfo.Name}: {GetPropertyValue(propertyInfo, value, currentObjectsTreeLevel, objectsToIgnore)}");
                stringBuilder.Append(", ");
            }
            // The hash code is appended even when no property was written, giving "[HashCode: n]".
            stringBuilder.Append($"HashCode: {value.GetHashCode()}]");

            return stringBuilder?.ToString();
        }

        private object GetPropertyValue(System.Reflection.PropertyInfo property, object targetObject,
            int currentObjectsTreeLevel, IList<object> objectsToIgnore)
        {
            try
            {
                var propertyValue = property.GetValue(targetObject);
                return FirstChainHandler.ConvertToString(property.PropertyType, propertyValue, currentObjectsTreeLevel + 1, objectsToIgnore);
            }
            catch (Exception ex)
            {
                // A failing getter is reported as text in place of its value, so the rest of the
                // conversion continues.
                return FirstChainHandler.ConvertToString(typeof(string), "Failed to retrieve property value (" + ex.Message + ").", currentObjectsTreeLevel + 1, objectsToIgnore);
            }
        }
    }
}
