/*
 * Empty message class whose type alone is the signal; it carries no data.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Messages
{
  public class GoToNoInternetStateMessage
  {
  }
}
