/*
 * Caches session values per eId and records which eIds belong to each user name.
 * GetSessionValueByEid asks the API only when the eId has no cache entry, then returns the value
 * through an expiry check. An expired entry is dropped and its eId is unlinked from every user
 * name. IsValidEIdByUserName answers from the user-name map alone, which
 * SetOrUpdateUserNameEIdDictionary fills. Both maps are plain dictionaries used without locks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.NdClick.Contracts.Interfaces.Api;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClickServer.Infrastructure.Implementations
{
    public class EnhancedSecurity : ZentaNor.NdClick.Contracts.Interfaces.IEnhancedSecurity
    {
        Dictionary<string, NdSessionValueInfo> sessionValuesDictionary;
       
        Dictionary<string, List<string>> userNamesEIdDictionary; //dictionary contains username and eIds pairs(strings). can be many eIds for one userName
       
        readonly IApiClient apiClient;

        public EnhancedSecurity(IApiClient apiClient)
        {
            this.apiClient = apiClient;
            sessionValuesDictionary = new Dictionary<string, NdSessionValueInfo>();
            userNamesEIdDictionary = new Dictionary<string, List<string>>();
        }

        void SetSessionValueInDictionary(string eId, NdSessionValueInfo sessionValueInfo)
        {
            // A null result is not cached, so the next lookup for that eId asks the API again.
            if (sessionValueInfo == null) return;
            if (sessionValuesDictionary.ContainsKey(eId))
            {
                sessionValuesDictionary[eId] = sessionValueInfo;
            }
            else
            {
                sessionValuesDictionary.Add(eId, sessionValueInfo);
            }
        }

        NdSessionValueInfo GetSessionValueFromDictionaryByEid(string eId)
        {
            if (eId != null && sessionValuesDictionary.ContainsKey(eId))
            {
                var sessionValueInfo = sessionValuesDictionary[eId];
                // EIdExp is converted to local time so that it can be compared with the local
                // clock.
                if (sessionValueInfo.EIdExp.ToLocalTime() < DateTime.Now)
                {
                    sessionValuesDictionary.Remove(eId); //delete expired SeesionValueInfo from dictionary
                   
                    // The loop changes only the lists held in the dictionary, not the dictionary
                    // itself, so enumeration stays valid. A user whose last eId is removed keeps
                    // an empty list and then fails IsValidEIdByUserName.
                    var pairsHavingEid = userNamesEIdDictionary.Where(p => p.Value.Contains(eId)); //get pares than contain eId 
                    foreach (var pair in pairsHavingEid)
                    {
                        userNamesEIdDictionary[pair.Key].Remove(eId); //delete pares than contain eId 

                    }

                    return null; //if session expired return null and will need to get new session value                   
       
                }
                return sessionValueInfo; //session valid return info

            }
            return null;
        }

        public NdSessionValueInfo GetSessionValueByEid(string eId)
        {
            if (eId != null)
            {
                // An expired entry was removed by an earlier lookup, so the first call after
                // expiry returns null and the following call fetches a fresh value.
                if (!sessionValuesDictionary.ContainsKey(eId))
                {
                    // Blocks until the API returns.
                    var sessionValueInfo = apiClient.User.GetNdClickSessionValue(eId).Result;
                    SetSessionValueInDictionary(eId, sessionValueInfo);
                }
                return GetSessionValueFromDictionaryByEid(eId);

            }
            return null;
        }

        public void SetOrUpdateUserNameEIdDictionary(string userName, string eId)
        {
            if (userName == null) return;
            if (userNamesEIdDictionary.ContainsKey(userName))
            {
                var eIdList = userNamesEIdDictionary[userName];
                // An eId already listed for the user is not added again.
                if (!eIdList.Contains(eId))
                {
                    eIdList.Add(eId);
                    userNamesEIdDictionary[userName] = eIdList;
                }

            }
            else
            {
                var eIdList = new List<string> { eId };
                userNamesEIdDictionary.Add(userName, eIdList);
            }
        }

        public bool IsValidEIdByUserName(string userName, string eId)
        {
            if (userName == null) return false;
            // Compares exact eId strings against the ones registered for that user.
            return userNamesEIdDictionary.ContainsKey(userName) && userNamesEIdDictionary[userName].Contains(eId);                 
        }
    }
}
