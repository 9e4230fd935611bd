/*
 * The choice to open the non-official, official or latest version.
 */
namespace ZentaNor.Client.Presentation.ViewModels
{
    public enum OpenNotOfficialVersionConfirmationMessageResponse
    {
        OpenNotOfficial,
        OpenOfficial,
        OpenLatest
    }
}
