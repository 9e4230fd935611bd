/*
 * Reads and writes a per-user open/closed flag for cabinet tree nodes, keyed by the current user's
 * id and a cabinet id. Each method resolves a fresh unit of work from the container for every
 * call, disposes it at the end, and fetches the user id from the user adapter inside that scope.
 * Every call reports entry, any exception and exit to one shared trace decorator.
 */
using System;
using DecoratorAddin.Decorators;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.IoC.Interfaces;
using System.Reflection;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;

namespace ZentaNor.Client.Dal
{
    public class CabinetTreeStateAdapter : ICabinetTreeStateAdapter
    {
        private readonly IInjectionContainer container;
        private readonly IUserAdapter userAdapter;
        /// <summary>
        /// Created on first use and shared by all instances. OnException's return value decides
        /// whether a caught exception is rethrown or swallowed.
        /// </summary>
        private static Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator = new Lazy<ITraceLogCallDecorator>(DefaultFactory.GetDecorator<ITraceLogCallDecorator>);


        public CabinetTreeStateAdapter(IInjectionContainer container, IUserAdapter userAdapter)
        {
            this.container = container;
            this.userAdapter = userAdapter;
        }

        /// <summary>
        /// With no stored row for this user and cabinet, the state falls back by item type: a
        /// Cabinet gets false and any other StorageItemType gets true. If the decorator swallows an
        /// exception, OnExit still runs and the method returns false, the default of result.
        /// </summary>
        public bool GetOpenState(string cabinetId, StorageItemType itemType)
        {
            bool result = default;
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { cabinetId, itemType }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                using (var uow = container.Resolve<IUnitOfWork>())
                {
                    // Result blocks this thread until the user id task completes.
                    var userId = userAdapter.GetCurrentUserId().Result;
                    var state = uow.CabinetsTreeStateRepository
                        .GetFirstOrDefault(x => x.UserId == userId && x.CabinetId == cabinetId)
                        ?.State;

                    var defaultValue = itemType != StorageItemType.Cabinet;
                    result = state ?? defaultValue;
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

        public void UpdateCabinetState(string cabinetId, bool state)
        {
            CallInformation callInformation = new CallInformation
            {
                Instance = this,
                Method = MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { cabinetId, state }
            };
            try
            {
                ITraceLogCallDecorator.Value.OnEntry(callInformation);

                // Rejects a null or empty cabinet id before any database work. The guard's
                // exception goes through the same catch and decorator path.
                Guard.NotNullOrEmpty(() => cabinetId, cabinetId);

                using (var uow = container.Resolve<IUnitOfWork>())
                {
                    var userId = userAdapter.GetCurrentUserId().Result;
                    var entityForSaving = new CabinetTreeStateEntity()
                    {
                        UserId = userId,
                        CabinetId = cabinetId,
                        State = state,
                    };

                    // When a row already matches this user and cabinet, the callback copies its Id
                    // onto the new entity, so the saved entity carries that row's identity.
                    uow.CabinetsTreeStateRepository.Upsert(entityForSaving,
                        i => i.UserId == userId && i.CabinetId == cabinetId, existingEntity =>
                        {
                            entityForSaving.Id = existingEntity.Id;
                        });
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
