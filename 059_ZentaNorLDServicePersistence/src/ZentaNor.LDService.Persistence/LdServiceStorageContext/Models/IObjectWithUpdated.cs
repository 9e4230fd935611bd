using System;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    /// <summary>
    /// A record whose UpdatedUtc is set on every save (see LdServiceStorageDbContext.SaveChanges).
    /// </summary>
    public interface IObjectWithUpdated
    {
        DateTime UpdatedUtc { get; set; }
    }
}
