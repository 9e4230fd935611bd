// Stand-in for Nancy: this.Bind<T>() fills a model from the posted form, the route parameters and the query
// (or from a JSON body), converting each value to its property's type; ITypeConverter implementations found in the
// application are asked first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Nancy.Extensions;
using Newtonsoft.Json;

namespace Nancy.ModelBinding
{
    /// <summary>
    /// Fills a new model from a request. A JSON body is deserialized whole. Otherwise form fields,
    /// route parameters and query values are merged, with the first source that holds a name
    /// winning, and each public writable property or non-readonly field with a matching name gets
    /// its converted value. Conversion tries the discovered ITypeConverter types first, splits
    /// comma-joined text for arrays and generic enumerable types, and otherwise goes through
    /// DynamicDictionaryValue.
    /// </summary>
    public interface ITypeConverter
    {
        bool CanConvertTo(Type destinationType, BindingContext context);

        object Convert(string input, Type destinationType, BindingContext context);
    }

    public class BindingContext
    {
        public NancyContext Context { get; set; }

        public Type DestinationType { get; set; }
    }

    public static class ModuleExtensions
    {
        private static readonly Lazy<ITypeConverter[]> Converters = new Lazy<ITypeConverter[]>(() =>
            TypeCatalog.Implementations<ITypeConverter>().Select(type => (ITypeConverter)Activator.CreateInstance(type)).ToArray());

        public static TModel Bind<TModel>(this NancyModule module)
        {
            var request = module.Request;
            // Only JSON is read from the body here, whereas Nancy picks a body deserializer by
            // content type, with JSON and XML built in.
            if ((request.Headers.ContentType ?? string.Empty).StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
                return JsonConvert.DeserializeObject<TModel>(request.Body.AsString());

            var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DynamicDictionary source in new[] { request.Form, module.Context.Parameters, request.Query })
            {
                foreach (var key in source.Keys.Where(key => !fields.ContainsKey(key)))
                    fields[key] = (string)source[key];
            }

            var model = (TModel)Activator.CreateInstance(typeof(TModel));
            var bindingContext = new BindingContext { Context = module.Context, DestinationType = typeof(TModel) };
            foreach (var property in typeof(TModel).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0))
            {
                if (fields.TryGetValue(property.Name, out var value))
                    property.SetValue(model, ConvertValue(value, property.PropertyType, bindingContext));
            }

            foreach (var field in typeof(TModel).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsInitOnly))
            {
                if (fields.TryGetValue(field.Name, out var value))
                    field.SetValue(model, ConvertValue(value, field.FieldType, bindingContext));
            }

            return model;
        }

        private static object ConvertValue(string input, Type type, BindingContext context)
        {
            var converter = Converters.Value.FirstOrDefault(c => c.CanConvertTo(type, context));
            if (converter != null)
                return converter.Convert(input, type, context);
            if (type == typeof(string))
                return input;

            var elementType = type.IsArray ? type.GetElementType() : type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
            if (elementType == null)
                return new DynamicDictionaryValue(input).ConvertTo(type);

            var items = (input ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(item => ConvertValue(item, elementType, context)).ToList();
            var array = Array.CreateInstance(elementType, items.Count);
            for (var i = 0; i < items.Count; i++)
                array.SetValue(items[i], i);
            return type.IsArray || type.IsInterface ? array : Activator.CreateInstance(type, array);
        }
    }
}

namespace Nancy
{
    /// <summary>Finds the application's modules, status code handlers, type converters and view engines: the types of the
    /// assemblies that use Nancy, from those loaded and those beside the program.</summary>
    internal static class TypeCatalog
    {
        private static readonly Lazy<Type[]> Types = new Lazy<Type[]>(LoadTypes);

        public static IEnumerable<Type> Implementations<T>() =>
            Types.Value.Where(type => IsAssignable(typeof(T), type) && type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.GetConstructors().Any());

        // A type whose base or fields come from an assembly this runtime lacks (WPF under Mono) cannot be one of them.
        private static bool IsAssignable(Type target, Type type)
        {
            try
            {
                return target.IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static Type[] LoadTypes()
        {
            var nancy = typeof(TypeCatalog).Assembly.GetName().Name;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").Concat(Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.exe")))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    if (!loaded.Contains(name.Name))
                        Assembly.Load(name);
                }
                catch (Exception exception) when (exception is BadImageFormatException || exception is FileLoadException || exception is FileNotFoundException)
                {
                }
            }

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic && (assembly.GetName().Name == nancy || assembly.GetReferencedAssemblies().Any(reference => reference.Name == nancy)))
                .SelectMany(assembly =>
                {
                    try
                    {
                        return assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException exception)
                    {
                        return exception.Types.Where(type => type != null).ToArray();
                    }
                })
                .ToArray();
        }
    }
}
