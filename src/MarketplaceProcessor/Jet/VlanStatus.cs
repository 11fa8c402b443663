/*
 * Syncs listing statuses from a Jet SKU status report into the VaultDbContext database. DoWork
 * reads the report wait time from 3P.config and gets from BuildSkuStatusMap a fixed list pairing
 * Jet statuses with local status and reason descriptions. It passes that list to
 * SyncJetProductStatusesWithCalvino, which requests one report and updates matching
 * ProductListingSalesChannel rows for the jet channel. In finally, errors are emailed and the task
 * status is settled. The last-run dates then advance to this run, or fall back to the earlier
 * value when the task failed or was cancelled.
 */
namespace SyteFen.MarketplaceProcessor.Jet
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Configuration;
	using Calvino.EnterpriseLibrary;
	using Calvino.ProductLibrary;
	using SyteFen.BLL;

	using Calvino.Order.Entities;
	using Calvino.Order.BLL;

	using Calvino.IntegrationLibrary.Jet;
	using VaultDbModel;
	
	public class JetProductSync : BaseWorker
	{
		string ConfigFileName = "3P.config";
		private int JetReportWaitTime;
		private DateTime CurrentTaskRunDate = DateTime.Now;

		/// <summary>
        /// Constructor function
        /// </summary>
		public JetProductSync()
			: base()
		{

		}

		/// <summary>
		/// main function 
		/// </summary>
		public override void DoWork()
		{
			DateTime lastRunDate = DateTime.Now;
			DateTime currentJobRunDate = DateTime.Now;

			AppSettingsSection AppSettings = ConfigUtil.GetConfigFileSection(ConfigFileName, "appSettings");
			// Runs before the try block, so a missing or non-numeric JetReportWaitTime setting
			// throws straight out of DoWork. In that case there is no AddError call, no error
			// email and no last-run-date update.
			JetReportWaitTime = Convert.ToInt32(AppSettings.Settings["JetReportWaitTime"].Value);

			// With no stored date this falls back to one hour before now; the value is used only
			// as the date restored when the run fails or is cancelled.
			if (TaskLastRunDate == null)
			{
				lastRunDate = DateTime.Now.AddHours(-1);
			}
			else
			{
				lastRunDate = (DateTime)TaskLastRunDate;
			}
			// Becomes the new last-run date unless the task failed or was cancelled.
			currentJobRunDate = DateTime.Now;

			try
			{
				LogHelper.LogEnter();

				var SkuStatusMaps = BuildSkuStatusMap();
				SyncJetProductStatusesWithCalvino(SkuStatusMaps);

				LogHelper.LogExit();
			}
			catch (Exception ex)
			{
				LogHelper.LogError(ex);
				this.AddError("An error occured while DoWork.<br />Error: " + ex.Message);
				// Rethrown after recording, so the caller still sees the exception; finally runs
				// first and, since an error was just added, sends the email.
				throw;
			}
			finally
			{
				if (TaskErrors.Any())
				{
					var sbBody = new StringBuilder();
					sbBody.Append("Errors while performing " + TaskName + "<br />");
					sbBody.Append("<ul>");
					foreach (var strErrorMsg in TaskErrors) {
						sbBody.Append("<li>" + strErrorMsg + "</li>");
					}
					sbBody.Append("</ul>");
					Calvino.EnterpriseLibrary.Email.SendErrorEmail(General.ProcessorName, TaskName, sbBody.ToString());

					// If we didn't Fail, set task status to CompletedWithErrors
					if (TaskStatus == TaskStatusEnum.Unkown) {
						TaskStatus  = TaskStatusEnum.CompletedWithErrors;
					}
				}
				else if (TaskStatus == TaskStatusEnum.Unkown) {
					TaskStatus  = TaskStatusEnum.Completed;
				}

				// Any status other than Failed or Cancelled, including CompletedWithErrors, moves
				// both dates forward to currentJobRunDate.
				if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled) {
					// reset the last run date to old date to redo everything next time the task run.
					TaskLastRunFileDate = lastRunDate;
					TaskLastRunDate = lastRunDate;
				}
				else {
					TaskLastRunFileDate = currentJobRunDate;
					TaskLastRunDate = currentJobRunDate;
				}
			}
		}

		/// <summary>
		/// Requests one status report from Jet, then for each map entry selects the report items
		/// with that status. It updates their listing rows in a fresh VaultDbContext and saves once
		/// per entry. Because each entry commits separately, an exception partway through leaves
		/// the earlier entries' changes saved.
		/// </summary>
		public void SyncJetProductStatusesWithCalvino(List<SkuStatusHelperModel> SkuStatusMaps)
		{
			LogHelper.LogEnter();

			JetConfigHelper jetConfigHelper = new JetConfigHelper(ConfigFileName, false, "");
			Calvino.IntegrationLibrary.Jet.JetConfig jetConfig = jetConfigHelper.GetJetConfig();

			JetWebServiceClient jetClient = new JetWebServiceClient(jetConfig);
			string ResultUrl = jetClient.CreateJetStatusReport(ReportType.ByStatus, JetReportWaitTime);
			List<SkuReportItem> skuReportItems = jetClient.GetSkuStatusesReportByUrl(ResultUrl);

			foreach (SkuStatusHelperModel SkuStatusMap in SkuStatusMaps)
			{
				// Items are matched to a map entry by status alone; substatus plays no part in the
				// choice.
				var currSKuReportItems = skuReportItems.Where(w => w.SkuStatuAndSubStatus.status == SkuStatusMap.skuStatus);
				if (currSKuReportItems != null && currSKuReportItems.Count() > 0)
				{
					#region Build each listing
					using (VaultDbContext ctx = new VaultDbContext())
					{
						// Looked up by description text, so these strings must equal the stored
						// descriptions exactly. Entries without a ProductListingReason give a null
						// Reason, and the reason id is then left unchanged.
						ProductListingStatus Status = ctx.ProductListingStatus.FirstOrDefault(w => w.Description == SkuStatusMap.ProductListingStatus);
						ProductListingStatusReason Reason = ctx.ProductListingStatusReasons.FirstOrDefault(w => w.Description == SkuStatusMap.ProductListingReason);
						// The channel name is lowercased before comparing with "jet", so any
						// casing of it matches.
						SalesChannel SalesChannel = ctx.SalesChannels.FirstOrDefault(w => w.Name.ToLower() == "jet");

						foreach (var currSKuReportItem in currSKuReportItems)
						{
							// The report's productId is used as the ProductListingId; a
							// non-numeric value throws and ends the whole sync.
							long ProductId = Convert.ToInt64(currSKuReportItem.productId);

							ProductListingSalesChannel pls = ctx.ProductListingSalesChannels.FirstOrDefault(w => w.ProductListingId == ProductId && w.SalesChannelId == SalesChannel.SalesChannelId);
							if (pls != null)
							{
								pls.ProductListingStatusId = Status.ProductListingStatusId;
								if (Reason != null) {
									pls.ProductListingStatusReasonId = Reason.ProductListingStatusReasonId;
								}

								//Below section was added so we can start to use sub status ids and producer reject table.
								if (currSKuReportItem.SkuStatuAndSubStatus.substatus != null && currSKuReportItem.SkuStatuAndSubStatus.substatus.Count() > 0) {
									// One reject row per substatus string is queued each time an
									// item is processed, without checking for existing rows.
									foreach (var subStatus in currSKuReportItem.SkuStatuAndSubStatus.substatus) {
										ProductListingSalesChannelReject reject = new ProductListingSalesChannelReject { 
											CreateUser = 1,
											ModifyUser = 1,
											ProductListingSalesChannelId = pls.ProductListingSalesChannelId,
											ReasonDescription = subStatus
										};
										ctx.ProductListingSalesChannelRejects.Add(reject);
									}
								
								}
							}
							else
							{
								// Report items with no listing row for the jet channel are only
								// logged; no row is created.
								LogHelper.LogInfo("Jet ProductId not Found: " + currSKuReportItem.productId);
							}
						}
						ctx.SaveChanges();	
					}
					#endregion Build each listing
				}				
			}

			LogHelper.LogExit();
		}

		/// <summary>
		/// Excluded appears in two entries, which are applied in list order. Excluded listings
		/// therefore end with the later entry's reason, and their substatus rejects are added once
		/// per entry.
		/// </summary>
		public List<SkuStatusHelperModel> BuildSkuStatusMap()
		{								
			return new List<SkuStatusHelperModel> {		
				new SkuStatusHelperModel { skuStatus = SkuStatus.Available_For_Purchase, ProductListingStatus = "Active" },
				new SkuStatusHelperModel { skuStatus = SkuStatus.Excluded, ProductListingStatus = "Inactive", ProductListingReason = "Unable to populate Listing details" },
				new SkuStatusHelperModel { skuStatus = SkuStatus.Under_Jet_Review, ProductListingStatus = "Pending" },
				new SkuStatusHelperModel { skuStatus = SkuStatus.Unauthorized, ProductListingStatus = "Inactive", ProductListingReason = "Not Authorized for Marketplace/SalesChannel" },
				new SkuStatusHelperModel { skuStatus = SkuStatus.Excluded, ProductListingStatus = "Inactive", ProductListingReason = "Excluded – Marketplace Removed Listing" },
				new SkuStatusHelperModel { skuStatus = SkuStatus.Archived, ProductListingStatus = "Inactive", ProductListingReason = "Archived/Unavailable for Purchase" }
				};
		}
	}

	/// <summary>
	/// Pairs one Jet SkuStatus with the local status and optional reason descriptions that are used
	/// to find database rows by text.
	/// </summary>
	public class SkuStatusHelperModel
	{
		public SkuStatus skuStatus { get; set; }
		public string ProductListingStatus { get; set; }
		public string ProductListingReason { get; set; }
	}
}
