// Stand-in for Enterprise Library's ValidationFactory and ValidatorFactory (Microsoft.Practices.EnterpriseLibrary.Validation).
// A validator of a type checks, as the block's attribute and data-annotation sources do:
// - the [SelfValidation] methods of a [HasSelfValidation] type, each called once (an override in place of its base method);
// - the data annotations (System.ComponentModel.DataAnnotations ValidationAttribute) of its public properties, the failure
//   keyed by the property's name and worded with its display name;
// - the elements of a property marked [ObjectCollectionValidator], each by the validator of its own type.
// No validation rules are read from a configuration file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using DataAnnotations = System.ComponentModel.DataAnnotations;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public static class ValidationFactory
    {
        public static ValidatorFactory DefaultCompositeValidatorFactory { get; } = new ValidatorFactory();

        public static Validator<T> CreateValidator<T>() => DefaultCompositeValidatorFactory.CreateValidator<T>();
    }

    public class ValidatorFactory
    {
        public Validator<T> CreateValidator<T>() => new TypeValidator<T>(this);

        internal void Validate(object target, Type type, ValidationResults validationResults)
        {
            if (target == null)
            {
                return;
            }

            if (type.IsDefined(typeof(HasSelfValidationAttribute), true))
            {
                foreach (var method in SelfValidationMethods(type))
                {
                    try
                    {
                        method.Invoke(target, new object[] { validationResults });
                    }
                    catch (TargetInvocationException ex)
                    {
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }
            }

            // Only public readable properties are checked in this stub, unlike Enterprise Library,
            // whose attribute-based validation also reads public fields and parameterless methods.
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                // Only data-annotation attributes are read here, so the block's own validator
                // attributes on a property, such as StringLengthValidator, are not applied, unlike
                // Enterprise Library, which applies them.
                var annotations = property.GetCustomAttributes<DataAnnotations.ValidationAttribute>(true).ToList();
                var validatesElements = property.IsDefined(typeof(ObjectCollectionValidatorAttribute), true);
                if (annotations.Count == 0 && !validatesElements)
                {
                    continue;
                }

                var value = property.GetValue(target);
                var displayName = property.GetCustomAttribute<DisplayNameAttribute>(true)?.DisplayName ?? property.Name;
                foreach (var annotation in annotations.Where(annotation => !annotation.IsValid(value)))
                {
                    validationResults.AddResult(new ValidationResult(annotation.FormatErrorMessage(displayName), target, property.Name, null, null));
                }

                if (validatesElements && value is IEnumerable elements)
                {
                    foreach (var element in elements.Cast<object>().Where(element => element != null))
                    {
                        Validate(element, element.GetType(), validationResults);
                    }
                }
            }
        }

        private static IEnumerable<MethodInfo> SelfValidationMethods(Type type)
        {
            var seen = new HashSet<MethodInfo>();
            for (var declaringType = type; declaringType != null; declaringType = declaringType.BaseType)
            {
                var methods = declaringType.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                foreach (var method in methods)
                {
                    var parameters = method.GetParameters();
                    if (method.IsDefined(typeof(SelfValidationAttribute), false) &&
                        method.ReturnType == typeof(void) &&
                        parameters.Length == 1 && parameters[0].ParameterType == typeof(ValidationResults) &&
                        seen.Add(method.GetBaseDefinition()))
                    {
                        yield return method;
                    }
                }
            }
        }
    }

    internal class TypeValidator<T> : Validator<T>
    {
        private readonly ValidatorFactory factory;

        public TypeValidator(ValidatorFactory factory)
        {
            this.factory = factory;
        }

        protected override void DoValidate(object objectToValidate, ValidationResults validationResults) =>
            factory.Validate(objectToValidate, typeof(T), validationResults);
    }
}
