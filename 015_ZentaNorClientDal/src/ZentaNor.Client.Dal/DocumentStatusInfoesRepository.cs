/*
 * Typed repository for DocumentStatusInfoesEntity records that adds nothing beyond the generic
 * repository's operations over the supplied context.
 */
using ZentaNor.Client.Dal.Abstract;
using ZentaNor.Client.Dal.Models;

namespace ZentaNor.Client.Dal
{
    public class DocumentStatusInfoesRepository : GenericRepository<DocumentStatusInfoesEntity>
    {
        public DocumentStatusInfoesRepository(IDbContext storage)
            : base(storage)
        {

        }
    }
}
