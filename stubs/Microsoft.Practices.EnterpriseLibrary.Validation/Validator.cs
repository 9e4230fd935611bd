// Stand-in for Enterprise Library's Validator and Validator<T> (Microsoft.Practices.EnterpriseLibrary.Validation).
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public abstract class Validator
    {
        public ValidationResults Validate(object target)
        {
            var validationResults = new ValidationResults();
            Validate(target, validationResults);
            return validationResults;
        }

        public void Validate(object target, ValidationResults validationResults) => DoValidate(target, validationResults);

        protected abstract void DoValidate(object objectToValidate, ValidationResults validationResults);
    }

    public abstract class Validator<T> : Validator
    {
        public ValidationResults Validate(T target) => Validate((object)target);
    }
}
