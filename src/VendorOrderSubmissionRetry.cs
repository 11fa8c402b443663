/*
 * Runs as a feed task whose DoWork calls ProcessVendorOrderSubmissionRetries and then records the
 * run start as the last run file date.
 */
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;
using VaultDataLayer.Models;

namespace SyteFen
{
    public partial class VendorOrderSubmissionRetry : BaseFeed
    {
         public VendorOrderSubmissionRetry()
        { }

        public override void DoWork()
        {
            ProcessVendorOrderSubmissionRetries();
            TaskLastRunFileDate = RunStartTime;
        }

        public override void ProcessFeedFile()
        {
            
        }
    }
}
