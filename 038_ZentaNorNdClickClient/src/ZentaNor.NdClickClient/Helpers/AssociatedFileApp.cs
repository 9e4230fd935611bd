/*
 * Lists associated file apps, numbered from 1: Acrobat 1, MicrosoftWord 2, Other 3.
 */
namespace ZentaNor.NdClickClient.Helpers
{
    public enum AssociatedFileApp
    {
        Acrobat = 1,
        MicrosoftWord,
        Other
    }
}
