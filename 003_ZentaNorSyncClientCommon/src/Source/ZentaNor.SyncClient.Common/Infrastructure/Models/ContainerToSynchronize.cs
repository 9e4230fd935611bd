// ReSharper disable InconsistentNaming
namespace ZentaNor.SyncClient.Common.Infrastructure.Models
{
  /// <summary>
  /// Represent binding between the user and the container he want to sync
  /// </summary>
  public class ContainerToSynchronize
  {
    public string EnvelopeId { get; set; }
    
    public string UserId { get; set; }
    
    public override bool Equals(object obj)
    {
      if (EnvelopeId == (obj as ContainerToSynchronize)?.EnvelopeId)
      {
        return UserId == (obj as ContainerToSynchronize)?.UserId;
      }
      return false;
    }

    public override int GetHashCode()
    {
      // Sums both hashes, treating null as empty, so objects equal by both ids hash alike.
      return (UserId ?? string.Empty).GetHashCode() + (EnvelopeId ?? string.Empty).GetHashCode();
    }
  }
}
