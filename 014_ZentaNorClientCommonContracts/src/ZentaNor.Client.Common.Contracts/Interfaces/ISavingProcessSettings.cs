/*
 * Read-write flag that allows background saving in Word.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface ISavingProcessSettings
    {
        bool WordAllowBackgroundSaving { get; set; }
    }
}
