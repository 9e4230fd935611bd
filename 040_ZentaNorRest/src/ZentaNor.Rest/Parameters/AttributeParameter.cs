/*
 * Builds a parameter named "attr" plus the attribute id; name and value stay null until SetValue
 * is called.
 */
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Infrastructure.RequestParameters;

namespace ZentaNor.Rest.V1.Parameters
{
    public class AttributeParameter : RequestParameter<string>
    {
        public AttributeParameter() : base(null, null, false)
        {
        }

        /// <summary>
        /// Example: Id 7 with Value null gives the name "attr7" and an empty value.
        /// </summary>
        public AttributeParameter SetValue(DuplicateSearchAttribute attribute)
        {
            Name = $"attr{attribute.Id}";
            Value = attribute.Value ?? string.Empty;
            return this;
        }
    }
}
