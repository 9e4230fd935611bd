/*
 * Stores three kinds of client-side records through a unit of work resolved from the injection
 * container: task queue entries keyed by document and user, extensibility titles keyed by client
 * id, and save-as outcomes keyed by file path. Each method opens its own unit of work and disposes
 * it before returning. Each also reports entry, exceptions and exit to a shared trace decorator,
 * whose OnException result decides whether to rethrow. Two per-instance locks serialize changes:
 * one covers task queue add and delete, the other covers title saves. Save-as records are read and
 * written without a lock.
 */
#pragma warning disable IDE1006 // Naming Styles

using System;
using System.Linq;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.IoC.Interfaces;
using System.Reflection;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.Dal
{
    public class ExtensibilityDataAdapter : IExtensibilityDataAdapter
    {
        private readonly IInjectionContainer injectionContainer;
        /// <summary>
        /// Built lazily once for the type and shared across all instances.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);

        // Object to sync save data
        private readonly object saveExtensibilityTitleLocker = new object();
        /// <summary>
        /// Held by both AddTaskQueueItem and DeleteTaskQueueItem, so on one instance an existence
        /// check and insert never interleave with a delete.
        /// </summary>
        private readonly object changeTaskQueueItemslocker = new object();

        public ExtensibilityDataAdapter(IInjectionContainer injectionContainer)
        {
            this.injectionContainer = injectionContainer;
        }

        /// <summary>
        /// Adds an Add-type queue entry only if none exists yet for this document and user. A
        /// second call for the same pair leaves the first entry unchanged, including its client id
        /// and secret.
        /// </summary>
        public void AddTaskQueueItem(string docId, string userId, string clientId, string clientSecret, bool setIsOfficialOnUpload)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docId, userId, clientId, clientSecret == null ? null : "***", setIsOfficialOnUpload }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // All four values must be non-null and non-empty. A failing guard throws before
                // any unit of work is created.
                Guard.NotNullOrEmpty(() => docId, docId);
                Guard.NotNullOrEmpty(() => userId, userId);
                Guard.NotNullOrEmpty(() => clientId, clientId);
                Guard.NotNullOrEmpty(() => clientSecret, clientSecret);

                using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                {
                    // The lock makes the Any check and the Insert one step within this instance.
                    // Without it, two concurrent calls could both see no row and both insert.
                    lock (changeTaskQueueItemslocker)
                    {
                        if (!uow.TaskQueueRepository.Any(x => x.DocumentId == docId && x.UserId == userId))
                        {
                            uow.TaskQueueRepository.Insert(new TaskQueueEntity()
                            {
                                UserId = userId,
                                ClientId = clientId,
                                ClientSecret = clientSecret,
                                DocumentId = docId,
                                OperationType = TaskQueueType.Add,
                                SetIsOfficialOnUpload = setIsOfficialOnUpload,
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // If OnException returns true, the exception is swallowed and OnExit still runs,
                // so the caller sees a normal return.
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public TaskQueueInfo GetTaskQueue(string docId, string userId)
        {
            TaskQueueInfo result = default;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docId, userId }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                {
                    // Maps the first entry for this document and user through NullCheck into a
                    // TaskQueueInfo. OperationType is not copied into the result.
                    result = uow.TaskQueueRepository
                        .GetFirstOrDefault(i => i.DocumentId == docId && i.UserId == userId)
                        .NullCheck(x => new TaskQueueInfo()
                        {
                            DocumentId = x.DocumentId,
                            ClientId = x.ClientId,
                            ClientSecret = x.ClientSecret,
                            UserId = x.UserId,
                            SetIsOfficialOnUpload = x.SetIsOfficialOnUpload
                        });
                }
            }
            catch (Exception ex)
            {
                // When the exception is swallowed, the method returns result as it stood, which is
                // its default if the failure came before the assignment.
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        public void DeleteTaskQueueItem(string docId, string userId)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { docId, userId }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                {
                    lock (changeTaskQueueItemslocker)
                    {
                        // Removes every entry matching the pair, not only the first one.
                        uow.TaskQueueRepository.DeleteMany(x => x.DocumentId == docId && x.UserId == userId);
                    }
                }
            }
            catch (Exception ex)
            {
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void SaveExtensibilityTitle(string clientId, string title)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { clientId, title }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                Guard.NotNullOrEmpty(() => clientId, clientId);
                Guard.NotNullOrEmpty(() => title, title);

                // Unlike the task queue methods, this lock also covers resolving and disposing the
                // unit of work. Concurrent title saves on one instance therefore run one at a time
                // from start to finish.
                lock (saveExtensibilityTitleLocker)
                {
                    using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                    {
                        // Unlike the cabinet-state upsert, no match predicate or callback is
                        // passed here, and the entity carries only ClientId and Title.
                        uow.ExtensibilityInfoRepository.Upsert(new ExtensibilityInfoEntity()
                        {
                            ClientId = clientId,
                            Title = title
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public ExtensibilitySaveAsOperationResult GetExtensibilitySaveAsResult(string filePath)
        {
            ExtensibilitySaveAsOperationResult result = default;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                {
                    // The file path is the record's id. The same key is used as FileName on insert
                    // and as the id on delete.
                    var entity = uow.ExtensibilitySaveAsOperationResulRepository.GetById(filePath);

                    // A missing record yields null rather than an empty object, so callers can
                    // tell "nothing recorded" from a record whose flags are all false.
                    result = entity == null
                        ? null
                        : (new ExtensibilitySaveAsOperationResult()
                        {
                            IsNew = entity.IsNew,
                            OverwriteConfirmationResult = entity.OverwriteConfirmationResult,
                            IsNewVersion = entity.IsNewVersion,
                            OriginalDocumentOfficialVersion = entity.OriginalDocumentOfficialVersion,
                            IsNewCopy = entity.IsNewCopy,
                            IsOfficial = entity.IsOfficial,
                        });
                }
            }
            catch (Exception ex)
            {
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, result);
            return result;
        }

        /// <summary>
        /// Records a save-as outcome for a file path only when none is stored yet. An existing
        /// record is kept as it is, so a later call with different flags has no effect until
        /// RemoveExtensibilitySaveAsResultForDocument clears it.
        /// </summary>
        public void AddExtensibilitySaveAsResultForDocument(string filePath, bool isNew, bool isNewVersion, bool isNewCopy, int? originalDocumentOfficialVersion, OverwriteConfirmationResult? overwriteConfirmationResult, bool isOfficial)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath, isNew, isNewVersion, isNewCopy, originalDocumentOfficialVersion, overwriteConfirmationResult, isOfficial }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                {
                    var entity = uow.ExtensibilitySaveAsOperationResulRepository.GetById(filePath);

                    if (entity == null)
                    {
                        // The lookup and this insert are not under a lock, unlike the task queue
                        // path.
                        uow.ExtensibilitySaveAsOperationResulRepository.Insert(new ExtensibilitySaveAsOperationResultEntity()
                        {
                            FileName = filePath,
                            IsNew = isNew,
                            IsNewVersion = isNewVersion,
                            IsNewCopy = isNewCopy,
                            OriginalDocumentOfficialVersion = originalDocumentOfficialVersion,
                            OverwriteConfirmationResult = overwriteConfirmationResult == null ? (int?)null : (int)overwriteConfirmationResult,
                            IsOfficial = isOfficial,
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }

        public void RemoveExtensibilitySaveAsResultForDocument(string filePath)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { filePath }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                using (var uow = injectionContainer.Resolve<IUnitOfWork>())
                {
                    // Deletes by the same file-path id that GetById reads in the two methods
                    // above.
                    uow.ExtensibilitySaveAsOperationResulRepository.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                var ret = ITraceLogCallDecorator.Value.OnException(callInformation, ex);
                if (!ret)
                    throw;
            }

            ITraceLogCallDecorator.Value.OnExit(callInformation, null);
        }
    }
}
