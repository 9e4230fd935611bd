/*
 * Keeps a per-user store of document attachment records and exposes operations to register, look
 * up, list, update and delete them. Every public and private method follows one pattern: it fills
 * a CallInformation, reports entry to a shared trace decorator, does its work inside a freshly
 * resolved IUnitOfWork, reports an exception, and reports exit with its result. The decorator
 * decides whether an exception propagates, so a call whose exception it absorbs returns the
 * default for its type, such as false, null or default(DateTime). Records are looked up by id
 * using the attachment path. Attachment states cross between EchoingFileState and the stored
 * FileState by plain enum casts.
 */
namespace ZentaNor.Client.Dal;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Common.Contracts.Interfaces;
using Common.Contracts.Models;
using Common.Helpers;
using COM.States;
using DecoratorAddin.Decorators;
using Decorators.Contract;
using IoC.Interfaces;
using LiteDB;
using Entities;
using Enums;

public class EchoingAttachmentsDataAdapter : IEchoingAttachmentsDataAdapter
{
    /// <summary>
    /// Each operation resolves its own unit of work from this container, so no database session is
    /// held between calls.
    /// </summary>
    private readonly IInjectionContainer container;
    /// <summary>
    /// Static and lazy, so all instances share one trace decorator, which the default factory
    /// creates on first use.
    /// </summary>
    private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new(
        DecoratorFactories.DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

    public EchoingAttachmentsDataAdapter(IInjectionContainer container) => this.container = container;

    public bool IsNdDocumentAttachmentFileExistsInDatabase(string fileName)
    {
        // The call record is built before OnEntry so the decorator sees this instance, the method
        // and its arguments; the same record is passed to OnException and OnExit.
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { fileName };
        bool result = default;
        try
        {
            // OnEntry runs inside the try, so an exception the decorator throws here also goes
            // through OnException.
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // A match is made on the stored LocalFileName only, regardless of user, document
                // or state.
                result = unitOfWork.DocumentAttachmentEchoInfoRepository.Any(i => i.LocalFileName == fileName);
            }
        }
        catch (Exception ex)
        {
            // The exception is rethrown only when the decorator returns false; otherwise execution
            // falls through to OnExit with result still false.
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    /// <summary>
    /// Creates a new attachment record and returns it converted to the DTO.
    /// </summary>
    public DocumentAttachmentEchoInfo RegisterDocumentAttachment(string userId, string documentId, string filePath,
        string attachmentName, string attachmentExtension, string attachmentDescription, string type,
        DateTime? attachmentCreationDate, EchoingFileState attachmentState, bool isEcho)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { userId, documentId, filePath, attachmentName, attachmentExtension, attachmentDescription, type, attachmentCreationDate, attachmentState, isEcho };
        DocumentAttachmentEchoInfo result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                // These checks run inside the try, so a failed guard is handled by OnException
                // like any other error. filePath and attachmentDescription are not checked.
                Guard.NotNullOrEmpty(() => documentId, documentId);
                Guard.NotNullOrEmpty(() => userId, userId);
                Guard.NotNullOrEmpty(() => attachmentName, attachmentName);
                Guard.NotNullOrEmpty(() => attachmentExtension, attachmentExtension);
                Guard.NotNullOrEmpty(() => type, type);

                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // A missing creation date is stored as default(DateTime).Ticks, which is 0. A new
                // record always starts with SaveStatus.Locked and with the last-used time set to
                // now in UTC ticks. The state is a direct enum cast, so EchoingFileState and
                // FileState must share numeric values.
                var entity = new DocumentAttachmentEchoInfoEntity
                {
                    LocalFileName = filePath,
                    UserId = userId,
                    DocumentId = documentId,
                    CreatedUtcTicks = attachmentCreationDate?.Ticks ?? default(DateTime).Ticks,
                    LaseUsedUtcTicks = DateTime.UtcNow.Ticks,
                    Name = attachmentName,
                    Extension = attachmentExtension,
                    Description = attachmentDescription,
                    SaveStatus = SaveStatus.Locked,
                    Type = type,
                    IsEcho = isEcho,
                    StateValue = (FileState)attachmentState
                };
                // The DTO is built from the local entity after the insert, not read back from the
                // database.
                unitOfWork.DocumentAttachmentEchoInfoRepository.Insert(entity);
                result = GetDocumentAttachmentEchoInfoDto(entity);
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    public void DeleteDocumentAttachment(string documentAttachmentPath)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // Deletes by id using the path as the key.
                unitOfWork.DocumentAttachmentEchoInfoRepository.Delete(new BsonValue(documentAttachmentPath));
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    public void UpdateAttachmentSaveState(string documentAttachmentPath, SaveStatus saveStatus)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, saveStatus };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            // Passes only the save status, so the backup file name is left unchanged; the helper
            // may also remap the record's state.
            UpdateDocumentAttachmentState(documentAttachmentPath, saveStatus);
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    public void UpdateAttachmentBackupData(string documentAttachmentPath, string backupFilePath)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, backupFilePath };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            // Passes only the backup path via a named argument, so saveStatus stays null and
            // neither the save status nor the state changes.
            UpdateDocumentAttachmentState(documentAttachmentPath, backupFilePath: backupFilePath);
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    public void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, attachmentState };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // When no record has this path as its id, the method does nothing and raises no
                // error. The same holds for the other single-field update methods.
                var info = unitOfWork.DocumentAttachmentEchoInfoRepository.GetById(new BsonValue(documentAttachmentPath));
                if (info != null)
                {
                    // Same cast as at registration; the two enums are assumed to share numeric
                    // values.
                    info.StateValue = (FileState)attachmentState;
                    unitOfWork.DocumentAttachmentEchoInfoRepository.Update(info);
                }
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    public void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, attachmentLastUsedDate };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                var info = unitOfWork.DocumentAttachmentEchoInfoRepository.GetById(new BsonValue(documentAttachmentPath));
                if (info != null)
                {
                    // The value is stored as given, with no conversion, so the caller must pass
                    // UTC ticks to match what registration writes.
                    info.LaseUsedUtcTicks = attachmentLastUsedDate;
                    unitOfWork.DocumentAttachmentEchoInfoRepository.Update(info);
                }
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    public void UpdateAttachmentCreationDate(string documentAttachmentPath, long attachmentCreationDate)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, attachmentCreationDate };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                var info = unitOfWork.DocumentAttachmentEchoInfoRepository.GetById(new BsonValue(documentAttachmentPath));
                if (info != null)
                {
                    // Stored as given; callers are expected to pass ticks in the same form
                    // registration uses.
                    info.CreatedUtcTicks = attachmentCreationDate;
                    unitOfWork.DocumentAttachmentEchoInfoRepository.Update(info);
                }
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    public DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath };
        DocumentAttachmentEchoInfo result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // Returns null when no record has this path as its id.
                var info = unitOfWork.DocumentAttachmentEchoInfoRepository.GetById(new BsonValue(documentAttachmentPath));
                if (info != null)
                {
                    result = GetDocumentAttachmentEchoInfoDto(info);
                }
                else
                {
                    result = null;
                }
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    public DocumentAttachmentEchoInfo ReadDocumentAttachment(string userId, string documentId, string attachmentName,
        string attachmentExtension, string attachmentDescription, string type)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { userId, documentId, attachmentName, attachmentExtension, attachmentDescription, type };
        DocumentAttachmentEchoInfo result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                // ReadAttachments resolves and disposes its own unit of work, separate from this
                // one.
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // Every field is compared exactly, so a null description matches only records
                // whose stored description is also null. When several records match, the first one
                // the repository returns is used; when none match, the result is null.
                result = ReadAttachments(info => info.UserId == userId && info.DocumentId == documentId &&
                                               info.Name == attachmentName && info.Extension == attachmentExtension &&
                                               info.Description == attachmentDescription &&
                                               info.Type == type
                    ).FirstOrDefault();
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    /// <summary>
    /// Returns records that are idle, with state None, and whose last use is before one of two
    /// cutoffs. Which cutoff applies depends on the record's IsEcho flag.
    /// </summary>
    public IEnumerable<DocumentAttachmentEchoInfo> ReadExpiredDocumentAttachments(string userId, DateTime notEchoAttachmentsExpiredDate, DateTime echoAttachmentsExpiredDate)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { userId, notEchoAttachmentsExpiredDate, echoAttachmentsExpiredDate };
        IEnumerable<DocumentAttachmentEchoInfo> result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            // The cutoffs are converted to UTC ticks so they compare with LaseUsedUtcTicks.
            // DateTime.ToUniversalTime treats an Unspecified-kind value as local time.
            var notEchoAttachmentsUtcTicks = notEchoAttachmentsExpiredDate.ToUniversalTime().Ticks;
            var echoAttachmentsUtcTicks = echoAttachmentsExpiredDate.ToUniversalTime().Ticks;
            // A record with IsEcho null or true uses the echo cutoff, and one with IsEcho false
            // uses the other. Example: last used at 100 ticks, echo cutoff 150, not-echo cutoff
            // 90. With IsEcho null, 100 < 150, so the record is returned. With IsEcho false, 100 <
            // 90 fails, so it is not returned.
            result = ReadAttachments(info => info.UserId == userId &&
                                           info.LaseUsedUtcTicks < (!info.IsEcho.HasValue || info.IsEcho.Value
                                               ? echoAttachmentsUtcTicks
                                               : notEchoAttachmentsUtcTicks) &&
                                           info.StateValue == FileState.None);
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    /// <summary>
    /// Lists a user's records whose state is in the given set.
    /// </summary>
    public IEnumerable<DocumentAttachmentEchoInfo> ReadAllAttachments(string userId, params EchoingFileState[] states)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { userId, states };
        IEnumerable<DocumentAttachmentEchoInfo> result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            // Each stored FileState is cast back to EchoingFileState before the membership test.
            // An empty states array matches nothing.
            result = ReadAttachments(info => info.UserId == userId && states.Contains((EchoingFileState)info.StateValue));
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    /// <summary>
    /// Finds the earliest last-used time among the user's records in state None and returns it in
    /// local time.
    /// </summary>
    public DateTime GetMinDocumentAttachmentLastUsedDate(string userId)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { userId };
        DateTime result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // Projecting to long? makes Min return null on an empty set instead of throwing.
                var utcTicks = unitOfWork.DocumentAttachmentEchoInfoRepository.Get(info => info.UserId == userId && info.StateValue == FileState.None).Min(info => (long?)info.LaseUsedUtcTicks);

                // With no matching record the result is DateTime.MaxValue. Otherwise the stored
                // ticks are read as UTC and converted to local time. For example, ticks for 10:00
                // UTC become 12:00 on a UTC+2 machine.
                result = utcTicks.HasValue ? new DateTime(utcTicks.Value, DateTimeKind.Utc).ToLocalTime() : DateTime.MaxValue;
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    public void UpdateAttachmentIsEchoState(string documentAttachmentPath, bool isEcho)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, isEcho };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                var info = unitOfWork.DocumentAttachmentEchoInfoRepository.GetById(new BsonValue(documentAttachmentPath));
                if (info != null)
                {
                    // Changing this flag moves the record between the two expiry cutoffs used by
                    // ReadExpiredDocumentAttachments.
                    info.IsEcho = isEcho;
                    unitOfWork.DocumentAttachmentEchoInfoRepository.Update(info);
                }
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    /// <summary>
    /// Copies entity fields one to one into the DTO. The stored FileState becomes AttachmentState
    /// and Type becomes AttachmentType.
    /// </summary>
    private DocumentAttachmentEchoInfo GetDocumentAttachmentEchoInfoDto(DocumentAttachmentEchoInfoEntity documentAttachmentEchoInfoEntity)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentEchoInfoEntity };
        DocumentAttachmentEchoInfo result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            // The null check sits inside the try, so if the decorator absorbs the failure the
            // method returns null.
            Guard.ArgumentNotNull(documentAttachmentEchoInfoEntity, nameof(documentAttachmentEchoInfoEntity));

            result = new DocumentAttachmentEchoInfo
            {
                LocalFileName = documentAttachmentEchoInfoEntity.LocalFileName,
                UserId = documentAttachmentEchoInfoEntity.UserId,
                DocumentId = documentAttachmentEchoInfoEntity.DocumentId,
                Name = documentAttachmentEchoInfoEntity.Name,
                Extension = documentAttachmentEchoInfoEntity.Extension,
                Description = documentAttachmentEchoInfoEntity.Description,
                CreatedUtcTicks = documentAttachmentEchoInfoEntity.CreatedUtcTicks,
                LaseUsedUtcTicks = documentAttachmentEchoInfoEntity.LaseUsedUtcTicks,
                SaveStatus = documentAttachmentEchoInfoEntity.SaveStatus,
                BackupFileName = documentAttachmentEchoInfoEntity.BackupFileName,
                AttachmentState = (EchoingFileState)documentAttachmentEchoInfoEntity.StateValue,
                IsEcho = documentAttachmentEchoInfoEntity.IsEcho,
                AttachmentType = documentAttachmentEchoInfoEntity.Type
            };
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }

    /// <summary>
    /// A shared helper for the save-status and backup-path updates. A null argument keeps the
    /// stored value for that field.
    /// </summary>
    private void UpdateDocumentAttachmentState(string documentAttachmentPath, SaveStatus? saveStatus = null, string backupFilePath = null)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { documentAttachmentPath, saveStatus, backupFilePath };
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                var info = unitOfWork.DocumentAttachmentEchoInfoRepository.GetById(new BsonValue(documentAttachmentPath));
                if (info != null)
                {
                    // With a null argument, the null-coalescing keeps the current value, so one
                    // call can change either field or both.
                    info.SaveStatus = saveStatus ?? info.SaveStatus;
                    info.BackupFileName = backupFilePath ?? info.BackupFileName;
                    // The state is remapped only when a save status was given and the record is
                    // not in state None, so a record in None stays there. Example: SaveStatus.True
                    // on a record in View changes it to Update. The same call on a record in None
                    // changes only SaveStatus.
                    if (saveStatus.HasValue && info.StateValue != FileState.None)
                    {
                        // False and View map to View, and True and Reset map to Update. Any other
                        // status, such as Locked, maps to None.
                        info.StateValue = saveStatus switch
                        {
                            SaveStatus.False => FileState.View,
                            SaveStatus.View => FileState.View,
                            SaveStatus.True => FileState.Update,
                            SaveStatus.Reset => FileState.Update,
                            _ => FileState.None,
                        };
                    }
                    // Upsert is used here, while the other update methods call Update.
                    unitOfWork.DocumentAttachmentEchoInfoRepository.Upsert(info);
                }
            }
        }
        catch (Exception ex)
        {
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, null);
    }

    /// <summary>
    /// Runs the filter through the repository and returns the matches converted to DTOs.
    /// </summary>
    private IEnumerable<DocumentAttachmentEchoInfo> ReadAttachments(Expression<Func<DocumentAttachmentEchoInfoEntity, bool>> filter = null)
    {
        var __decoratorTemp = new CallInformation();
        __decoratorTemp.Instance = this;
        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
        __decoratorTemp.MethodArguments = new object[] { filter };
        IEnumerable<DocumentAttachmentEchoInfo> result = default;
        try
        {
            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
            {
                using var unitOfWork = container.Resolve<IUnitOfWork>();

                // ToList forces the query and the conversion to finish while the unit of work is
                // still open. A deferred sequence would be enumerated after the using block has
                // disposed it.
                result = unitOfWork.DocumentAttachmentEchoInfoRepository.Get(filter)
                    .Select(infoEntity =>
                    {
                        // Each item conversion gets its own trace record, separate from the outer
                        // call's record. If an item's failure is absorbed, a null is placed in the
                        // list for that item.
                        var __decoratorTemp = new CallInformation();
                        __decoratorTemp.Instance = this;
                        __decoratorTemp.Method = MethodBase.GetCurrentMethod();
                        __decoratorTemp.MethodArguments = new object[] { infoEntity };
                        DocumentAttachmentEchoInfo itemResult = default;
                        try
                        {
                            ITraceLogCallDecorator.Value.OnEntry(__decoratorTemp);
                            // The converter also traces itself, so each item produces two nested
                            // entry and exit pairs.
                            itemResult = GetDocumentAttachmentEchoInfoDto(infoEntity);
                        }
                        catch (Exception ex)
                        {
                            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                                throw;
                        }
                        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, itemResult);
                        return itemResult;
                    }).ToList();
            }
        }
        catch (Exception ex)
        {
            // When the decorator absorbs an exception from the query, result stays null rather
            // than becoming an empty list.
            if (!ITraceLogCallDecorator.Value.OnException(__decoratorTemp, ex))
                throw;
        }
        ITraceLogCallDecorator.Value.OnExit(__decoratorTemp, result);
        return result;
    }
}
