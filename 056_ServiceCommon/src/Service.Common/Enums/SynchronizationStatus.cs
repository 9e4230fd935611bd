using System.ComponentModel;

namespace ZentaNor.LDService.Common.Enums
{
    public enum SynchronizationStatus
    {
        [Description("Scheduled")]
        Scheduled,

        [Description("Running")]
        Running,

        [Description("Paused")]
        Paused,

        [Description("Deleting")]
        Deleting,

        [Description("Credentials Removed")]
        CredentialsRemoved
    }
}
