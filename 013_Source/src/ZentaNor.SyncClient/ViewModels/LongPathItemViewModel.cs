/*
 * Drives inline renaming of an item whose full local path is too long, for a subclass that
 * supplies the parent path, the container flag and the count of excess characters. Initialize
 * wires Name changes into trimming, excess-length counting and a shouldRename flag. The UI calls
 * StartEditingLongPathItemName, edits Name, and commits through LongPathItemNameChanged, which
 * renames on the server off the UI thread and writes the result back into LongPathItem.
 * RestoreLongPathItemName and failed renames return Name to previousName, and IDataErrorInfo
 * reports validation for Name and FullName.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Exceptions;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using ZentaNor.SyncClient.Properties;
using ReactiveUI;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using ConstantValues = ZentaNor.SyncClient.Common.ConstantValues;

namespace ZentaNor.SyncClient.ViewModels
{
    public abstract class LongPathItemViewModel : ReactiveObject, IDataErrorInfo, IEquatable<LongPathItemViewModel>
    {
        #region Fields

        private readonly INdSyncClient ndSyncClient;
        private readonly IDialogFactory dialogFactory;

        /// <summary>
        /// Recomputed on every Name change; RenameItem skips the server call unless it is true.
        /// </summary>
        private bool shouldRename;
        /// <summary>
        /// Turned on by the first commit attempt of a changed name that is still too long, so the
        /// length error appears only after the user tries to commit; nothing resets it.
        /// </summary>
        private bool shouldValidateFullItemPathLength;
        private bool isNameChanged;
        /// <summary>
        /// Characters by which the path would exceed the limit after renaming; zero or less means
        /// it fits. It keeps its old value while Name contains invalid file name characters.
        /// </summary>
        private int countOfExcessiveCharactersInFullPath;

        private string name;
        /// <summary>
        /// Name to fall back to on restore or on a failed rename, and the baseline a new name must
        /// differ from before a rename is allowed.
        /// </summary>
        private string previousName;

        private ObservableAsPropertyHelper<bool> isInEditMode;
        private ObservableAsPropertyHelper<bool> isRenamed;

        #endregion

        #region Ctor

        protected LongPathItemViewModel(
            INdSyncClient ndSyncClient,
            INdSyncStorageProvider ndSyncStorageProvider,
            IDialogFactory dialogFactory)
        {
            this.ndSyncClient = ndSyncClient;
            this.dialogFactory = dialogFactory;

            NdSyncStorageProvider = ndSyncStorageProvider;
        }

        #endregion

        #region Properties

        public ReactiveCommand<bool> LongPathItemNameChanged { get; private set; }

        public ReactiveCommand<object> RestoreLongPathItemName { get; private set; }

        public ReactiveCommand<object> StartEditingLongPathItemName { get; private set; }

        public LongPathItem LongPathItem { get; private set; }

        public bool IsInEditMode => isInEditMode.Value;

        public string UserId => LongPathItem?.UserId;

        public string EnvelopeId { get; private set; }

        /// <summary>
        /// Only Name is edited and Extension is appended unchanged; concatenating nulls yields an
        /// empty string, so FullName is never null.
        /// </summary>
        public string FullName => Name + Extension;

        public string Name
        {
            get => name;
            set
            {
                this.RaiseAndSetIfChanged(ref name, value);
                // FullName depends on Name, so bindings to it are notified explicitly.
                this.RaisePropertyChanged(nameof(FullName));
            }
        }

        public string Extension { get; protected set; }

        public bool IsRenamed => isRenamed.Value;

        public abstract string ParentContainerRelativeLocalPath { get; }

        protected INdSyncStorageProvider NdSyncStorageProvider { get; private set; }

        public abstract bool IsRenamingEnabled { get; }

        public abstract bool IsContainer { get; }

        #region Implementation of IDataErrorInfo

        string IDataErrorInfo.Error => null;

        /// <summary>
        /// Both Name and FullName report the error for the whole file name including the extension;
        /// an empty string means valid.
        /// </summary>
        string IDataErrorInfo.this[string columnName] => columnName == nameof(FullName) || columnName == nameof(Name)
            ? ValidateName(FullName)
            : string.Empty;

        #endregion

        #endregion

        /// <summary>
        /// previousName takes whatever Name holds at this point, and the commands and the
        /// IsInEditMode and IsRenamed helpers stay null until this runs.
        /// </summary>
        public virtual void Initialize(LongPathItem longPathItem)
        {
            LongPathItem = longPathItem;
            LongPathItem.ParentContainerRelativePath = ParentContainerRelativeLocalPath;
            EnvelopeId = longPathItem.EnvelopeId;

            previousName = Name;

            // Only the first change is needed to mark the name as edited by the user.
            this.ObservableForProperty(vm => vm.Name)
                .Take(1)
                .Subscribe(_ => isNameChanged = true);

            // Writing the trimmed value raises one extra change when whitespace was removed, and
            // the inner pass then finds nothing to trim. The count is only recomputed for names
            // without invalid characters, so "a:b" leaves the previous count in place.
            this.ObservableForProperty(vm => vm.Name)
                .Do(_ => Name = Name.Trim())
                .Where(_ => !Name.Intersect(Path.GetInvalidFileNameChars()).Any())
                .Select(_ => CountExcessiveCharactersInFullPathAfterRenaming())
                .Subscribe(value => { countOfExcessiveCharactersInFullPath = value; });

            // Subscribed after the count pipeline, so for the same change it reads the freshly
            // computed count; a rename needs a valid, non-blank name that differs from
            // previousName and fits the path limit.
            this.ObservableForProperty(vm => vm.Name)
                .Select(_ => string.IsNullOrWhiteSpace(ValidateName(FullName))
                    && string.IsNullOrWhiteSpace(Name) == false
                    && Name != previousName
                    && countOfExcessiveCharactersInFullPath <= 0)
                .Subscribe(shouldBeRenamed => shouldRename = shouldBeRenamed);

            RestoreLongPathItemName = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => Name = previousName);

            // Records the baseline name; starting again while already editing keeps the original
            // baseline.
            StartEditingLongPathItemName = ReactiveCommand.Create()
                .OnExecuteCompleted(_ => SetPreviousName());

            // Runs RenameItem on the thread pool; the result is true only when the server rename
            // completed, false when shouldRename blocked it.
            LongPathItemNameChanged = ReactiveCommand.CreateAsyncTask(_ => Task.Run(() => RenameItem()));
            // Connection failures are filtered out here; any other failure reverts the name and
            // shows a generic communication error.
            LongPathItemNameChanged.ThrownExceptions
                .Where(ex => !(ex is InternetConnectionException))
                .Subscribe(ex =>
                {
                    Name = previousName;
                    dialogFactory.ShowMessageBox(
                        Resources.CommunicationErrorText,
                        Resources.NdSyncCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error,
                        MessageBoxResult.None,
                        false);
                });

            // Emits once each time a commit starts executing.
            var longPathItemRenamedAttempt = LongPathItemNameChanged.IsExecuting
                .Where(isExecuting => isExecuting);

            // Enables the length error after the first commit attempt of a changed name that is
            // too long.
            longPathItemRenamedAttempt
                .Where(_ => isNameChanged && countOfExcessiveCharactersInFullPath > 0)
                .Take(1)
                .Subscribe(_ => shouldValidateFullItemPathLength = true);

            // Committing a blank name restores the previous one instead.
            longPathItemRenamedAttempt
                .Where(_ => string.IsNullOrWhiteSpace(Name))
                .InvokeCommand(RestoreLongPathItemName);

            // Committing or restoring leaves edit mode; starting an edit enters it.
            isInEditMode = Observable.Merge(
                    longPathItemRenamedAttempt.Select(_ => false),
                    RestoreLongPathItemName.Select(_ => false),
                    StartEditingLongPathItemName.Select(_ => true))
                .ToProperty(this, vm => vm.IsInEditMode);

            // IsRenamed turns true when a commit starts, then takes the command's result, and
            // false on an exception; a commit with an unchanged name goes true, then false.
            isRenamed = Observable.Merge(
                    longPathItemRenamedAttempt,
                    LongPathItemNameChanged,
                    LongPathItemNameChanged.ThrownExceptions.Select(_ => false))
                .ToProperty(this, vm => vm.IsRenamed);
        }

        public abstract int CountExcessiveCharactersInFullPathAfterRenaming();

        /// <summary>
        /// A move counts only when a destination container id is present.
        /// </summary>
        protected bool IsMovePullAction(LongPathItem longPathItem)
            => longPathItem.PullActionType == PullActionType.Move && string.IsNullOrWhiteSpace(longPathItem.DestinationContainerEnvelopeId) == false;

        /// <summary>
        /// Yields null when no container matches the user and destination id.
        /// </summary>
        protected string GetMoveDestinationContainerRelativePath(LongPathItem moveLongPathItem, INdSyncStorage ndSyncStorage)
            => ndSyncStorage.NdContainers.Find(moveLongPathItem.UserId, moveLongPathItem.DestinationContainerEnvelopeId)?.ContainerLocalPath;

        private void SetPreviousName()
        {
            if (IsInEditMode == false && string.IsNullOrWhiteSpace(Name) == false)
            {
                previousName = Name;
            }
        }

        private bool RenameItem()
        {
            if (shouldRename == false)
            {
                return false;
            }

            // Renames by envelope id with the trimmed Name, without the extension; the third
            // argument is the negation of IsContainer.
            var renamedItemInfo = ndSyncClient.RenameItem(EnvelopeId, Name, !IsContainer).ToResultOrException();
            ModifyRenamedLongPathItem(renamedItemInfo);

            return true;
        }

        private void ModifyRenamedLongPathItem(NdDocumentStat renamedItemInfo)
        {
            // A null response sets SyncMod to 0; the local model takes the full name including the
            // extension.
            LongPathItem.SyncMod = renamedItemInfo?.SyncMod ?? 0;
            LongPathItem.Name = FullName;
        }

        /// <summary>
        /// Checks run in order and the first failure wins: invalid characters, reserved names, then
        /// path length once shouldValidateFullItemPathLength is set. It returns an empty string
        /// when valid.
        /// </summary>
        private string ValidateName(string name)
        {
            var errorMessage = string.Empty;

            if (name.Intersect(Path.GetInvalidFileNameChars()).Any())
            {
                errorMessage = Resources.InvalidFileName;
            }
            else if (ConstantValues.ReservedFileNames.IsMatch(name))
            {
                errorMessage = Resources.ReservedFileName;
            }
            else if (shouldValidateFullItemPathLength && countOfExcessiveCharactersInFullPath > 0)
            {
                errorMessage = string.Format(Resources.LongNameValidationErrorFormat, countOfExcessiveCharactersInFullPath);
            }

            return errorMessage;
        }

        #region Comparison Implementation

        /// <summary>
        /// Identity rests on EnvelopeId alone, so two view models over the same item compare equal
        /// and hash alike.
        /// </summary>
        public bool Equals(LongPathItemViewModel other) => other.NullCheck(i => i.EnvelopeId == EnvelopeId, false);

        public override bool Equals(object obj) => Equals(obj as LongPathItemViewModel);

        public override int GetHashCode() => EnvelopeId.GetHashCode();

        #endregion
    }
}
