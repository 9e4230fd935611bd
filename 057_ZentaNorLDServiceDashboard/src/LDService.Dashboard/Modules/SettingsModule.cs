/*
 * Shows and saves the synchronization schedule settings: the cabinet sync frequency and start
 * time, the users-and-groups sync frequency and start time, the lookup-table sync frequency and
 * start time, and the worker count. ShowSyncFrequency fills a page model from the current settings
 * and logs an audit entry. SetSyncFrequency checks the CSRF token and runs one helper per setting;
 * each helper saves its value only when the form value parses and differs from the stored one, and
 * returns whether it did. From those flags it restarts the job server or enqueues the affected
 * sync jobs, puts a result message in the session, and redirects back to the page.
 */
using System;
using Microsoft.CSharp;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Dashboard.Helpers;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Properties;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using Nancy;
using Nancy.Responses;
using Nancy.Security;
using NLog;

namespace ZentaNor.LDService.Dashboard.Modules
{
    public partial class SettingsModule : NancyModule
    { 
        object ShowSyncFrequency()
        {
            // Reads the same session key that SetSyncFrequency writes its result message under, so
            // the outcome of the last save shows after the redirect.
            ViewBag.ResultMessage = GetResultMessage("SyncFrequencyPageModel");
            var model = new SyncFrequencyPageModel(storageService.GetCabinets())
            {
                WorkersCount = settingsService.GetWorkersCount(),
                SyncFrequency = settingsService.GetSyncFrequency(),
                SyncStartTime = settingsService.GetSyncStartTime(),
                SyncUsersAndGroupsFrequency = settingsService.GetSyncUsersAndGroupsFrequency(),
                SyncUsersAndGroupsStartTime = settingsService.GetSyncUsersAndGroupsStartTime(),
                SyncLookupFrequency = settingsService.GetSyncLookupFrequency(),
                SyncLookupFrequencyStartTime = settingsService.GetSyncLookupStartTime()
            };
            LogAuditAction(Resources.Audit_AccessSyncFrequencyPageKey, Resources.Audit_AccessSyncFrequencyPage);
            return View["SyncFrequency.cshtml", model];
        }        
      
        object SetSyncFrequency()
        {
            try
            {
                // Check that csrf is valid
                this.ValidateCsrfToken();
            }
            catch (CsrfValidationException)
            {
                // When the token is invalid, nothing is read from the form or saved.
                return ResponseCsrfTokenNotValid();
            }

            // These defaults stand when model validation fails, so an invalid model ends with the
            // error message and a redirect.
            var isSuccess = false;
            var showWarnings = false;
            var warningMessage = string.Empty;
            if (ModelValidationResult.IsValid)
            {
                try
                {
                    // The helpers run in this order and each saves at once. If one throws, for
                    // example on an out-of-range worker count, the values saved before it stay
                    // saved even though the page reports failure.
                    var isCabinetSyncFrequencyChanged = SetSyncFrequencyFromFormParameter();
                    var isCabinetSyncStartFromFormParameter = SetSyncStartTimeFromFormParameter();
                    var isWorkersCountChanged = SetWorkersCountFromFormParameters();
                    var isUsersAndGroupsSyncFrequencyChanged = SetSyncUsersAndGroupsFrequencyFromFormParameter();
                    var isUsersAndGroupsStartTimeChanged = SetSyncUsersAndGroupsStartTimeFromFormParameter();
                    var isLookupSyncFrequencyChanged = SetLookupFrequencyFromFormParameter();
                    var isLookupStartTimeChanged = SetLookupStartTimeFromFormParameter();              
                    // A changed worker count restarts the job server and skips the per-kind
                    // enqueue calls below, even when frequencies or start times also changed.
                    if (isWorkersCountChanged)
                    {
                        var currentWorkersCount = settingsService.GetWorkersCount();
                        var currentDatabaseMaxPoolSize = EnvironmentHelper.GetCurrentDatabaseMaxPoolSize();
                        var recommendedDatabaseMaxPoolSize = EnvironmentHelper.GetRecommendedDatabaseConnectionMaxPoolSize(currentWorkersCount);
                        // For example, a recommended size of 25 against a current size of 10 sets
                        // a warning. The restart still runs and the settings stay saved.
                        if (currentDatabaseMaxPoolSize < recommendedDatabaseMaxPoolSize)
                        {
                            showWarnings = true;
                            warningMessage = string.Format(Resources.SettingsModule_MaxThreadsAndMaxPoolSize, 
                                currentWorkersCount, recommendedDatabaseMaxPoolSize, currentDatabaseMaxPoolSize);
                        }                       
                        jobServerService.Restart();
                    }
                    else
                    {
                        if (isCabinetSyncFrequencyChanged || isCabinetSyncStartFromFormParameter)
                        {
                            jobServerService.EnqueueCabinetsForSync();                            
                        }
                        if (isUsersAndGroupsSyncFrequencyChanged || isUsersAndGroupsStartTimeChanged)
                        {
                            jobServerService.EnqueueSynchronizeUsersAndGroupsJob();
                        }
                        if (isLookupSyncFrequencyChanged || isLookupStartTimeChanged)
                        {
                            jobServerService.EnqueueSynchronizeLookupTablesJob();
                        }
                    }
                    // Reached only when no helper, environment call or job-server call has thrown.
                    isSuccess = true;
                }
                catch (Exception ex)
                {
                    // isSuccess stays false, so the error message is stored in the session below.
                    logger.Debug(ex, Resources.CannotChangeSynchronizationFrequencySettings);
                    ViewBag.ErrorMessage = Resources.CannotChangeSynchronizationFrequencySettings;
                }
            }
            if (showWarnings)
            {
                // The message type is Warning whatever isSuccess is. If Restart throws after the
                // warning was set, a warning is stored with isSuccess false.
                Session["SyncFrequencyPageModel"] = new ResultMessage(isSuccess, ResultMessageTypeEnum.Warning, warningMessage);
            }
            else
            {               
                // The success or error text and type both follow isSuccess, so they always match.
                var resultMessage = isSuccess ? Resources.SettingsModule_SyncFrequencyUpdateSuccessfully : Resources.SettingsModule_CannotUpdateSyncFrequency;
                var messageType = isSuccess ? ResultMessageTypeEnum.Success : ResultMessageTypeEnum.Error;
                Session["SyncFrequencyPageModel"] = new ResultMessage(isSuccess, messageType, resultMessage);
            }
                  
