/*
 * Members shared by the session and file-entry entities: Guid key, owning user, error list,
 * attempt count, update time.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public interface IEntity
    {
        Guid Id { get; set; }
        string UserId { get; set; }
        IList<ImportError> Errors { get; }
        int Attempt { get; set; }
        DateTime UpdatedUtc { get; set; }
    }
}
