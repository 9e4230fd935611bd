/*
 * Five states numbered 0 to 4. Every other name is an alias of one of them and carries the same
 * Description, so display text depends only on the value. For example, Idle and NotStarted both
 * show "Scheduled".
 */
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
        CredentialsRemoved,

        [Description("Scheduled")]
        NotStarted = Scheduled,

        [Description("Scheduled")]
        Idle = Scheduled,

        [Description("Running")]
        InProcess = Running,

        [Description("Paused")]
        Protected = Paused,

        [Description("Credentials Removed")]
        Removing = CredentialsRemoved,

        [Description("Credentials Removed")]
        CabinetIsRemoved = CredentialsRemoved
    }
}
