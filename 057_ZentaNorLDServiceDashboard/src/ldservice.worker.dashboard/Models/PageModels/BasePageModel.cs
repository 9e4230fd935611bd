/*
 * Base for page models holding cabinets and the repositories derived from them. Cabinets are
 * grouped by RepositoryId in order of first appearance, each repository named after its group's
 * first cabinet; the storage-service constructor queries cabinets immediately.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.LDService.Dashboard.Services;

namespace ZentaNor.LDService.Dashboard.Models
{
  public abstract class BasePageModel
  {
    protected BasePageModel(IStorageService storageService)
    {
      Cabinets = storageService.GetCabinets();
      Repositories = Cabinets
        .GroupBy(c => c.RepositoryId)
        .Select(g => new RepositoryModel { Id = g.Key, Name = g.First().RepositoryName })
        .ToList();
    }

    protected BasePageModel(IList<CabinetModel> cabinets)
    {
      Cabinets = cabinets;
      Repositories = Cabinets
        .GroupBy(c => c.RepositoryId)
        .Select(g => new RepositoryModel { Id = g.Key, Name = g.First().RepositoryName })
        .ToList();
    }

    public IList<RepositoryModel> Repositories { get; }

    public IList<CabinetModel> Cabinets { get; }
  }
}
