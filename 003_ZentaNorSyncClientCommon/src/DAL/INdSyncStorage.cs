/*
 * Entity Framework storage contract that lists every table the sync client uses. These range from
 * sync items and change commands to circuit breaker records, user info and multipart upload
 * entities. It extends IDbContext for generic set and entry access and IDisposable, so each
 * instance obtained must be disposed once its work ends. Changes made through the sets reach the
 * database only when SaveChanges is called.
 */
namespace ZentaNor.SyncClient.Common.DAL
{
    using System;
    using System.Data.Entity;
    using ZentaNor.DocumentUploader.DAL.Models;
    using Models;

    public interface INdSyncStorage : IDisposable, IDbContext
    {
        DbSet<ChangeCommand> ChangeCommands { get; set; }

        DbSet<CheckedOutDocument> CheckedOutDocuments { get; set; }
        
        DbSet<NdContainer> NdContainers { get; set; }
        
        DbSet<NotSyncedItem> NotSyncedItems { get; set; }
        
        DbSet<SyncContainerOperation> SyncContainerOperations { get; set; }
        
        DbSet<SyncInfo> SyncInfos { get; set; }
        
        DbSet<SyncItem> SyncItems { get; set; }
        
        DbSet<RecentlySyncedDocument> RecentlySyncedDocuments { get; set; }
        
        DbSet<CircuitBreakerSuspiciousActivity> SuspiciousActivities { get; set; }
        
        DbSet<CircuitBreakerActivity> CircuitBreakerActivities { get; set; }
        
        DbSet<CircuitBreakerActivityBase> AllCircuitBreakerActivities { get; set; }
        
        DbSet<NdSyncUserInfo> NdSyncUserInfos { get; set; }
        
        DbSet<NdSyncReplica> NdSyncReplicas { get; set; }
        
        DbSet<AuthenticatedUserInfo> AuthenticatedUserInfo { get; set; }
        
        DbSet<UploadEntity> MultipartUploads { get; set; }
        
        DbSet<PartEntity> MultipartUploadParts { get; set; }
        
        int SaveChanges();
    }
}
