/*
 * Sends shipment tracking for Jet orders to Jet and then refreshes each order from Jet. DoWork
 * reads shipment rows since the last run date from a stored procedure and nests them into one
 * Shipment per merchant order, each holding its shipments and their items. It then puts each
 * Shipment to Jet and passes the order Jet returns to the order service. Thrown errors are logged
 * and passed to AddError; collected TaskErrors are emailed, and this class never sets Failed
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.EnterpriseLibrary.Logging;
using Calvino.IntegrationLibrary.Jet;
using Calvino.OrderLibrary;
using SyteFen.BLL;
using System.Configuration;
using VaultDbModel;
using System.Data.Entity.Core.Objects;
using Calvino.ProductLibrary;


namespace SyteFen.MarketplaceProcessor.Jet
{
    /// <summary>
    /// Update the tracking information on all jet orders
    /// </summary>
    public class JetProcessTrackingUpdates : BaseWorker
    {

        /// <summary>
        /// Read from the JetCommandTimeout app setting in the constructor and applied, in seconds,
        /// to the stored-procedure query.
        /// </summary>
        private int CommandTimeout;

        readonly string ConfigFileName = "3P.Config";


        /// <summary>
        /// Constructor
        /// </summary>
        public JetProcessTrackingUpdates()
        {
            if (TaskErrors == null)
                TaskErrors = new List<string>();

            // Construction throws if JetCommandTimeout is missing from the section, or if its
            // value is not an integer.
            AppSettingsSection appSettings = ConfigUtil.GetConfigFileSection(ConfigFileName, "appSettings");
            CommandTimeout =  Convert.ToInt32(appSettings.Settings["JetCommandTimeout"].Value);

        }

        public override void DoWork()
        {
            // startTime is replaced just below; endTime is taken again right before the work
            // starts, so the next window begins there.
            DateTime startTime = DateTime.Now;
            DateTime endTime = DateTime.Now;

            // With no previous run, only the last hour is read; otherwise reading resumes from the
            // stored run date.
            if (TaskLastRunDate == null)
            {
                startTime = DateTime.Now.AddHours(-1);
            }
            else
            {
                startTime = TaskLastRunDate.Value;
            }


            endTime = DateTime.Now;






            try
            {
                LogHelper.LogEnter();


                List<spGetJetShipmentDetails_Result> results = GetJetShipmentDetails(startTime);

                List<Shipment> ShipmentList = MapDbRsultsToShipmentObjects(results);

                PutAndPersistShipmentData(ShipmentList);



                LogHelper.LogExit();
            }
            catch (Exception err)
            {
                LogHelper.LogError(err);
                // TaskStatus is not set here, so the finally block decides the status from
                // TaskErrors and the current status.
                AddError("An error occurred while DoWork.<br />Error: " + err.Message);
            }
            finally
            {
              
                // Each collected error becomes one HTML list item in the email; Unkown is replaced
                // only when nothing set a status during the run.
                if (TaskErrors.Any())
                {
                    // Send error email
                    StringBuilder body = new StringBuilder();
                    body.Append("Errors while perofrming sears GetOrders<br />");
                    body.Append("<ul>");

                    foreach (var error in TaskErrors)
                    {
                        body.Append("<li>" + error + "</li>");
                    }

                    body.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, "JetTrackingUpdates", body.ToString());

                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                }
                else
                {
                    if (TaskStatus == TaskStatusEnum.Unkown)
                        TaskStatus = TaskStatusEnum.Completed;
                }


                // For failed and cancelled status reset the run date so we re-process
                // Otherwise make sure we update our run date
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled)
                {
                    TaskLastRunFileDate = startTime;
                    TaskLastRunDate = startTime;
                }
                else
                {
                    TaskLastRunFileDate = endTime;
                    TaskLastRunDate = endTime;
                }
            }
        }


        /// <summary>
        /// Get All Jet Details for Shipments By LastRunDate
        /// </summary>
        /// <param name="LastRunDate"></param>
        /// <returns>List<spGetJetShipmentDetails_Result></returns>
        public List<spGetJetShipmentDetails_Result> GetJetShipmentDetails(DateTime LastRunDate)
        {
            LogHelper.LogEnter();

            using (VaultDbContext VaultDbContext = new VaultDbContext())
            {

                VaultDbContext.Database.CommandTimeout = CommandTimeout;

                ObjectResult<spGetJetShipmentDetails_Result> dbResults = VaultDbContext.spGetJetShipmentDetails(LastRunDate);

                LogHelper.LogExit();

                return dbResults.ToList();

            }
        }


        /// <summary>
        /// Map All results From GetJetShipmentDetails To Shipment Objects
        /// </summary>
        /// <param name="dbResults"></param>
        /// <returns>List<Shipment></returns>
        public List<Shipment> MapDbRsultsToShipmentObjects(List<spGetJetShipmentDetails_Result> dbResults)
        {
            LogHelper.LogEnter();

            var DistintList = dbResults.GroupBy(p => p.merchant_order_id).Select(s => s.FirstOrDefault()).ToList();



            List<Shipment> ShipmentList = new List<Shipment>();




            foreach (spGetJetShipmentDetails_Result DistinctOrder in DistintList)
            {


                Shipment shipment = new Shipment{ alt_order_id = DistinctOrder.alt_order_id.ToString(), merchant_order_id = DistinctOrder.merchant_order_id  };


                // Deduplication runs over all rows before the filter by order, e.g. rows (order M,
                // shipment 5, item 7) and (order M, shipment 5, item 8) give order M one shipment
                // 5 with items 7 and 8.
                var shpmentList = dbResults.GroupBy(p => p.alt_shipment_id).Select(s => s.FirstOrDefault()).Where(w=>w.merchant_order_id == DistinctOrder.merchant_order_id).ToList();

             

                List<Shipments> shipments = new List<Shipments>();

                foreach (var DistinctShipment in  shpmentList)
                {
                    // Dates go through StringUtil.FormatJetDateTime, and the shipment id is sent
                    // as a string.
                    Shipments  ship = new Shipments{carrier = DistinctShipment.carrier, carrier_pick_up_date =StringUtil.FormatJetDateTime(DistinctShipment.carrier_pick_up_date), expected_delivery_date =StringUtil.FormatJetDateTime(DistinctShipment.expected_delivery_date), response_shipment_date =StringUtil.FormatJetDateTime(DistinctShipment.response_shipment_date), response_shipment_method = DistinctShipment.response_shipment_method, ship_from_zip_code = DistinctShipment.ship_from_zip_code, shipment_tracking_number = DistinctShipment.shipment_tracking_number, alt_shipment_id =DistinctShipment.alt_shipment_id.ToString() };
                    
                    

                    var shipItems = dbResults.GroupBy(p => p.alt_shipment_item_id).Select(s => s.FirstOrDefault()).Where(w=>w.alt_shipment_id == DistinctShipment.alt_shipment_id  ).ToList();
                    
                 
                    List<Shipment_Items > items = new List<Shipment_Items>();

                    foreach (var shipItem in shipItems)
                    {
                        Shipment_Items si = new Shipment_Items{ alt_shipment_item_id = shipItem.alt_shipment_item_id.ToString(), days_to_return = StringUtil.NullableInt(shipItem.days_to_return), merchant_sku = shipItem.merchant_sku, response_shipment_cancel_qty = shipItem.response_shipment_cancel_qty, response_shipment_sku_quantity = shipItem.response_shipment_sku_quantity, RMA_number = shipItem.RMA_number};

                        //add Nested orverride obj
                        if (shipItem.address1 != null)
                        {
                          // return_location is set only when the row has address1; otherwise it
                          // keeps its default.
                          ShipmentReturnLocation  override_Object = new ShipmentReturnLocation{address1 = shipItem.address1, address2 = shipItem.address2, city = shipItem.city, zip_code= shipItem.zip_code, state = shipItem.state };

                            si.return_location = override_Object;
                        }
                       



                        items.Add(si);

                        // Reassigned on each pass, so after the loop it holds every item; a
                        // shipment with no item rows never gets the array set.
                        ship.shipment_items = items.ToArray();
                    }


                


                    shipments.Add(ship);

                    shipment.shipments = shipments.ToArray();
                }

              
                ShipmentList.Add( shipment);

            }


            LogHelper.LogExit();

            return ShipmentList;

         
        }

        /// <summary>
        /// Put And Persist Shipment Data
        /// </summary>
        /// <param name="ShipmentList"></param>
        public void PutAndPersistShipmentData(List<Shipment> ShipmentList)
        {
            LogHelper.LogEnter();

            JetConfigHelper configHelper = new JetConfigHelper(ConfigFileName);
            ApiConfig config = configHelper.GetJetConfig();

            JetWebServiceClient webService = new JetWebServiceClient(config);
            JetOrderService orderService = new JetOrderService(General.ProcessorUserId);



            foreach (Shipment shpmant in ShipmentList)
            {

                try
                {
                    ReportStatus(0, "Writing tracking for " + shpmant.alt_order_id);

                    webService.PutShipOrder(shpmant, shpmant.merchant_order_id);
                    var updatedApiOrder = webService.GetOrderWithOutShipmentDetailsByOrderId(shpmant.merchant_order_id);

                    orderService.ProcessJetOrderChanges(updatedApiOrder, TaskErrors);

                }
                catch (Exception err)
                {
                    LogHelper.LogError(err);
                    AddError("An error occurred while writing tracking for " + shpmant.alt_order_id + ".<br />Error: " + err.Message);
                }  


            }




            LogHelper.LogExit();
        }

    }
}
