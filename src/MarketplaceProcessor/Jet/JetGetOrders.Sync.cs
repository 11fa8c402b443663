/*
 * Adds a step to the JetGetOrders partial class that has the Jet order repository cancel internal
 * orders whose Jet orders are cancelled, acting as the processor user, and then reports how many
 * it cancelled. Any exception is logged and recorded as a task error instead of being rethrown.
 */
using System;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Repositories;

namespace SyteFen.MarketplaceProcessor.Jet
{
    public partial class JetGetOrders
    {
        /// <summary>
        /// The internal orders take the state of their Jet orders: those Jet cancelled are cancelled.
        /// </summary>
        public void SyncInternalOrdersWithJet()
        {
            LogHelper.LogEnter();
            try
            {
                using (var jetOrderRepo = new JetOrderRepository())
                {
                    // The repository does the cancelling and returns the count, which is used only
                    // in the status message.
                    int cancelled = jetOrderRepo.CancelInternalOrdersOfCancelledJetOrders(BLL.General.ProcessorUserId);
                    ReportStatus(0, cancelled + " internal orders cancelled as Jet cancelled them");
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                AddError("An error occured while attemping to SyncInternalOrdersWithJet. Error: " + ex.Message);
            }
            // The catch swallows the exception, so this exit log runs on failure too and stays
            // paired with LogEnter.
            LogHelper.LogExit();
        }
    }
}
