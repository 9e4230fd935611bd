/*
 * Builds the list of columns a user sees: standard columns taken from
 * StandartProfileAttributeType, and custom columns taken from the profile attributes of every
 * cabinet in every repository. GetSelectedProfileColumns reads the user's saved columns and may
 * refresh them against GetAllAvailableCustomProfileData through UpdateProfileColumnsData, which
 * also saves the cleaned list back through UpdateProfileColumns. When nothing is left, it falls
 * back to GetDefaultColumns. Before returning, custom columns get sorting fields above every
 * standard one, and standard columns get captions and sorting fields that depend on the view type
 * and the version type. At most ten columns are kept, plus one slot for the optional path column.
 */
namespace ZentaNor.Client.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Contracts.Models;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.Common.Infrastructure;
    using ZentaNor.Client.Common.Properties;
    using ZentaNor.Rest.Contracts.Models;

    public class ProfileColumnsHelper : IProfileColumnsHelper
    {
        /// <summary>
        /// Upper bound on saved columns. UpdateProfileColumns throws above it, and
        /// GetSelectedProfileColumns trims its result to it, allowing one more when the path column
        /// is included.
        /// </summary>
        private const int MaxCustomColumns = 10;
        /// <summary>
        /// Added to a custom attribute id to form its SortingField. The largest fixed standard
        /// value is 999 (Id), so custom columns with non-negative ids sort after all standard ones.
        /// </summary>
        private const int AttributeIdentifierShift = 1000;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly ICabinetManagementAdapter cabinetAdapter;
        private readonly IUserAdapter userAdapter;
        private readonly IUserSettingsAdapter userSettings;
        /// <summary>
        /// Columns left out of the Default view, both in GetDefaultColumns and when filtering saved
        /// columns.
        /// </summary>
        private List<StandartProfileAttributeType> emailsRelatedColumns = new List<StandartProfileAttributeType>()
                                                                      {
                                                                          StandartProfileAttributeType.EmailFrom,
                                                                          StandartProfileAttributeType.EmailTo
                                                                      };

        public ProfileColumnsHelper(IZentaNorAdapter zentaNorAdapter, ICabinetManagementAdapter cabinetAdapter, IUserAdapter userAdapter, IUserSettingsAdapter userSettings)
        {
            this.zentaNorAdapter = zentaNorAdapter;
            this.cabinetAdapter = cabinetAdapter;
            this.userAdapter = userAdapter;
            this.userSettings = userSettings;
        }

        public OperationResult<List<CustomProfileColumnInfo>> GetAllAvailableCustomProfileData()
        {
            var repos = zentaNorAdapter.GetRepositories();
            // A failure while listing repositories ends the lookup with a successful result built
            // without a list, which GetSelectedProfileColumns detects through HasResult.
            if (!repos.HasResult)
            {
                return OperationResult.Successful<List<CustomProfileColumnInfo>>();
            }

            // There is one cabinet lookup per repository; if any of them fails, the whole lookup
            // gives up the same way rather than returning a partial set.
            var cabinets = repos.Result.Select(repo => zentaNorAdapter.GetCabinets(repo.Id));
            if (cabinets.Any(cab => !cab.HasResult))
            {
                return OperationResult.Successful<List<CustomProfileColumnInfo>>();
            }

            // Profile attributes are fetched for every cabinet of every repository, with false as
            // the second argument; a single failure again aborts everything.
            var pas = cabinets
                .SelectMany(cab => cab.Result)
                .Select(cab => cabinetAdapter.GetProfileAttributes(cab, false));

            if (pas.Any(pa => !pa.HasResult))
            {
                return OperationResult.Successful<List<CustomProfileColumnInfo>>();
            }

            // Attributes that appear in several cabinets are grouped by Id, keeping each
            // occurrence's definition name.
            var distinctPaTuples = pas.Select(pa => pa.Result).SelectMany(pa => pa.ProfileAttributes).GroupBy(pa => pa.Id, pa => pa.Definition.Name);

            var distinctProfileAttributes = distinctPaTuples.Select(paGroup =>
            {
                // Distinct names are joined, so id 5 named Client in one cabinet and Customer in
                // two others yields one column whose DisplayName is Client/Customer.
                var attrNames = paGroup.Select(attrName => attrName).Distinct();
                var displayName = string.Join("/", attrNames);
                return new CustomProfileColumnInfo
                       {
                           CustomProfileAttrbiuteId = paGroup.Key,
                           DisplayName = displayName,
                           StandartProfileAttributeType = null
                       };
            }).ToList();

            return distinctProfileAttributes.ToOperationResult();
        }

        public void UpdateProfileColumns(IEnumerable<CustomProfileColumnInfo> columns)
        {
            // A null list throws, and more than MaxCustomColumns entries throws before anything is
            // saved; exactly ten is accepted.
            Guard.ArgumentNotNull(columns, nameof(columns));
            var totalCount = columns.Count();
            if (totalCount > MaxCustomColumns)
            {
                throw new InvalidOperationException($"Columns count should be less than {MaxCustomColumns}");
            }

            var currentUser = userAdapter.GetCurrentUserId();
            // Saving runs in the continuation of the current user id lookup, so the columns are
            // stored under that user's id.
            currentUser.ContinueWith(userId =>
            {
                userSettings.SaveCustomUserColumns(userId, columns);
                return;
            });

            return;
        }

        public List<CustomProfileColumnInfo> GetDefaultColumns(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType = VersionCustomColumnType.OfficialVersion, bool includePathColumn = false)
        {
            var list = new List<CustomProfileColumnInfo>();
            // Starts from every enum member except Path, which is only added on request. Any new
            // enum member therefore needs a case in SetDisplayNameForStardartAttributes, or this
            // method throws.
            var columnTypes = ((IEnumerable<StandartProfileAttributeType>)Enum.GetValues(typeof(StandartProfileAttributeType))).Except(new[] { StandartProfileAttributeType.Path });
            if (customColumnsViewType == CustomColumnsViewType.Default)
            {
                columnTypes = columnTypes.Except(emailsRelatedColumns);
            }

            foreach (var type in columnTypes)
            {
                var columnInfo = new CustomProfileColumnInfo
                                 {
                                     StandartProfileAttributeType = type
                                 };
                list.Add(columnInfo);
            }

            if (includePathColumn)
            {
                // Path goes to the second position, right after the first column.
                list.Insert(1, GetPathColumn());
            }
            SetDisplayNameForStardartAttributes(customColumnsViewType, versionCustomColumnType, list);

            return list;
        }

        private CustomProfileColumnInfo GetPathColumn()
        {
            var pathColumn = new CustomProfileColumnInfo
                             {
                                 StandartProfileAttributeType = StandartProfileAttributeType.Path
                             };
            return pathColumn;
        }

        public OperationResult<List<CustomProfileColumnInfo>> GetSelectedProfileColumns(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType = VersionCustomColumnType.OfficialVersion, bool refreshColumnsData = false, bool includePathColumn = false)
        {
            var currentUser = userAdapter.GetCurrentUserId();

            // Reads the current user's saved columns. A null result ends with a successful result
            // without a list, while an empty list continues and is replaced by the defaults below.
            var columnsResult = currentUser.ContinueWith(userId => userSettings.GetCustomUserColumns(userId)).Result;
            var selectedColumns = columnsResult?.ToList();

            if (selectedColumns == null)
            {
                return OperationResult.Successful<List<CustomProfileColumnInfo>>();
            }

            // Refreshing happens on request or when a saved custom column has no caption. It drops
            // custom columns that no longer exist, copies the current captions and saves the
            // result.
            if (refreshColumnsData || selectedColumns.Any(i => i.CustomProfileAttrbiuteId.HasValue && string.IsNullOrWhiteSpace(i.DisplayName)))
            {
                var allColumnInfo = GetAllAvailableCustomProfileData();
                if (!allColumnInfo.HasResult)
                {
                    // If the available attributes cannot be read, no columns are returned at all
                    // rather than unrefreshed ones.
                    return OperationResult.Successful<List<CustomProfileColumnInfo>>();
                }

                selectedColumns = UpdateProfileColumnsData(selectedColumns, allColumnInfo.Result);
            }

            // The default view leaves out the email related columns.
            if (customColumnsViewType == CustomColumnsViewType.Default)
            {
                selectedColumns = selectedColumns.Where(i => !i.StandartProfileAttributeType.HasValue || !emailsRelatedColumns.Contains(i.StandartProfileAttributeType.Value)).ToList();
            }

            // If filtering or cleanup left nothing, defaults are built, and these already include
            // the path column when asked. The insert below is therefore only for saved columns.
            if (!selectedColumns.Any())
            {
                selectedColumns = GetDefaultColumns(customColumnsViewType, versionCustomColumnType, includePathColumn);
            }
            else if(includePathColumn)
            {
                selectedColumns.Insert(1, GetPathColumn());
            }
            // These two calls touch disjoint sets: the first handles columns with a custom id, the
            // second handles those without one.
            SetSortingFieldsForCustomAttributes(selectedColumns);
            SetDisplayNameForStardartAttributes(customColumnsViewType, versionCustomColumnType, selectedColumns);

            // Trimming comes after the path insert at index 1, so the path column survives and ten
            // other columns still fit. For example, twelve saved columns plus path give eleven
            // returned.
            var maxColumnsCount = includePathColumn ? MaxCustomColumns + 1 : MaxCustomColumns;
            return selectedColumns.Take(maxColumnsCount).ToList().ToOperationResult();
        }

        public int GetMaxCustomColumnsCount()
        {
            return MaxCustomColumns;
        }

        private void SetSortingFieldsForCustomAttributes(IEnumerable<CustomProfileColumnInfo> models)
        {
            foreach (var model in models.Where(m => m.CustomProfileAttrbiuteId.HasValue))
            {
                // Example: custom attribute 12 gets SortingField 1012.
                model.SortingField = model.CustomProfileAttrbiuteId.Value + AttributeIdentifierShift;
            }
        }

        private void SetDisplayNameForStardartAttributes(CustomColumnsViewType customColumnsViewType, VersionCustomColumnType versionCustomColumnType, IEnumerable<CustomProfileColumnInfo> models)
        {
            // Only standard columns are handled here, and each must carry a
            // StandartProfileAttributeType or the method throws.
            foreach (var model in models.Where(m => !m.CustomProfileAttrbiuteId.HasValue))
            {
                var type = model.StandartProfileAttributeType;
                if (!type.HasValue)
                {
                    throw new InvalidOperationException("Invalid StandartProfileAttributeType");
                }

                // Captions for Name, LastModifiedDate and CreatedBy switch with the view type, and
                // the VersionType caption switches with the version type. Path and VersionType
                // keep whatever SortingField they already had.
                switch (type.GetValueOrDefault())
                {
                    case StandartProfileAttributeType.Name:
                        model.SortingField = 3;
                        model.DisplayName = customColumnsViewType == CustomColumnsViewType.Default ? Resources.NameCustomColumnCaption : Resources.NameOrSubjectCustomColumnCaption;
                        break;
                    case StandartProfileAttributeType.Path:
                        model.DisplayName = Resources.PathCustomColumnCaption;
                        break;
                    case StandartProfileAttributeType.Version:
                        model.SortingField = 34;
                        model.DisplayName = Resources.VersionCustomColumnCaption;
                        break;
                    case StandartProfileAttributeType.LastModifiedDate:
                        model.SortingField = 7;
                        model.DisplayName = customColumnsViewType == CustomColumnsViewType.Default ? Resources.DateModifiedCustomColumnCaption : Resources.DateModifiedOrEmailDateCustomColumnCaption;
                        break;
                    case StandartProfileAttributeType.DocumentType:
                        model.SortingField = 11;
                        model.DisplayName = Resources.TypeColumnCaption;
                        break;
                    case StandartProfileAttributeType.Id:
                        model.SortingField = 999;
                        model.DisplayName = Resources.DocumentIdColumnCaption;
                        break;
                    case StandartProfileAttributeType.EmailFrom:
                        model.SortingField = 19;
                        model.DisplayName = Resources.EmailFromColumnCaption;
                        break;
                    case StandartProfileAttributeType.EmailTo:
                        model.SortingField = 17;
                        model.DisplayName = Resources.EmailToColumnCaption;
                        break;
                    case StandartProfileAttributeType.CreatedBy:
                        model.SortingField = 6;
                        model.DisplayName = customColumnsViewType == CustomColumnsViewType.Default ? Resources.CreatedByColumnCaption : Resources.ImportedByColumnCaption;
                        break;
                    case StandartProfileAttributeType.VersionType:
                        model.DisplayName = versionCustomColumnType == VersionCustomColumnType.OfficialVersion ? Resources.OfficialVersionCustomColumnCaption : Resources.CurrentVersionCustomColumnCaption;
                        break;
                    default:
                        // Any enum member without a case throws, including members that
                        // GetDefaultColumns adds automatically.
                        throw new InvalidOperationException("Invalid StandartProfileAttributeType");
                }
            }
        }

        private List<CustomProfileColumnInfo> UpdateProfileColumnsData(IEnumerable<CustomProfileColumnInfo> selectedProfileAttributes, IEnumerable<CustomProfileColumnInfo> availableProfileAttributes)
        {
            // Starts as the full input, so nothing is removed when no saved custom column is
            // stale.
            var updatedSelectedAttributes = selectedProfileAttributes;
            // Only saved custom columns that match no available attribute under
            // CustomColumnsEqualityComparer are candidates for removal. Except also collapses
            // entries that the comparer treats as equal.
            var attributesIdsToRemove = selectedProfileAttributes.Where(attr => attr.CustomProfileAttrbiuteId.HasValue)
                .Except(availableProfileAttributes, new CustomColumnsEqualityComparer());

            //remove invalid custom attributes
            if (attributesIdsToRemove.Any())
            {
                updatedSelectedAttributes = selectedProfileAttributes.Except(attributesIdsToRemove, new CustomColumnsEqualityComparer());
            }

            //update display name from available attributes
            foreach (var selectedAttribute in updatedSelectedAttributes)
            {
                // Custom columns take the caption of the available attribute with the same id.
                // Standard columns are blanked here and get their caption later from
                // SetDisplayNameForStardartAttributes.
                selectedAttribute.DisplayName = selectedAttribute.CustomProfileAttrbiuteId.HasValue ? availableProfileAttributes.FirstOrDefault(p => p.CustomProfileAttrbiuteId == selectedAttribute.CustomProfileAttrbiuteId.Value).NullCheck(p => p.DisplayName) : string.Empty;
            }

            // The cleaned list is saved back, so the MaxCustomColumns check in
            // UpdateProfileColumns applies here too.
            UpdateProfileColumns(updatedSelectedAttributes);

            return updatedSelectedAttributes.ToList();
        }
    }
}
