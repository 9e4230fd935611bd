/*
 * Five outcomes numbered 0 to 4, with None as the default.
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum ProfileRequiredCheckResult
    {
        None,
        PromptIfEmpty,
        Required,
        MissingRequired,
        Failed
    }
}
