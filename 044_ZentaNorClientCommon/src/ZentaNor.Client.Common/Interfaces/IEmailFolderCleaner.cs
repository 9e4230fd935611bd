/*
 * Declares a folder cleaner interface that adds no members.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEmailFolderCleaner : IFolderCleaner
    {
    }
}
