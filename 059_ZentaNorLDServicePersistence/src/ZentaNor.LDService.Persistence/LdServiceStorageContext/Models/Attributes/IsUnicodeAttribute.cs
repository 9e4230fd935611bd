/*
 * Marker attribute plus model convention. When the convention is added to a model, each property
 * carrying the attribute takes its column's Unicode setting from the flag, so false yields a
 * non-Unicode type such as varchar or char instead of nvarchar or nchar.
 */
using System;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes
{
    internal class IsUnicodeAttribute : Attribute
    {
        public IsUnicodeAttribute(bool isUnicode)
        {
            Unicode = isUnicode;
        }

        public bool Unicode { get; private set; }
    }

    internal class IsUnicodeAttributeConvention : PrimitivePropertyAttributeConfigurationConvention<IsUnicodeAttribute>
    {
        public override void Apply(ConventionPrimitivePropertyConfiguration configuration, IsUnicodeAttribute attribute)
        {
            configuration.IsUnicode(attribute.Unicode);
        }
    }
}
