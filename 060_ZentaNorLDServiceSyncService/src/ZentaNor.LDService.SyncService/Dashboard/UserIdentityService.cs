/*
 * Reads and maintains service user entries, each an individual or a group identity carrying a list
 * of claims, and derives the claims of a principal from them. Every method opens its own storage
 * context and finishes its database work before that context is disposed.
 */
namespace ZentaNor.LDService.SyncService.Dashboard
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;
    using Common.Annotations;
    using Common.Security;
    using EnsureThat;
    using Infrastructure.Interfaces;
    using LDService.Dashboard;
    using LDService.Dashboard.Models;
    using LDService.Dashboard.Services;
    using LDService.Persistence.LdServiceStorageContext.Models;

    public class UserIdentityService : IUserIdentityService
    {
        private readonly IStorageContextFactory _storageContextFactory;

        public UserIdentityService([NotNull] IStorageContextFactory storageContextFactory)
        {
            EnsureArg.IsNotNull(storageContextFactory);

            _storageContextFactory = storageContextFactory;
        }

        /// <summary>
        /// Merges the claims stored under the principal's own name with the claims of every group
        /// entry the principal is in role for, without duplicates. Example: a user entry with [A],
        /// a group G1 with [A, B] that the principal belongs to, and a group G2 with [C] that it
        /// does not, give A and B.
        /// </summary>
        public IEnumerable<string> GetPrincipalClaims([NotNull] IPrincipal principal)
        {
            EnsureArg.IsNotNull(principal);
            ServiceUser principalServiceUser;
            List<ServiceUser> roleUsers;
            using (var storageContext = _storageContextFactory.GetStorageContext())
            {
                principalServiceUser = storageContext.ServiceUsers
                                                     .FirstOrDefault(id => id.Name == principal.Identity.Name);
                // All group entries are loaded into memory because IsInRole is a call on the
                // principal that the database query cannot evaluate.
                roleUsers = storageContext.ServiceUsers
                                                  .Where(gr => gr.IdentityType == IdentityTypes.Group)
                                                  .ToList();
            }

            var claims = new List<string>();
            if (principalServiceUser != null && principalServiceUser.ClaimsList.Any())
            {
                claims.AddRange(principalServiceUser.ClaimsList);
            }

            var groupClaims = roleUsers.Where(gc => principal.IsInRole(gc.Name))
                                       .SelectMany(el => el.ClaimsList);
            claims.AddRange(groupClaims);

            return claims.Distinct();
        }

        public IList<ServiceUserModel> GetServiceUsers()
        {
            using (var db = _storageContextFactory.GetStorageContext())
            {
                return db.ServiceUsers.Select(ModelsExtensions.ToDashboardModel).ToList();
            }
        }

        /// <summary>
        /// Adds a service user unless an equal one already exists, in which case the stored entry's
        /// model is returned and nothing is inserted. All users are loaded because AreEqual is
        /// evaluated in memory.
        /// </summary>
        public ServiceUserModel AddServiceUser(string name, IdentityTypes identityType, List<string> claimsList)
        {
            var user = new ServiceUser
            {
                Name = name,
                IdentityType = identityType,
                ClaimsList = new UserClaimsList(claimsList),
            };

            using (var db = _storageContextFactory.GetStorageContext())
            {
                var existsInDb = db.ServiceUsers.ToList()
                                   .FirstOrDefault(dbServiceUser => user.AreEqual(dbServiceUser));
                if (existsInDb != null)
                {
                    return existsInDb.ToDashboardModel();
                }

                db.ServiceUsers.Add(user);
                db.SaveChanges();
            }

            return user.ToDashboardModel();
        }

        /// <summary>
        /// Returns null when the id is unknown. Otherwise the model is built before deletion so it
        /// can still be returned afterwards.
        /// </summary>
        public ServiceUserModel RemoveServiceUser(int id)
        {
            ServiceUserModel removed;
            using (var db = this._storageContextFactory.GetStorageContext())
            {
                var serviceUser = db.ServiceUsers.Find(id);
                if (serviceUser == null)
                {
                    return null;
                }

                removed = serviceUser.ToDashboardModel();
                db.ServiceUsers.Remove(serviceUser);
                db.SaveChanges();
            }

            return removed;
        }
    }
}
