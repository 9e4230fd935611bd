/*
 * Container options numbered 0 to 2, declared without the Flags attribute.
 */
namespace ZentaNor.Rest.Contracts.Enums.V2
{
    public enum ContainerOptions
    {
        None = 0,
        SanitizeName = 1,
        RemoveLogo = 2
    }
}
