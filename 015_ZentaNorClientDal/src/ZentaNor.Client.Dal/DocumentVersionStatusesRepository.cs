/*
 * Typed repository for DocumentVersionStatusesEntity records that adds nothing beyond the generic
 * repository's operations over the supplied context.
 */
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Dal
{
    public class DocumentVersionStatusesRepository : GenericRepository<DocumentVersionStatusesEntity>
    {
        public DocumentVersionStatusesRepository(IDbContext storage)
            : base(storage)
        {

        }
    }
}
