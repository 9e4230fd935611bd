/*
 * Data holder that bundles an integer operation code, an item path, a show-message flag and the
 * related SyncItem, with no behavior.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common
{
    public class DelayedFileOperation
    {
        public int Operation { get; set; }
        public string ItemPath { get; set; }
        public bool ShowMessage { get; set; }

        public SyncItem ItemInfo { get; set; }
    }
}
