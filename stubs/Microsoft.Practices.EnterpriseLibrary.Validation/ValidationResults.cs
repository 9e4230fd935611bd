// Stand-in for Enterprise Library's ValidationResult and ValidationResults (Microsoft.Practices.EnterpriseLibrary.Validation):
// the failures found by a validation; none means valid.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key, string tag, Validator validator)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
        }

        public string Message { get; }

        public object Target { get; }

        /// <summary>The name of the member that failed.</summary>
        public string Key { get; }

        public string Tag { get; }

        public Validator Validator { get; }
    }

    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> results = new List<ValidationResult>();

        public bool IsValid => results.Count == 0;

        public int Count => results.Count;

        public void AddResult(ValidationResult validationResult) => results.Add(validationResult);

        public void AddAllResults(IEnumerable<ValidationResult> sourceValidationResults) => results.AddRange(sourceValidationResults);

        public IEnumerator<ValidationResult> GetEnumerator() => results.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
