/*
 * Plain holder pairing an access token with its optional expiration date.
 */
using Newtonsoft.Json;
using System;

namespace ZentaNor.Client.Dal
{
    public class AccessTokenInfo
    {
        public DateTime? AccessTokenExpirationDate { get; set; }
        public string AccessToken { get; set; }
    }
}