            // The response is a redirect, so the page reloads through ShowSyncFrequency, which
            // shows the stored message.
            return Response.AsRedirect("/settings/syncfrequency");
        }

        /// <summary>
        /// Returns true only when a parsable start time was given and differs from the stored one;
        /// a missing or malformed field leaves the setting unchanged.
        /// </summary>
        private bool SetLookupStartTimeFromFormParameter()
        {
            // Form values are dynamic; for example, "02:30" parses to two hours thirty minutes,
            // and an empty or missing value makes TryParse return false.
            bool isLookupStartTimeFormParamExist = TimeSpan.TryParse(Request.Form.SyncLookupFrequencyStartTime, out TimeSpan lookupSyncStartTime);
            var currentSyncLookupStartTime = settingsService.GetSyncLookupStartTime();
            if (isLookupStartTimeFormParamExist && !currentSyncLookupStartTime.Equals(lookupSyncStartTime))
            {
                settingsService.SetSyncLookupStartTime(lookupSyncStartTime, UserName);
                return true;
            }
            return false;
        }

        private bool SetLookupFrequencyFromFormParameter()
        {

            // Enum.TryParse takes member names and is case-sensitive. It also accepts a numeric
            // string, even one that matches no named member.
            bool isLookupFormParamExist = Enum.TryParse(Request.Form.SyncLookupFrequency, out SyncLookupFrequency lookupFrequency);
            var currentLookupSyncFrequency = settingsService.GetSyncLookupFrequency();
            if (isLookupFormParamExist  && currentLookupSyncFrequency != lookupFrequency)
            {
                settingsService.SetSyncLookupFrequency(lookupFrequency, UserName);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Saves the cabinet sync frequency under the current user's name when the parsed value
        /// differs from the stored one.
        /// </summary>
        private bool SetSyncFrequencyFromFormParameter()
        {
            bool isSyncFreqFormParamExist = Enum.TryParse(Request.Form.SyncFrequency, out SyncFrequency syncFrequency);
            var currentSyncFrequency = settingsService.GetSyncFrequency();
            if (isSyncFreqFormParamExist && currentSyncFrequency != syncFrequency)
            {
                settingsService.SetSyncFrequency(syncFrequency, UserName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The range check runs only when the value differs from the stored one, so resubmitting an
        /// unchanged count never throws.
        /// </summary>
        private bool SetWorkersCountFromFormParameters()
        {
            bool isWorkersCountFormParamExist = int.TryParse(Request.Form.WorkersCount, out int workersCount);
            var currentWorkersCount = settingsService.GetWorkersCount();
            if (isWorkersCountFormParamExist && currentWorkersCount != workersCount)
            {
                // Valid counts run from 1 to MaxAllowedWorkersCount inclusive; 0 or a negative
                // number throws. SetSyncFrequency catches the exception and reports failure.
                if (workersCount > EnvironmentHelper.MaxAllowedWorkersCount || workersCount < 1)
                {
                    throw new ArgumentOutOfRangeException("WorkersCount",
                        Resources.SettingsModule_SetWorkersCountFromFormParameters_WorkersCountExceedAllowedRange);
                }
                settingsService.SetWorkersCount(workersCount, UserName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like the lookup start-time helper, but for the cabinet sync start time.
        /// </summary>
        private bool SetSyncStartTimeFromFormParameter()
        {           
            bool isSyncStartTimeFormParamExist = TimeSpan.TryParse(Request.Form.SyncStartTime, out TimeSpan syncStartTime);
            var currentSyncStartTime = settingsService.GetSyncStartTime();
            if (isSyncStartTimeFormParamExist && !currentSyncStartTime.Equals(syncStartTime))
            {
                settingsService.SetSyncStartTime(syncStartTime, UserName);
                return true;
            }
            return false;
        }

        private bool SetSyncUsersAndGroupsFrequencyFromFormParameter()
        {
            // The stored frequency is read inline, only after parsing succeeds, because && stops
            // early.
            var isUserAndGroupSyncFreqFormParamExist = Enum.TryParse(Request.Form.SyncUsersAndGroupsFrequency, out SyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency);
            if (isUserAndGroupSyncFreqFormParamExist && settingsService.GetSyncUsersAndGroupsFrequency() != syncUsersAndGroupsFrequency)
            {
                settingsService.SetSyncUsersAndGroupsFrequency(syncUsersAndGroupsFrequency, UserName);
                return true;
            }
            return false;
        }
    }
}
