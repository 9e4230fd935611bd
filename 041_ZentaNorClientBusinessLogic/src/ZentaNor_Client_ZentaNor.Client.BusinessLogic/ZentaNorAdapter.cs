/*
 * Adapts the service's V2 home page, favorites and storage location calls, plus a V1 user group
 * call, into client-side results. Most public methods get a cancellation token tied to an optional
 * operation id, call the REST facade, and map the response through ContinueWith into client models
 * or lists. Where a clearCache flag is offered, the cached entry for the same call is invalidated
 * before the request is made. A private helper picks a service region for a document, first from
 * its official version and otherwise from host settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators;
using ZentaNor.Decorators.Caching;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Controllers;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Enums.V2;
using V2 = ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.BusinessLogic
{
    public partial class ZentaNorAdapter : IZentaNorAdapter, ICacheControl
    {
        #region Public Methods and Operators

        public OperationResult<HomePageLayout> GetHomePageLayout(string userId, string operationId = null, bool clearCache = false)
        {
            if (clearCache)
            {
                // The lambda repeats the Layout call with the same userId and a default token,
                // which names the cached entry to drop.
                cacheManager.InvalidateCacheDataForMethod<OperationResult<V2.HomePageLayoutResponse>>(() => restApiFacade.V2.HomePage.Layout(userId, default(CancellationToken)));
            }

            var token = ObtainCancellationToken(operationId);
            // The response is copied level by level: columns, then each column's sections, then
            // each section's items, keeping only EnvId per item. Every level is turned into a
            // List.
            return restApiFacade.V2.HomePage.Layout(userId, token).ContinueWith(result => new HomePageLayout {
                Columns = result.Columns
                    .Select(x => new HomeColumn {
                        Number = x.Number,
                        Sections = x.Sections
                            .Select(section => new HomeSection {
                                Column = section.Column,
                                Hidden = section.Hidden,
                                Id = section.Id,
                                ItemsTotalCount = section.ItemsTotalCount,
                                Name = section.Name,
                                Items = section.Items
                                    .Select(item => new HomeItem {
                                        EnvId = item.EnvId
                                    }).ToList()
                            }).ToList()
                    }).ToList()
            });
        }

        public OperationResult<HomePageSectionInfo> GetHomePageSectionInfo(string userId, string sectionName, string operationId = null, List<OptionalAttributes> optionalAttributes = null, bool clearCache = false)
        {
            if (clearCache)
            {
                cacheManager.InvalidateCacheDataForMethod<OperationResult<V2.HomePageSectionInfoResponse>>(() => restApiFacade.V2.HomePage.SectionInfo(userId, sectionName, optionalAttributes, default(CancellationToken)));
            }

            var token = ObtainCancellationToken(operationId);
            // The null-conditional means a response without items yields null Items rather than
            // throwing. Each item is passed through documentConverter.
            return restApiFacade.V2.HomePage.SectionInfo(userId, sectionName, optionalAttributes, token).ContinueWith(result => new HomePageSectionInfo {
                Id = result.Id,
                Name = result.Name,
                Column = result.Column,
                Hidden = result.Hidden,
                Items = result.Items?.Select(item => documentConverter.Convert(item)).ToList()
            });
        }

        public OperationResult AddFavorites(
            string envelopeId,
            string userId = null,
            string category = null,
            string insertAfter = null,
            int? insertAt = null,
            string operationId = null)
        {
            var token = ObtainCancellationToken(operationId);
            // Adding and removing share PostFavorites and differ only in the action string. Here
            // the position arguments are passed in order, with null in the slot before the token.
            return restApiFacade.V2.User.PostFavorites("add", envelopeId, userId, category, insertAfter, insertAt, null, token);
        }

        public OperationResult RemoveFavorites(string envelopeId, string userId = null, string operationId = null)
        {
            var token = ObtainCancellationToken(operationId);
            // Only the envelope, user and token are given, so category and position parameters
            // keep their defaults.
            return restApiFacade.V2.User.PostFavorites("remove", envelopeId, userId, token: token);
        }

        public OperationResult<List<V2.FlexStoreLocationInfo>> GetFlexStoreLocations(string repositoryId, string operationId = null)
        {
            var token = ObtainCancellationToken(operationId);
            return restApiFacade.V2.Admin.GetFlexStoreLocations(repositoryId, token).ContinueWith(result => result.ToList());
        }
        /// <summary>
        /// No operation id or cancellation token is used here, and the call goes to the V1 user
        /// endpoint.
        /// </summary>
        public OperationResult<List<string>> GetUserGroups() {
            return restApiFacade.V1.User.GetUserGroups().ContinueWith(i => i.ToList());
        }        

        #region Private Methods

        /// <summary>
        /// A non-blank FlexStoreId on the first official version is returned as is. Otherwise the
        /// membership repository whose Guid matches the document's first repository location is
        /// checked. Only if it has the FlexStores flag is the host's ServiceRegion returned; else
        /// the blank value comes back unchanged.
        /// </summary>
        private string ObtainServiceRegion(V2.DocumentModel result)
        {
            var serviceRegion = result.Versions.Versions.FirstOrDefault(i => i.Official).FlexStoreId;
            if (string.IsNullOrWhiteSpace(serviceRegion))
            {
                var repository = GetMembership().Result?.Repositories.FirstOrDefault(repo =>
                    repo.Guid.Equals(result.Locations.Repositories.FirstOrDefault().Guid));
                // Comparing with true treats a missing membership or unmatched repository as
                // false.
                if (repository?.Options.HasFlag(RepositoryOptions.FlexStores) == true)
                {
                    serviceRegion = hostSettingsProvider.GetCurrentSettings().ServiceRegion;
                }
            }

            return serviceRegion;
        }

        #endregion Private Methods
        #endregion Public Methods and Operators
    }
}
