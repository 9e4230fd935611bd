// Stand-in for Enterprise Library's validation attributes (Microsoft.Practices.EnterpriseLibrary.Validation.Validators), read by
// the ValidatorFactory stand-in.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>The type has [SelfValidation] methods.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HasSelfValidationAttribute : Attribute
    {
    }

    /// <summary>A method void M(ValidationResults) that adds the object's own failures.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class SelfValidationAttribute : Attribute
    {
    }

    /// <summary>Each element of the collection is validated by the validator of its own type.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ObjectCollectionValidatorAttribute : Attribute
    {
    }

    /// <summary>A null value passes the block's validators of the member (the element validation above skips null anyway).</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class IgnoreNullsAttribute : Attribute
    {
    }
}
