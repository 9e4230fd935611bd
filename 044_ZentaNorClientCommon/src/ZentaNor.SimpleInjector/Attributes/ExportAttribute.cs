using System;

namespace ZentaNor.SimpleInjector.Attributes
{
    /// <summary>
    /// Marks a class as the export of the given contract type for the container.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExportAttribute : Attribute
    {
        /// <summary>
        /// AllowMultiple lets one class carry several exports, one per contract type. contractType
        /// is stored as given, with no null check.
        /// </summary>
        public ExportAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        public Type ContractType { get; }
    }
}
