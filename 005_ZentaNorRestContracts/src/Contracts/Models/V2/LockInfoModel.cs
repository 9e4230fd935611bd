/*
 * Lock details: comment, time and the locking user's guid.
 */
using System;
namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class LockInfoModel
    {
        public string Comment { get; set; }
        public DateTime When { get; set; }
        public string UserGuid { get; set; }
    }
}
