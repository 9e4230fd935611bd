/*
 * Pairs a user id with an already serialized log entry.
 */
using Newtonsoft.Json;

namespace ZentaNor.Client.Common.Contracts.Models
{
  public class SplunkLog
  {
    public string UserId { get; set; }

    public string SerializedLog { get; set; }
  }
}
