/*
 * Declares a repository for OutlookItemState records that adds one asynchronous lookup returning a
 * state string for a Guid.
 */
using System;
using System.Threading.Tasks;

using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.Common.Models.DbCollections;

namespace ZentaNor.LorsaZa.Application.DAL.Interfaces
{
    internal interface IOutlookItemsStateRepository : IRepository<OutlookItemState>
    {
        Task<string> GetOutlookStateByIdAsync(Guid id);
    }
}
