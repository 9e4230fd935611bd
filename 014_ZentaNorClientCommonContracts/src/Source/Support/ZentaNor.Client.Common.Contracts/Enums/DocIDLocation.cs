/*
 * AfterDescription equals Back (0), and BeforeDescription equals Front (1).
 */
namespace ZentaNor.Client.Common.Contracts.Enums
{
    public enum DocIDLocation
    {
        Back,
        Front,
        AfterDescription = Back,
        BeforeDescription = Front
    }
}
