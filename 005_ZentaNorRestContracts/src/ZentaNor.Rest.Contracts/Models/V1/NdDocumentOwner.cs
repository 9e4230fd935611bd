/*
 * Identifies where a document lives by account and cabinet strings. Two owners are equal when both
 * strings match ordinally, with null equal only to null.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdDocumentOwner : IEquatable<NdDocumentOwner>
    {
        [DataMember(Name = "account")]
        public string Account { get; set; }

        [DataMember(Name = "cabinet")]
        public string Cabinet { get; set; }

        public bool Equals(NdDocumentOwner other)
        {
            if (other == null)
            {
                return false;
            }
            return Account == other.Account && Cabinet == other.Cabinet;
        }
    }
}
