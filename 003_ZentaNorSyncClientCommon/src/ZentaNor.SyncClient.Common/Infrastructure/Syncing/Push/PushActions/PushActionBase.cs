/*
 * Common base for push actions. Most item properties are resolved lazily: they prefer the sync
 * record or container a subclass found, and fall back to the PushActionInfo passed to Initialize.
 * Initialize must run before any member that reads ActionInfo. Execute asks the subclass for a
 * strategy and runs it at once.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActions
{
    public abstract class PushActionBase
    {
        public abstract PushActionType Type { get; }

        public virtual string ItemRelativePath
        {
            // Lookup order: the found sync record, then the found container's local path, then the
            // raw path on the action.
            get => this.ItemSyncInfo?.RelativePath
                   ?? this.ItemNdContainer?.ContainerLocalPath
                   ?? this.ActionInfo.ItemRelativePath;

            // Writes to ActionInfo, so the value only shows through the getter while no sync
            // record or container is set.
            protected set => this.ActionInfo.ItemRelativePath = value;
        }

        public virtual string ItemOldRelativePath => this.ActionInfo.ItemOldRelativePath;

        public virtual string ItemPreviousName => this.ActionInfo.ItemPreviousName;

        public virtual SyncItem ItemSyncInfo { get; protected set; }

        public virtual NdContainer ItemNdContainer { get; protected set; }

        public virtual string ParentContainerEnvelopeId => this.ItemSyncInfo?.ParentContainerEnvelopeId ?? this.ItemNdContainer?.ParentContainerEnvelopeId;

        public virtual string UserId => this.ActionInfo.UserId;

        public virtual bool IsItemFile { get => this.ActionInfo.IsItemFile; protected set => this.ActionInfo.IsItemFile = value; }

        public virtual bool IsCircuitBreakerPushAction => false;

        public virtual bool IsMultiThreadingAllowed => false;

        public virtual bool IsApproved => this.ActionInfo.IsApproved;

        protected PushActionInfo ActionInfo { get; private set; }

        public virtual PushActionBase Initialize(PushActionInfo pushActionInfo)
        {
            // Returns the same instance so that callers can chain it.
            this.ActionInfo = pushActionInfo;
            return this;
        }

        public virtual PushActionResult Execute(INdSyncStorage ndSyncStorage, CancellationToken token = default)
        {
            // Strategy resolution can set ItemSyncInfo and IsItemFile as a side effect, before the
            // strategy runs.
            var strategy = this.GetPushActionStrategy(ndSyncStorage);
            return strategy.Execute(token);
        }

        public abstract IPushActionStrategy GetPushActionStrategy(INdSyncStorage ndSyncStorage);
    }
}
