using System;
using System.IO;
using System.Linq;
using ZentaNor.NdClick.Contracts.Interfaces;
using ZentaNor.NdClickClient.BusinessLogic.Infrastructure.Interfaces;

namespace ZentaNor.NdClickClient.BusinessLogic.Infrastructure.ConcreteClasses
{
    /// <summary>
    /// Readies ndClick when the client starts: the browser's loopback access, the stored local document lists, and the
    /// cleaning of echoed documents kept past the echo retention.
    /// </summary>
    public class ContextInitializer : IContextInitializer
    {
        private readonly INdClickFunctionality ndClickFunctionality;
        private readonly IDocumentManager documentManager;
        private readonly IDocumentFunctions documentFunctions;
        private readonly INdClickLogger logger;

        public ContextInitializer(INdClickFunctionality ndClickFunctionality, IDocumentManager documentManager, IDocumentFunctions documentFunctions, INdClickLogger logger)
        {
            this.ndClickFunctionality = ndClickFunctionality;
            this.documentManager = documentManager;
            this.documentFunctions = documentFunctions;
            this.logger = logger;
        }

        public void InitContext()
        {
            ndClickFunctionality.EnableLoopBackIfNeeded();
            documentManager.InitLocalDocumentList();
        }

        /// <summary>
        /// Removes the echoed documents last opened more than the echo retention ago, unless they are open or hold changes
        /// not uploaded yet, and forgets the documents whose file is gone.
        /// </summary>
        public void RunEchoCleanup()
        {
            var retention = TimeSpan.FromDays(ndClickFunctionality.GetEchoRetention());
            foreach (var documents in documentManager.GetAllLists().Values.Select(list => list.Documents))
            {
                foreach (var pair in documents.ToList())
                {
                    var document = pair.Value;
                    if (!File.Exists(document.Location))
                    {
                        documents.TryRemove(pair.Key, out _);
                        continue;
                    }

                    if (!document.Echoed || DateTime.UtcNow - document.Opened < retention
                        || documentFunctions.FileIsOpen(document.Location) || documentFunctions.NeedsUpload(document))
                    {
                        continue;
                    }

                    try
                    {
                        File.SetAttributes(document.Location, FileAttributes.Normal);
                        File.Delete(document.Location);
                        documents.TryRemove(pair.Key, out _);
                        logger.Debug(document.Location + " was removed from the echo folder");
                    }
                    catch (Exception exception)
                    {
                        logger.Error(exception, "Echo cleanup could not remove " + document.Location);
                    }
                }
            }

            documentManager.Save();
        }
    }
}
