/*
 * Holds the default write tick value, -1, as a long constant for migration code.
 */
namespace ZentaNor.Client.Common
{
    public static class MigrationConstants
    {
        public const long DefaultWriteTickValue = -1L;
    }
}
