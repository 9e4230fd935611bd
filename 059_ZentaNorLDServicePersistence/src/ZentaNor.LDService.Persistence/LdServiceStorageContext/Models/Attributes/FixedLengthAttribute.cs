/*
 * Data-annotation pair for exact-length strings. The attribute validates that a non-null value has
 * exactly Length characters. When the convention is added to a model's conventions, it maps each
 * property carrying the attribute to a fixed-length column of that size.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes
{
    internal class FixedLengthAttribute : ValidationAttribute
    {
        public FixedLengthAttribute(int length)
        {
            Length = length;
        }

        public int Length { get; }

        public override bool IsValid(object value)
        {
            // Null passes, so optional columns stay valid. With Length 11, an 11-character string
            // passes and a 10-character one fails.
            return value == null || ((string)value).Length == Length;
        }

        public override string FormatErrorMessage(string name)
        {
            return $"The field {name} must be a string with a length of {Length}.";
        }
    }

    internal class FixedLengthAttributeConvention : PrimitivePropertyAttributeConfigurationConvention<FixedLengthAttribute>
    {
        public override void Apply(ConventionPrimitivePropertyConfiguration configuration, FixedLengthAttribute attribute)
        {
            configuration.IsFixedLength().HasMaxLength(attribute.Length);
        }
    }
}
