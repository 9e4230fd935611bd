/*
 * Builds a cabinet's profile-attribute grouping from registry keys and splits the caller's
 * attribute ids into grouped and non-grouped sets. GetGroups picks one hive, preferring
 * LocalMachine, by checking only that the root groups key exists. ProcessRegistry then reads each
 * group subkey under the cabinet path through CreateGroup. ApplyNonGroupedAttributes reconciles
 * the result with the requested ids. Registry values are strings, so names, flags and ids are all
 * parsed text, and a value that fails to parse is skipped rather than reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Common.Infrastructure
{
   /// <summary>
   /// Adapts attribute grouping settings from registry or configs to internal contract entities
   /// <para/>Registry format: ProfileAttributesGroups\g\{d+} :g - guid, {d+} - ordinal number(0-..)
   /// <para/>It contains guid - attribute groups of cabinet, each group is guid too.
   /// <para/>Group should contains name(key:Name), isExpanded flag(key:ExpandedState) and at least one profile attribute item (key is ordinal number, value is profile attribute id increased by 1000)
   /// </summary>
   public class NdProfileAttributesGroupAdapter : INdProfileAttributesGroupAdapter
   {
      /// <summary>
      /// Stored values hold the attribute id plus this shift, so a stored "1005" becomes attribute
      /// id 5.
      /// </summary>
      private const int AttributeIdentifierShift = 1000;
      private const string RegistryAttributesGroupsPath = @"SOFTWARE\VelveDex\ZentaNor\ProfileAttributesGroups";
      private const string RegistryPathFormat = @"{0}\{1}";
      private const string NamePostfix = "Name";
      private const string ExpandedStateKey = "ExpandedState";
      private readonly IRegistryAdapter registryAdapter;
      private readonly IExceptionLogger exceptionLogger;

      public NdProfileAttributesGroupAdapter(IRegistryAdapter registryAdapter, IExceptionLogger exceptionLogger)
      {
         this.registryAdapter = registryAdapter;
         this.exceptionLogger = exceptionLogger;
      }

      ///<inheritdoc />
      public bool IsProfileGroupsConfigured()
      {
         return IsInitialRegKeysExist(RegistryHive.LocalMachine) || IsInitialRegKeysExist(RegistryHive.CurrentUser);
      }

      ///<inheritdoc />
      public CabinetGroups GetGroups(string cabinetId, List<int> attributesIds)
      {
         var path = string.Format(RegistryPathFormat, RegistryAttributesGroupsPath, cabinetId);
         // The hive is chosen by the root key alone, so LocalMachine wins even when it has no
         // subkey for this cabinet.
         if (IsInitialRegKeysExist(RegistryHive.LocalMachine))
         {
            return ProcessRegistry(RegistryHive.LocalMachine, path, attributesIds);
         }

         if (IsInitialRegKeysExist(RegistryHive.CurrentUser))
         {
            return ProcessRegistry(RegistryHive.CurrentUser, path, attributesIds);
         }

         // With neither hive configured, the caller's own list instance becomes the non-grouped
         // list.
         return new CabinetGroups() { NonGroupedAttributes = attributesIds };
      }

      private CabinetGroups ProcessRegistry(RegistryHive registryHive, string path, List<int> attrIds)
      {
         // Each subkey name under the cabinet path is taken as one group.
         var groupIds = registryAdapter.GetSubKeyNames(registryHive, path, false);
         var returnedGroups = new CabinetGroups();
         if (groupIds.Any())
         {
            // Groups are added in the string sort order of their subkey names.
            foreach (var groupId in groupIds.OrderBy(x => x).ToList())
            {
               var groupPath = string.Format(RegistryPathFormat, path, groupId);
               if (registryAdapter.KeyExists(registryHive, groupPath, false))
               {
                  returnedGroups.Groups.Add(CreateGroup(registryHive, groupPath));
               }
            }

            // Only when groups were found are the requested ids reconciled against them.
            return ApplyNonGroupedAttributes(returnedGroups, attrIds);
         }
         else
         {
            // No group subkeys means every requested id is non-grouped.
            returnedGroups.NonGroupedAttributes.AddRange(attrIds);
         }

         return returnedGroups;
      }

      private Group CreateGroup(RegistryHive registryHive, string path)
      {
         var group = new Group();
         // Name is recognised only as the first value name enumerated; a later Name value falls
         // through to the numeric parse below.
         var firstIteration = true;
         foreach (var key in registryAdapter.GetValueNames(registryHive, path, false))
         {
            try
            {
               if (firstIteration && key.Equals(NamePostfix, StringComparison.OrdinalIgnoreCase))
               {
                  group.Name = registryAdapter.GetValue(registryHive, path, NamePostfix, false)?.Trim();
                  firstIteration = false;
                  continue;
               }

               if (key.Equals(ExpandedStateKey, StringComparison.OrdinalIgnoreCase))
               {
                  // A missing or unparsable ExpandedState leaves IsExpanded at its default.
                  if (bool.TryParse(registryAdapter.GetValue(registryHive, path, key, false), out var expanded))
                  {
                     group.IsExpanded = expanded;
                  }

                  continue;
               }

               // Example: value name "0" with data "1005" adds attribute 5 with Order 0;
               // non-numeric data is skipped.
               if (int.TryParse(registryAdapter.GetValue(registryHive, path, key, false), out var valueInt))
               {
                  valueInt -= AttributeIdentifierShift;
                  // Within one group the first occurrence of an id wins and repeats are dropped.
                  if (group.GroupedAttributes.Find(i => i.Id == valueInt) == null)
                  {
                     // The value name must itself parse as an integer to give the order; otherwise
                     // the entry is ignored.
                     if (int.TryParse(key, out var order))
                     {
                        group.GroupedAttributes.Add(new GroupedProfileAttribute { Order = order, Id = valueInt });
                     }
                  }
               }
            }
            catch (Exception exception)
            {
               // A failure on one value is logged and the loop moves on to the next value.
               exceptionLogger.Log(exception, true);
            }
         }

         return group;
      }

      /// <summary>
      /// Example: groups A {1,2} and B {2,3} with requested [1,2,3,4] give duplicates [2], A {1}, B
      /// {3}, and non-grouped [2,4]. Duplicated ids become non-grouped even if they were not
      /// requested.
      /// </summary>
      private CabinetGroups ApplyNonGroupedAttributes(CabinetGroups attrGroups, List<int> attrIds)
      {
         // find duplicated attributes(for example user can define attribute in different groups)
         attrGroups.NonGroupedAttributes = attrGroups.Groups
                                                     .SelectMany(group => group.GroupedAttributes).Select(attribute => attribute.Id).GroupBy(id => id, id => id)
                                                     .Where(id => id.Count() > 1).Select(id => id.Key).ToList();
         // remove attributes from group if they used in any other groups
         foreach (var group in attrGroups.Groups)
         {
            var duplicates = group.GroupedAttributes.Select(x => x.Id).Intersect(attrGroups.NonGroupedAttributes).ToList();
            // Removing duplicates from every group keeps any id from appearing in more than one
            // group.
            group.GroupedAttributes.RemoveAll(attribute => duplicates.Contains(attribute.Id));
         }

         var ids = attrGroups.Groups.SelectMany(group => group.GroupedAttributes.Select(x => x.Id));
         // remove all attributes from not grouped attribute list
         attrIds.RemoveAll(attribute => ids.Contains(attribute));
         // These removals change the list the caller passed in.
         attrIds.RemoveAll(attribute => attrGroups.NonGroupedAttributes.Contains(attribute));
         // Requested ids left after both removals are appended after the duplicates.
         attrGroups.NonGroupedAttributes.AddRange(attrIds);
         return attrGroups;
      }

      private bool IsInitialRegKeysExist(RegistryHive hive)
      {
         // Only the root groups key is checked, not any cabinet-specific path.
         return registryAdapter.KeyExists(hive, RegistryAttributesGroupsPath, false);
      }
   }
}
