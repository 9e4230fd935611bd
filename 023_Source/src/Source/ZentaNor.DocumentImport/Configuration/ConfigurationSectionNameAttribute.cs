/*
 * Tags a configuration class with the section key it binds from. A blank key throws when
 * reflection creates the attribute.
 */
using System;
using EnsureThat;

namespace ZentaNor.DocumentImport.Configuration
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    internal sealed class ConfigurationSectionNameAttribute : Attribute
    {
        public ConfigurationSectionNameAttribute(string name)
        {
            Name = Ensure.String.IsNotNullOrWhiteSpace(name, nameof(name));
        }

        public string Name { get; }
    }
}
