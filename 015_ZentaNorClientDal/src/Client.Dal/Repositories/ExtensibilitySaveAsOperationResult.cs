/*
 * Binds save-as operation result entities to one named collection, reusing the base repository's
 * behavior.
 */
using ZentaNor.Client.Dal.Entities;

namespace ZentaNor.Client.Dal.Repositories
{
    public class ExtensibilitySaveAsOperationResulRepository : DataBaseRepository<ExtensibilitySaveAsOperationResultEntity>
    {
        /// <summary>
        /// The base repository reads and writes stored data under this exact collection name.
        /// </summary>
        protected override string CollectionName => "ExtensibilitySaveOperationResults";
    }
}
