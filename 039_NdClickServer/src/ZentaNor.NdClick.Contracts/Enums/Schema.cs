/*
 * Two URL schemes whose lowercase names match the scheme text itself.
 */
namespace ZentaNor.NdClick.Contracts.Enums
{
    public enum Schema
    {
        http,
        https
    }
}
