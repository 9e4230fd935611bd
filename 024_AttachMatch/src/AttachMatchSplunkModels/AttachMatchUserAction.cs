/*
 * User choices on matches: Ignore = 1, Save = 2, NdSave = 3.
 */
namespace ZentaNor.EmailManagement.AttachMatch.SplunkModels
{
    public enum AttachMatchUserAction
    {
        ChangeEmail = 0,
        Ignore,
        Save,
        NdSave
    }
}
