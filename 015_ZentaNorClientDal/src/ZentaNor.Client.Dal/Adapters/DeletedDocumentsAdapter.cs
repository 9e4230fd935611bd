/*
 * Keeps a store of deleted document file names: adds, removes, lists and checks entries. Each
 * method resolves a new unit of work from the injection container, uses its deleted-documents
 * repository, and disposes it before returning, so no state is held between calls except the
 * container itself.
 */
using System.Collections.Generic;
using System.Linq;
using EnsureThat;
using LiteDB;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Dal.Entities;
using ZentaNor.Client.Dal.Repositories.Interfaces;
using ZentaNor.Decorators.Contract;
using ZentaNor.IoC.Interfaces;


namespace ZentaNor.Client.Dal
{
    /// <inheritdoc />
    public class DeletedDocumentsAdapter : IDeletedDocumentsAdapter
    {
        private readonly IInjectionContainer injectionContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeletedDocumentsAdapter"/> class.
        /// </summary>
        public DeletedDocumentsAdapter(IInjectionContainer injectionContainer)
        {
            this.injectionContainer = injectionContainer;
        }

        /// <inheritdoc />
        public List<string> GetAllDocuments(string folderPath = null)
        {
            using (var unitOfWork = injectionContainer.Resolve<IUnitOfWork>())
            {
                var documents = unitOfWork
                                    .DeletedDocumentsRepository.Get()
                                    .Select(entity => entity.FileName);

                if (folderPath != null)
                {
                    // A plain prefix match: with folderPath "C:\\Docs", both "C:\\Docs\\a.txt" and
                    // "C:\\Docs2\\b.txt" are kept.
                    documents = documents.Where(path => path.StartsWith(folderPath));
                }

                // The query is deferred, so ToList must run here, before the unit of work is
                // disposed.
                return documents.ToList();
            }
        }

        /// <inheritdoc />
        public void RemoveDocument(string fileName)
        {
            using (var unitOfWork = injectionContainer.Resolve<IUnitOfWork>())
            {
                // The file name itself is passed as the key of the record to delete.
                unitOfWork.DeletedDocumentsRepository.Delete(new BsonValue(fileName));
            }
        }

        /// <inheritdoc />
        public void AddDocument(string fileName)
        {
            using (var unitOfWork = injectionContainer.Resolve<IUnitOfWork>())
            {
                unitOfWork.DeletedDocumentsRepository.Upsert(new DeletedDocumentEntity { FileName = fileName });
            }
        }

        /// <inheritdoc />
        public bool ContainDocument(string fileName)
        {
            using (var unitOfWork = injectionContainer.Resolve<IUnitOfWork>())
            {
                var deletedDocuments = unitOfWork.DeletedDocumentsRepository.Get().Select(entity => entity.FileName);

                // A null name returns false at once, because the && stops the lazy query from
                // being enumerated; any other name must match exactly.
                return fileName != null && deletedDocuments.Contains(fileName);
            }
        }

        /// <summary>
        /// Static and lazy, so the decorator is built by the default factory on first access and
        /// then shared by every instance.
        /// </summary>
        private static System.Lazy<ITraceLogCallDecorator> ITraceLogCallDecorator { get; } =
                new System.Lazy<ITraceLogCallDecorator>(DecoratorFactories.DefaultFactory
                                                                          .GetDecorator<ITraceLogCallDecorator>);
    }
}
