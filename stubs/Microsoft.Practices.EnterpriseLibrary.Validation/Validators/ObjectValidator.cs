// Stand-in for Enterprise Library's ObjectValidator (Microsoft.Practices.EnterpriseLibrary.Validation.Validators): validates an
// object by the rules of its own (run-time) type. A null object has nothing to check.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public class ObjectValidator : Validator
    {
        private readonly ValidatorFactory validatorFactory;

        public ObjectValidator(ValidatorFactory validatorFactory)
        {
            this.validatorFactory = validatorFactory;
        }

        protected override void DoValidate(object objectToValidate, ValidationResults validationResults) =>
            validatorFactory.Validate(objectToValidate, objectToValidate?.GetType(), validationResults);
    }
}
