/*
 * One failed job: its id, failure time, job name, exception message and details, plus cabinet and
 * document ids.
 */
using System;

namespace ZentaNor.LDService.Dashboard.Models
{
  public class FailedJobsModel
  {
    public string Id { get; set; }

    public DateTime? Failed { get; set; }

    public string JobName { get; set; }

    public string ExceptionMessage { get; set; }
    
    public string ExceptionDetails { get; set; }

    public string CabinetId { get; set; }

    public string DocumentId { get; set; }
  }
}
