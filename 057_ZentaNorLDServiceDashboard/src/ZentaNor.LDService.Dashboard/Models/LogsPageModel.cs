/*
 * One log entry with its level, time and message, plus the cabinet and document ids it refers to.
 */
namespace ZentaNor.LDService.Dashboard.Models
{
    public class LogModel
    {
        public long Id { get; set; }
        public string Level { get; set; }
        public System.DateTime Logged { get; set; }
        public string Message { get; set; }

        public string CabinetId { get; set; }
        public string DocumentId { get; set; }
    }
}
