/*
 * Synchronizes Zendesk ticket data with the local ticket database and acts on it in one scheduled
 * run. DoWork first prepares the Zendesk client and the cached agent list. It then stages recently
 * updated tickets from Zendesk, runs the database-side ticket, field and assignment processing,
 * and pushes the resulting field changes back to Zendesk in batches. Next it parses vendor
 * shipment notification text into carrier and tracking numbers to record vendor order packages,
 * and queues an out-of-office reply for tickets a customer updated outside business hours. Errors
 * are gathered through AddError without stopping the run, mailed as one HTML list at the end, and
 * the last-run dates then set the window for the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Calvino.IntegrationLibrary.Zendesk;
using SyteFen.BLL;
using VaultDataLayer.Models;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Newtonsoft.Json.Linq;
using OrderRepository = VaultDataLayer.Repositories.OrderRepository;

namespace SyteFen {
    /// <summary>
    /// Scheduled worker whose entry point is DoWork. The fields below live on the instance, so
    /// whether the agent cache and client carry over between runs depends on the cleanup at the end
    /// of DoWork.
    /// </summary>
    public class ProcessZendeskTickets : BaseWorker {
        /// <summary>
        /// Key looked up in TaskParams to find the authorization value passed to the Zendesk web
        /// service client.
        /// </summary>
        private const String PARAM_ZENDESK_AUTHORIZATION_KEY = "ZendeskAuthorizationKey";
        /// <summary>
        /// Matched with Contains against the body of the second comment returned for a ticket. Any
        /// change in wording changes which earlier comments count as an out-of-office reply in
        /// ProcessZendeskTicketCommentUpdates.
        /// </summary>
        private const String OUT_OF_OFFICE_MESSAGE = "Thank you for contacting BuyCALVINO Customer Service. Your message is very important to us and we would like to " +
            "answer all of your questions. One of our Customer Service Representatives will address your questions and concerns during our next regular business day.";
        /// <summary>
        /// Zendesk users treated as agents. SetupTaskAndWebService loads it only when null, so it
        /// is kept across runs until DoWork clears it, and the next run then reloads it.
        /// </summary>
        private List<TicketAgent> _ticketAgents;

        /// <summary>
        /// Created in SetupTaskAndWebService when null and set back to null at the end of every
        /// DoWork, so each run builds a fresh client with the current key.
        /// </summary>
        private ZendeskWebServiceClient _zendeskClient;
        private String _zendeskAuthorizationKey;
        /// <summary>
        /// Reset at the start of each run and passed to the repository procedures as the run's
        /// timestamp, so every update written in one run carries the same value.
        /// </summary>
        DateTime CurrentTaskRunDate = DateTime.Now;

        /// <summary>
        /// Column separator for the tab-delimited ticket export built by CreateBulkTicketExportFile
        /// and CreateBulkZendeskTicketFile.
        /// </summary>
        String del = "\t";


        /// <summary>
        /// Setup must run first because every later step uses _zendeskClient or _ticketAgents. An
        /// exception from any step before comment processing jumps to the catch and skips the
        /// remaining steps, but the finally block still mails errors and sets the last-run dates.
        /// </summary>
        public override void DoWork() {
            CurrentTaskRunDate = DateTime.Now;
            // With no recorded previous run, a fixed starting point is used for the comment-update
            // window.
            var lastModifyDate = TaskLastRunDate.HasValue ? TaskLastRunDate.Value : new DateTime(2019, 3, 27, 16, 30, 0);
            // Captured before any work, so tickets changed while the run is in progress fall
            // inside the next run's window rather than being missed.
            var end = DateTime.Now;
            try {
                SetupTaskAndWebService();
                PerformZendeskUpdates();
                ProcessVendorShipments();
                ReportStatus(0, "Processing Ticket Comments updated since " + lastModifyDate.ToLongDateString() + " " + lastModifyDate.ToLongTimeString());

                // Subtracts ten minutes so consecutive windows overlap. For example, a previous
                // run recorded at 14:00 makes this run look at comment updates since 13:50.
                var updatedSince = lastModifyDate.AddMinutes(-10);
                // The agent list is needed to tell agent comments from customer comments. Without
                // it the comment step is skipped and the task is marked Failed, which also keeps
                // the last-run dates from advancing.
                if(_ticketAgents != null && _ticketAgents.Any()) {
                    ProcessZendeskTicketCommentUpdates(updatedSince);
                } else {
                    AddError("Ticket Agents not populated");
                    TaskStatus = TaskStatusEnum.Failed;
                }

                // When the previously recorded run time is PM and this run's start is AM, the
                // agent cache is dropped so the next run reloads agents from the database. For
                // example, a previous run at 23:50 followed by this run starting at 00:05.
                if (TaskLastRunFileDate.Value.ToString("tt") == "PM" && end.ToString("tt") == "AM") {
                    _ticketAgents = null;
                }
            } catch (Exception err) {
                AddError("An error occurred while DoWork." +
                          "<br />Error: " + err.Message +
                          "<br />Base Exception: " + err.GetBaseException().ToString() + Environment.NewLine);
            } finally {
                // Dropping the client here makes SetupTaskAndWebService build a new one on the
                // next run.
                _zendeskClient = null;

                // Every message collected by AddError during the run is sent as one HTML bulleted
                // list. A run that otherwise completed is downgraded to CompletedWithErrors.
                if (TaskErrors.Any()) {
                    var errorText = new StringBuilder();
                    errorText.Append("Errors while performing " + TaskName + "<br />");
                    errorText.Append("<ul>");
                    foreach (var error in TaskErrors) {
                        errorText.Append("<li>" + error + "</li>");
                    }

                    errorText.Append("</ul>");

                    Calvino.EnterpriseLibrary.Email.SendEmail("processor-alerts@mail.example", null, General.ProcessorEmailAddress, "Process Zendesk Tickets Errors", errorText.ToString());

                    if (TaskStatus == TaskStatusEnum.Completed) {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                } else if (TaskStatus == TaskStatusEnum.Completed) {
                    TaskStatus = TaskStatusEnum.Completed;
                }

                // A failed or cancelled run keeps both dates at the old window start, so the next
                // run repeats the same window. Otherwise both move to the time captured when this
                // run began.
                if (TaskStatus == TaskStatusEnum.Failed || TaskStatus == TaskStatusEnum.Cancelled) {
                    TaskLastRunFileDate = lastModifyDate;
                    TaskLastRunDate = lastModifyDate;
                } else {
                    TaskLastRunFileDate = end;
                    TaskLastRunDate = end;
                }
            }
        }

        #region ProcessZendeskTicketFields

        /// <summary>
        /// Staging must finish before the database processing, and changes are sent to Zendesk only
        /// when that processing reports Completed.
        /// </summary>
        private void PerformZendeskUpdates() {
            // Neither called method changes its returned status from Completed. Their failures are
            // recorded through AddError instead, so these checks pass unless an exception escapes.
            var updateStatus = GetZendeskTicketsUpdatedRecently();
            if (updateStatus == TaskStatusEnum.Completed || updateStatus == TaskStatusEnum.CompletedWithErrors) {

                updateStatus = ProcessZendeskTicketUpdates();
                if (updateStatus == TaskStatusEnum.Completed) {
                    SendUpdatesToZendesk();
                }
            }
        }

        /// <summary>
        /// Runs three database steps in a fixed order, each with its own repository and its own try
        /// block. A failure in one is recorded and the next still runs. The returned status stays
        /// Completed either way.
        /// </summary>
        private TaskStatusEnum ProcessZendeskTicketUpdates() {
            var status = TaskStatusEnum.Completed;

            ReportStatus(0, "Processing Ticket Updates");

            try {
                using (var db = new TicketRepository()) {
                    db.PerformZendeskTicketUpdates(CurrentTaskRunDate);
                }

            } catch (Exception err) {
                AddError("An error occured Performing Zendesk Ticket Updates: " + err.Message);
            }
            try {
                using (var db = new TicketRepository()) {
                    db.ProcessTicketFieldUpdates(CurrentTaskRunDate);
                }

            } catch (Exception err) {
                AddError("An error occured Processing Ticket Field Updates: " + err.Message);
            }

            try {
                using (var db = new TicketRepository()) {
                    db.ProcessTicketAssignments(CurrentTaskRunDate);
                }

            } catch (Exception err) {
                AddError("An error occured Processing Ticket Assignments: " + err.Message);
            }

            return status;
        }

        /// <summary>
        /// Reads pending field updates and turns them into batch JSON payloads. It sends each
        /// payload through UpdateManyZendeskTickets and records the returned job id against the
        /// update ids that payload covered.
        /// </summary>
        private TaskStatusEnum SendUpdatesToZendesk() {
            var status = TaskStatusEnum.Completed;
            ReportStatus(0, "Sending Updates to Zendesk");

            //get updates to process and send
            List<spGetZendeskTicketFieldUpdates_Result> zendeskTicketFieldUpdates = null;
            try {
                using (var db = new TicketRepository()) {
                    zendeskTicketFieldUpdates = db.GetZendeskTicketFieldUpdates();
                }
            } catch (Exception err) {
                AddError("An error occured getting Zendesk ticket field updates: " + err.Message);
                // A read failure returns Failed at once; nothing is sent and no rows are marked.
                status = TaskStatusEnum.Failed;
                return status;
            }

            //build list of updates  - return updates to process
            if (zendeskTicketFieldUpdates != null && zendeskTicketFieldUpdates.Any()) {
                ReportStatus(0, string.Format("Processing {0} Updates", zendeskTicketFieldUpdates.Count));

                List<string> zendeskTicketFieldUpdatesJson; List<string> ticketFieldUpdateIds;
                // The two output lists are filled in parallel, so index i of the id list names
                // exactly the update rows whose JSON sits at index i.
                BuildZendeskUpdatesJson(zendeskTicketFieldUpdates, out zendeskTicketFieldUpdatesJson, out ticketFieldUpdateIds);

                if (zendeskTicketFieldUpdatesJson != null) {
                    for (int i = 0; i < zendeskTicketFieldUpdatesJson.Count(); i++) {
                        ZendeskJobStatus zendeskJobResult = null;

                        string errorDesc = null;
                        try {
                            // The error description output is not examined here; only a returned
                            // job result counts as success.
                            zendeskJobResult = _zendeskClient.UpdateManyZendeskTickets(zendeskTicketFieldUpdatesJson[i], out errorDesc);
                        } catch (Exception err) {
                            AddError("An error occured Sending Update to Zendesk : " + err.Message);
                        }

                        //update records to show what was sent
                        if (zendeskJobResult != null) {
                            using (var db = new TicketRepository()) {
                                // ticketFieldUpdateIds[i] is a single comma-and-space joined
                                // string such as "12, 13, 14", passed as one argument.
                                db.UpdateTicketFieldUpdateStatus(zendeskJobResult.job_status.id, "Submitted", CurrentTaskRunDate, ticketFieldUpdateIds[i]);
                            }
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Groups update rows by ticket, builds one JSON ticket object per group, and packs up to
        /// 100 ticket objects into each "tickets" payload. Payloads and matching id strings come
        /// back in parallel lists. An unknown field title throws out of the method, and
        /// SendUpdatesToZendesk does not catch it. It therefore reaches DoWork's catch, and the
        /// remaining steps of that run are skipped.
        /// </summary>
        private void BuildZendeskUpdatesJson(List<spGetZendeskTicketFieldUpdates_Result> zendeskUpdates, out List<String> outputZendeskTicketFieldUpdatesJson, out List<String> outputTicketFieldUpdateIds) {
            outputZendeskTicketFieldUpdatesJson = new List<String>();
            outputTicketFieldUpdateIds = new List<String>();
            try {
                List<string> ticketFieldUpdateIds = new List<string>();
                List<string> ticketFieldUpdateJson = new List<string>();

                // The grouping key includes TicketId, ZendeskTicketId and ZendeskTicketUrl, so all
                // field changes for one ticket end up in a single JSON object.
                var groupedUpdates = (from d in zendeskUpdates
                                      group d by new { d.TicketId, d.ZendeskTicketId, d.ZendeskTicketUrl } into g
                                      select new { g.Key.TicketId, g.Key.ZendeskTicketId, g.Key.ZendeskTicketUrl, Records = g.ToList() }).ToList();

                var groupCount = 0;
                foreach (var Tickets in groupedUpdates) {
                    string zendeskTicketId = Tickets.ZendeskTicketId.ToString();
                    string ticketId = Tickets.TicketId.ToString();

                    var sbCustomFieldUpdates = new List<string>();
                    var sbFieldUpdates = new List<string>();

                    foreach (var ticketField in Tickets.Records) {
                        string zendeskTicketFieldId = ticketField.ZendeskTicketFieldId.ToString();
                        string ticketFieldTitle = ticketField.TicketFieldTitle.ToString();
                        string ticketFieldValue = ticketField.TicketFieldUpdateValue;

                        // Titles are compared in lower case. The two internal titles become
                        // entries of the custom_fields array with the value quoted as a string.
                        // "assignee" becomes a top-level assignee_id property whose value is
                        // written unquoted, so it must be numeric text for the payload to be valid
                        // JSON.
                        switch (ticketFieldTitle.ToLower()) {
                            case "vault internal order id":
                            case "vault internal assigned user":
                                // Example: field id 360 with value A17 gives {"id": 360, "value":
                                // "A17"}.
                                sbCustomFieldUpdates.Add("{" + String.Format("\"id\": {0}, \"value\": \"{1}\"", zendeskTicketFieldId, ticketFieldValue) + "}");
                                break;
                            case "assignee":
                                // Example: value 42 gives "assignee_id": 42.
                                sbFieldUpdates.Add(String.Format("\"{0}\": {1}", ticketFieldTitle.ToLower() + "_id", ticketFieldValue));
                                break;
                            default:
                                throw new Exception("Ticket Field not defined");
                        }
                        ticketFieldUpdateIds.Add(ticketField.TicketFieldUpdateId.ToString());
                    }

                    // Example of a finished object: { "id": 555, "assignee_id":
                    // 42,"custom_fields": [{"id": 360, "value": "A17"}]}.
                    if (sbCustomFieldUpdates.Any() || sbFieldUpdates.Any()) {
                        var jsonBuilder = new StringBuilder();
                        jsonBuilder.Append("{ \"id\": " + zendeskTicketId);
                        if (sbFieldUpdates.Any()) {
                            jsonBuilder.Append(", " + String.Join(", ", sbFieldUpdates.ToArray()));
                        }

                        if (sbCustomFieldUpdates.Any()) {
                            jsonBuilder.Append(",\"custom_fields\": [" + String.Join(", ", sbCustomFieldUpdates.ToArray()) + "]");
                        }
                        jsonBuilder.Append("}");

                        ticketFieldUpdateJson.Add(jsonBuilder.ToString());
                    }

                    //manage to 100 tickets
                    groupCount++;
                    // A payload is flushed every 100 groups and once more at the last group. With
                    // 250 groups this yields payloads of 100, 100 and 50 tickets. With exactly 200
                    // groups the modulo branch handles both flushes, so no empty payload is added.
                    if ((groupCount % 100) == 0) {
                        outputTicketFieldUpdateIds.Add(String.Join(", ", ticketFieldUpdateIds.ToArray()));
                        outputZendeskTicketFieldUpdatesJson.Add("{ \"tickets\": [ " + String.Join(", ", ticketFieldUpdateJson.ToArray()) + "] }");
                        ticketFieldUpdateIds.Clear();
                        ticketFieldUpdateJson.Clear();
                    } else if (groupCount == groupedUpdates.Count()) {
                        outputTicketFieldUpdateIds.Add(String.Join(", ", ticketFieldUpdateIds.ToArray()));
                        outputZendeskTicketFieldUpdatesJson.Add("{ \"tickets\": [ " + String.Join(", ", ticketFieldUpdateJson.ToArray()) + "] }");
                    }
                }
            } catch (Exception err) {
                throw err;
            }
        }
        #endregion

        #region GetTickets 


        /// <summary>
        /// Empties the staging tables, then pages through Zendesk's recently-updated ticket
        /// results, handing each page's raw JSON to ProcessZendeskTicketJson. The loop ends when
        /// the client returns null, when there is no next_page, or when a page fails to parse.
        /// Per-ticket problems on a page do not stop paging.
        /// </summary>
        private TaskStatusEnum GetZendeskTicketsUpdatedRecently() {

            var status = TaskStatusEnum.Completed;

            String result = null;
            String error = null;

            ReportStatus(0, "Fetching Tickets Updated in last 30 minutes");

            //clear out staging table
            using (var db = new TicketRepository()) {
                // Truncation comes first so staging holds only the tickets fetched in this run.
                db.TruncateZendeskStagingTables();
            }

            bool boolRun = true;
            string next_page = null;
            while (boolRun) {

                // next_page starts null for the first request. The raw response text comes back
                // through result and is what gets parsed, while jsonResult supplies the count and
                // the next page link.
                var jsonResult = _zendeskClient.GetZendeskTicketsRecentlyUpdated(next_page, out result, out error);
                if (jsonResult != null) {
                    ReportStatus(0, "Saving " + jsonResult.count.ToString() + " Tickets to Staging Table");
                    if (ProcessZendeskTicketJson(result) == TaskStatusEnum.Failed) {
                        AddError("Process Zendesk Json Failed");
                        boolRun = false;
                    }

                    if (jsonResult.next_page != null) {
                        next_page = jsonResult.next_page.ToString();
                        ReportStatus(0, "Fetch Next Page");
                    } else {
                        boolRun = false;
                    }
                } else {
                    boolRun = false;
                }
            }

            return status;
        }

        /// <summary>
        /// Parses a Zendesk response whose tickets sit in a "results" array and writes each ticket
        /// and its non-empty custom field values to the staging tables. A failure on one ticket is
        /// recorded and gives CompletedWithErrors while the rest continue. A response that cannot
        /// be parsed, or lacks a usable results array, gives Failed.
        /// </summary>
        private TaskStatusEnum ProcessZendeskTicketJson(String jsonResponse) {

            TaskStatusEnum result = TaskStatusEnum.Completed;
            try {
                JArray tickets = (JArray)JObject.Parse(jsonResponse)["results"];

                int count = 0;
                foreach (JToken ticket in tickets) {
                    count++;
                    try {
                        //process ticket
                        String url = ticket["url"].ToString();
                        Int64 id = Convert.ToInt64(ticket["id"].ToString());
                        DateTime created_at = Convert.ToDateTime(ticket["created_at"].ToString());
                        DateTime updated_at = Convert.ToDateTime(ticket["updated_at"].ToString());
                        String subject = ticket["subject"].ToString();
                        String description = ticket["description"].ToString();
                        String priority = ticket["priority"].ToString();
                        String status = ticket["status"].ToString();
                        // assignee_id may be JSON null, whose text is empty, so it is stored as
                        // null instead of being converted. requester_id and group_id get no such
                        // check, so an empty value there throws FormatException and the ticket is
                        // recorded as an error.
                        Int64? assignee_id = ticket["assignee_id"] != null && !String.IsNullOrEmpty(ticket["assignee_id"].ToString()) ? (Int64?)Convert.ToInt64(ticket["assignee_id"].ToString()) : (Int64?)null;
                        Int64 requester_id = Convert.ToInt64(ticket["requester_id"].ToString());
                        Int64 group_id = Convert.ToInt64(ticket["group_id"].ToString());
                        // tags and custom_fields are stored as their raw JSON text rather than
                        // parsed.
                        String tags = ticket["tags"] != null && !String.IsNullOrEmpty(ticket["tags"].ToString()) ? ticket["tags"].ToString().ToString() : null;
                        String custom_fields = ticket["custom_fields"] != null && !String.IsNullOrEmpty(ticket["custom_fields"].ToString()) ? ticket["custom_fields"].ToString().ToString() : null;
                        // Sender address and name are read only when via.source.from has child
                        // values; otherwise both stay null.
                        String from_address = ticket["via"]["source"]["from"].HasValues ? ticket["via"]["source"]["from"]["address"].ToString() : null;
                        String from_name = ticket["via"]["source"]["from"].HasValues ? ticket["via"]["source"]["from"]["name"].ToString() : null;


                        using (TicketRepository db = new TicketRepository()) {
                            db.InsertStagingZendeskTicket(url, id, created_at, updated_at, subject, description,
                                                           priority, status, assignee_id, requester_id, group_id, tags, custom_fields, from_address, from_name);
                        }

                        // Each custom field with a non-empty value gets its own staging row, each
                        // through its own repository. The ticket row is inserted first, so a
                        // failure here leaves that ticket row in place.
                        foreach (JObject customFields in ((JArray)ticket["custom_fields"])) {
                            if (customFields["value"] != null && !String.IsNullOrEmpty(customFields["value"].ToString())) {
                                Int64 zendeskTicketFieldId = Convert.ToInt64(customFields["id"].ToString());
                                String fieldValue = customFields["value"].ToString();

                                using (TicketRepository db = new TicketRepository()) {
                                    db.InsertStagingZendeskTicketCustomField(id, zendeskTicketFieldId, fieldValue);
                                }
                            }
                        }
                    } catch (Exception err) {
                        // If the ticket has no id, building this message throws, and the outer
                        // catch marks the whole page Failed.
                        AddError("An error occured processing ticket id " + ticket["id"].ToString() + " : " + err.Message);
                        result = TaskStatusEnum.CompletedWithErrors;
                    }
                }
            } catch (Exception) {
                AddError("Error occurred while trying to create Bulk Zendesk Ticket File");
                result = TaskStatusEnum.Failed;
            }

        return result;
        }


        /// <summary>
        /// Writes tickets as tab-separated rows to the export, after the header written by
        /// CreateBulkTicketExportFile. No rows are written if the header file could not be created.
        /// The running count, starting at 1, is passed as each row's identifier.
        /// </summary>
        private void CreateBulkZendeskTicketFile(FileExport fileExport, List<Calvino.IntegrationLibrary.Zendesk.Result> tickets) {
            try {
                int count = 0;

                if (CreateBulkTicketExportFile(fileExport)) {
                    foreach (Calvino.IntegrationLibrary.Zendesk.Result ticket in tickets) {
                        count++;
                        try {

                            StringBuilder sb = new StringBuilder();
                            sb.Append(ticket.url + del);
                            sb.Append(ticket.id + del);
                            sb.Append(ticket.created_at + del);
                            sb.Append(ticket.updated_at + del);
                            sb.Append(ticket.subject + del);
                            // The description is wrapped in double quotes so embedded tabs or line
                            // breaks stay in one column for readers that honour quoting.
                            sb.Append("\"" + ticket.description + "\"" + del);
                            sb.Append(ticket.priority + del);
                            sb.Append(ticket.status + del);
                            sb.Append(ticket.assignee_id + del);
                            sb.Append(ticket.requester_id + del);
                            sb.Append(ticket.group_id + del);
                            sb.Append(ticket.tags + del);
                            sb.Append(ticket.custom_fields + del);
                            // Reads through via.source.from; a null at any step throws, and the
                            // inner catch leaves that row unwritten.
                            sb.Append(ticket.via.source.from.address + del);
                            sb.Append(ticket.via.source.from.name);
                            fileExport.WriteRowToFile(sb.ToString(), count.ToString());
                        } catch (Exception err) {
                            var test = err.Message;
                        }

                    }
                }
            } catch (Exception) {
                AddError("Error occurred while trying to create Bulk Zendesk Ticket File");
            }
        }

        /// <summary>
        /// Writes the 15 column names in the same order as the row fields and creates the file. If
        /// creation throws, it records the error and returns false.
        /// </summary>
        private Boolean CreateBulkTicketExportFile(FileExport fileExport) {
            try {
                StringBuilder sb = new StringBuilder();
                sb.Append("url" + del);
                sb.Append("id" + del);
                sb.Append("created_at" + del);
                sb.Append("updated_at" + del);
                sb.Append("subject" + del);
                sb.Append("description" + del);
                sb.Append("priority" + del);
                sb.Append("status" + del);
                sb.Append("assignee_id" + del);
                sb.Append("requester_id" + del);
                sb.Append("group_id" + del);
                sb.Append("tags" + del);
                sb.Append("custom_fields" + del);
                sb.Append("from_address" + del);
                sb.Append("from_name");

                fileExport.CreateFile(sb.ToString());
            } catch (Exception err) {
                AddError("An error occured while trying to create Export File: " + err.Message);
                return false;
            }

            return true;
        }
        #endregion

        #region ProcessVendorShipments
        /// <summary>
        /// Reads vendor shipment notifications due by now and parses each notification's text for a
        /// single carrier and tracking number. A package is saved only when parsing found both
        /// values.
        /// </summary>
        private void ProcessVendorShipments() {
            try {
                ReportStatus(0, "Process Vendor Shipment Notifications");
                List<spGetVendorShipmentsToProcess_Result> shipments = new List<spGetVendorShipmentsToProcess_Result>();
                using (var db = new TicketRepository()) {
                    shipments = db.GetVendorShipmentsToProcess(DateTime.Now);
                }


                ReportStatus(0, "Processing " + shipments.Count.ToString() + " Notifications");
                Boolean addedPackage = false;
                String carrier = null;
                String trackingNo = null;
                foreach (spGetVendorShipmentsToProcess_Result shipment in shipments) {
                    try {
                        var fullDescription = shipment.Description.Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
                        var descSplit = shipment.Description.Split(new string[] { "-------------------------------", "_____" }, StringSplitOptions.RemoveEmptyEntries);

                        string[] descLines = null;
                        string delimiter = null;
                        // The dashed separator is checked first, so text containing both markers
                        // uses the dashed split. Each format is paired with its own line
                        // separator, used later to split the tracking block into lines.
                        if (shipment.Description.Contains("-------------------------------")) {
                            descLines = shipment.Description.Split(new string[] { "-------------------------------" }, StringSplitOptions.RemoveEmptyEntries);
                            delimiter = "\n";
                        } else if (shipment.Description.Contains("_____")) {
                            descLines = shipment.Description.Split(new string[] { "_____" }, StringSplitOptions.RemoveEmptyEntries);
                            delimiter = "\t \n";
                        }

                        // Reset for each shipment because these three variables are shared across
                        // loop iterations and read in the finally block.
                        carrier = null;
                        trackingNo = null;
                        addedPackage = false;

                        if (descLines != null && descLines.Any()) {
                            foreach (var descLine in descLines) {
                                // A shipment section is used only when it mentions "td#" exactly
                                // once. A section with several occurrences clears the values, logs
                                // the count and ends the scan with nothing saved.
                                if (descLine.ToLower().Contains("the following items were included in this shipment:")) {
                                    var descLines2 = descLine.Split(new string[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);

                                    var count = System.Text.RegularExpressions.Regex.Matches(descLine.ToLower(), "td#").Count;
                                    if (System.Text.RegularExpressions.Regex.Matches(descLine.ToLower(), "td#").Count == 1) {

                                        //get line record with carrier / tracking info
                                        foreach (var descLine2 in descLines2) {
                                            // Inside the paragraph holding the "warehouse -
                                            // tracking # - ship via" header, the first line that
                                            // is not the header is taken as the data line.
                                            if (descLine2.ToLower().Contains("warehouse - tracking # - ship via")) {
                                                foreach (var descLine3 in descLine2.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries)) {
                                                    if (!descLine3.ToLower().Contains("warehouse - tracking # - ship via")) {
                                                        // The data line is split on hyphens: the first word
                                                        // of the second piece is the tracking number, and
                                                        // the trimmed third piece is the carrier. Example:
                                                        // "WH1 - ABC123 - Ground Freight" gives tracking
                                                        // ABC123 and carrier "Ground Freight". Fewer than
                                                        // three pieces throws, which the per-shipment catch
                                                        // records.
                                                        var carrierTracking = descLine3.Split('-');
                                                        trackingNo = carrierTracking[1].Trim().Split(new string[] { "\n", " " }, StringSplitOptions.RemoveEmptyEntries)[0];
                                                        carrier = carrierTracking[2].Trim();
                                                        addedPackage = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    } else {

                                        addedPackage = false;
                                        carrier = null;
                                        trackingNo = null;

                                        ReportStatus(0, "PO " + shipment.PoNumber + " ZendeskTicketID " + shipment.ZendeskTicketId + " has " + System.Text.RegularExpressions.Regex.Matches(descLine.ToLower(), "td#").Count + " TD Part numbers in shipment info");
                                        break;
                                    }
                                } else if (descLine.ToLower().Contains("the following list shows all of the items on this order:")) {

                                    var count = System.Text.RegularExpressions.Regex.Matches(descLine.ToLower(), "td#").Count;
                                    if (System.Text.RegularExpressions.Regex.Matches(descLine.ToLower(), "td#").Count > 1) {
                                        addedPackage = false;

                                        carrier = null;
                                        trackingNo = null;

                                        ReportStatus(0, "PO " + shipment.PoNumber + " ZendeskTicketID " + shipment.ZendeskTicketId + " has " + System.Text.RegularExpressions.Regex.Matches(descLine.ToLower(), "td#").Count + " TD Part numbers in order info");
                                        break;
                                    } else {
                                        break;
                                    }
                                }
                            }
                        }

                    } catch (Exception err) {
                        // Any parsing failure, including a null Description, is recorded, and the
                        // values are cleared so the finally block cannot save partial or earlier
                        // data.
                        AddError("Error processing notification for PO " + shipment.PoNumber + ": " + err.GetBaseException().ToString());
                        addedPackage = false;

                        carrier = null;
                        trackingNo = null;
                    } finally {
                        // Saving sits in finally so it runs whether parsing ended normally or by
                        // break. ShipDate.Value throws when the date is missing; that exception
                        // leaves the loop, and the outer catch records it, so later shipments in
                        // the list are not processed.
                        if (addedPackage && !String.IsNullOrEmpty(carrier) && !String.IsNullOrEmpty(trackingNo)) {
                            SaveNewPackage(shipment.PoNumber, shipment.ZendeskTicketId.ToString(), shipment.VendorOrderId, carrier, trackingNo, shipment.ShipDate.Value);
                        }
                    }
                }
            } catch (Exception err) {
                AddError("An error occurred attempting to process vendor shipments: " + err.GetBaseException().ToString());
            }
        }

        /// <summary>
        /// Adds a package for the vendor order unless one with the same tracking number already
        /// exists, in which case it only reports status. A new package uses the carrier text as
        /// both code and description and is stamped with the processor user and the "Email" entry
        /// method. It gets one item per vendor order line, with quantity shipped set to quantity
        /// ordered.
        /// </summary>
        private void SaveNewPackage(string poNumber, string zendeskTicketId, int vendorOrderId, string carrier, string trackingNo, DateTime shipDate) {

            VendorOrderPackage package = null;
            List<VendorOrderPackage> packages = null;
            using (OrderRepository repo = new OrderRepository()) {
                packages = repo.GetVendorOrderPackages(vendorOrderId).ToList();
            }

            // The duplicate check is an exact tracking number match among this vendor order's
            // packages, so a repeated notification for the same shipment does not create a second
            // package.
            if (packages != null) {
                package = packages.Where(p => p.TrackingNo == trackingNo).FirstOrDefault();
            }

            if (package == null) {
                //Add new package
                package = new VendorOrderPackage();
                package.ObjectState = ObjectState.Added;
                package.CreateUser = General.ProcessorUserId;
                package.CreateDate = DateTime.Now;
                package.ModifyUser = General.ProcessorUserId;
                package.ModifyDate = DateTime.Now;
                package.EntryMethod = "Email";
                package.VendorOrderId = vendorOrderId;

                Boolean changesMade = false;
                // Each comparison sets changesMade when the incoming value differs from what the
                // new package holds; the save below runs only when changesMade is true.
                if (package.CarrierCode != carrier) {
                    package.CarrierCode = carrier;
                    changesMade = true;
                }

                if (package.CarrierDescription != carrier) {
                    package.CarrierDescription = carrier;
                    changesMade = true;
                }

                if (package.ShipDate != shipDate) {
                    package.ShipDate = shipDate;
                    changesMade = true;
                }

                if (package.TrackingNo != trackingNo) {
                    package.TrackingNo = trackingNo;
                    changesMade = true;
                }

                // A new package is in the Added state, so this branch applies only to packages
                // that are not newly added.
                if (changesMade && package.ObjectState != ObjectState.Added) {
                    package.ModifyDate = DateTime.Now;
                    package.ModifyUser = General.ProcessorUserId;
                    package.ObjectState = ObjectState.Modified;
                }

                //Get all order lines
                if (package.VendorOrderPackageItems.Count == 0) {
                    List<VendorOrderLine> lines = null;
                    using (var repo = new VendorOrderRepository()) {
                        lines = repo.GetVendorOrderLines(vendorOrderId).ToList();
                    }

                    if (lines != null) {
                        foreach (VendorOrderLine line in lines) {
                            VendorOrderPackageItem item = new VendorOrderPackageItem();
                            item.ObjectState = ObjectState.Added;
                            item.CreateDate = DateTime.Now;
                            item.CreateUser = General.ProcessorUserId;
                            item.ModifyDate = DateTime.Now;
                            item.ModifyUser = General.ProcessorUserId;
                            item.MfgPartNo = line.MfgPartNo;
                            item.QtyShipped = line.QtyOrdered;
                            package.VendorOrderPackageItems.Add(item);
                        }
                    }
                }
                //Save Package
                if (changesMade) {
                    using (OrderRepository repo = new OrderRepository()) {
                        try {
                            // A null result from the save is treated as a failure and recorded.
                            if (repo.InsertOrUpdateVendorOrderPackage(package) == null) {
                                AddError("An error occured while trying to save tracking information.  Please contact your system administrator.");
                            }
                        } catch (Exception) {

                        }
                    }
                }
            }
            else {
                ReportStatus(0, "PO " + poNumber + " ZendeskTicketID " + zendeskTicketId + " has tracking logged for tracking no" + trackingNo);
            }
        }
        #endregion

        #region ProcessTicketUpdates

        private void GetSpecificZendeskTicket() {
            Int64 ticketId = 324335;
            String errorDesc = null;

            var result = _zendeskClient.GetZendeskTicketCommentsDesc(ticketId, out errorDesc);
            var comment = result.comments.First();
            var comment2 = result.comments[1];

            var cmtDateDiff = comment.created_at.Subtract(comment2.created_at);
            var cmtMinDiff = cmtDateDiff.Minutes;
        }

        /// <summary>
        /// Selects tickets updated since the given time, keeps those flagged as updated outside
        /// business hours, and decides from each one's Zendesk comments whether to queue an
        /// out-of-office reply. The first comment returned is treated as the most recent. A reply
        /// is queued only when its author is not a known agent, no pending comment update exists,
        /// and the previous comment is not already an out-of-office message. Most other outcomes
        /// are written to the ticket comment log.
        /// </summary>
        private void ProcessZendeskTicketCommentUpdates(DateTime lastModifyDate) {
            try {
                String errorDesc = null;

                List<VaultDbModel.spGetZendeskTicketsRecentlyUpdated_Result> tickets = null;
                try {
                    using (var repo = new VaultDataLayer.Repositories.TicketRepository()) {
                        tickets = repo.GetZendeskTicketsRecentlyUpdated(lastModifyDate);
                    }
                } catch (Exception err) {
                    AddError("An error occurred attempting to get Zendesk Tickets Recently Updated: " + err.Message
                    + " Base Error: " + err.GetBaseException().ToString());
                }


        
        if (tickets != null && tickets.Any()) {
                    // TicketUpdatedOutsideBusinessHours is read with .Value, so a null flag throws
                    // and the outer catch marks the task Failed.
                    if(tickets.Where(t => t.TicketUpdatedOutsideBusinessHours.Value).Any()) {
                    ReportStatus(0, "Reviewing " + tickets.Count().ToString() + " Zendesk tickets recently updated outside of business hours");
                    foreach (spGetZendeskTicketsRecentlyUpdated_Result ticket in tickets.Where(t => t.TicketUpdatedOutsideBusinessHours.Value).ToList()) {
                        try {
                            //get recent comment
                            ZendeskTicketCommentsResult commentsResults = null;

                            //try a few times
                            Int32 tryCount = 0;
                            Boolean commentResultsComplete = false;
                            // Makes up to four requests. An error on attempt 1 or 2 is reported as
                            // status and followed by a sleep before retrying. An error on attempt
                            // 3 or 4 is recorded and marks the task Failed. The loop stops as soon
                            // as any result object comes back, even alongside error text.
                            while (!commentResultsComplete && tryCount < 4) {
                                tryCount++;
                                errorDesc = null;
                                commentsResults = _zendeskClient.GetZendeskTicketCommentsDesc(ticket.ZendeskTicketId, out errorDesc);
                                if (!String.IsNullOrEmpty(errorDesc)) {
                                    if (tryCount < 3) {
                                        ReportStatus(0, "Error retrieving comments for TicketId " + ticket.TicketId + " / ZendeskTicketId " + ticket.ZendeskTicketId
                                    + " on Attempt " + tryCount + ". Error: " + errorDesc);
                                        SleepThread(1);
                                    } else {
                                        AddError("Error retrieving comments for TicketId " + ticket.TicketId + " / ZendeskTicketId " + ticket.ZendeskTicketId
                                        + " on Attempt " + tryCount + ". Error: " + errorDesc);
                                        TaskStatus = TaskStatusEnum.Failed;
                                    }
                                }
                                if (commentsResults != null) {
                                    commentResultsComplete = true;
                                }
                            }

                            if (commentsResults != null) {
                                // First() throws on an empty comment list, which the per-ticket
                                // catch records.
                                Comment recentComment = commentsResults.comments.First();
                                if (recentComment != null) {
                                    // Agents are matched by ZendeskUserId against the comment
                                    // author. When an agent wrote it, no reply is queued and only
                                    // a log entry is written.
                                    if (!_ticketAgents.Where(a => a.ZendeskUserId == recentComment.author_id).Any()) {
                                        //get pending updates
                                        List<TicketCommentUpdate> commentUpdates = null;
                                        using (var repo = new VaultDataLayer.Repositories.TicketRepository()) {
                                            commentUpdates = repo.GetTicketCommentUpdatesByStatus(ticket.TicketId, "Pending").ToList();
                                        }

                                        // An existing Pending update for the ticket blocks a
                                        // second one; the pending ids are logged instead.
                                        if (commentUpdates != null && commentUpdates.Any()) {
                                            //there is an exsting comment update
                                            using (var logrepo = new VaultDataLayer.Repositories.TicketRepository()) {
                                                logrepo.CreateTicketCommentLog(ticket.TicketId, "Ticket already has a pending ticket comment update. TicketId: " + ticket.TicketId.ToString() + "TicketCommentUpdateId(s): " + String.Join(", ", commentUpdates.Select(u => u.TicketCommentUpdateId).ToArray()), false, General.ProcessorUserId);
                                            }
                                        } else {
                                            //check to see if there are more than 1 comments on Zendesk ticket
                                            if (commentsResults.comments.Count() > 1) {
                                                //get the second transaction
                                                //if the If the second transaction contains the message BuyCALVINO has sent, then auto-reply loop
                                                Comment secondComment = commentsResults.comments[1];
                                                // If the previous comment contains the out-of-office
                                                // text and the TimeSpan's Minutes value exceeds 15,
                                                // a potential auto-reply loop is logged. If it is 15
                                                // or less, nothing is logged or queued. Without the
                                                // text, the reply is queued.
                                                if (secondComment != null) {
                                                    if (secondComment.body.Contains(OUT_OF_OFFICE_MESSAGE)) {
                                                        var diff = recentComment.created_at.Subtract(secondComment.created_at);
                                                        if (diff.Minutes > 15) {
                                                            //possibly a previously unresolved auto-reply 
                                                            using (var logrepo = new VaultDataLayer.Repositories.TicketRepository()) {
                                                                logrepo.CreateTicketCommentLog(ticket.TicketId, "Ticket previous comment to most recent was BuyCALVINO out of office message. Potential auto-reply loop. Minutes between recent customer comment and out out of office message " + diff.Minutes.ToString(), false, General.ProcessorUserId);
                                                            }
                                                        }
                                                    } else {
                                                        SendOutOfOfficeTicketUpdate(ticket.TicketId);
                                                    }
                                                }
                                            } else {
                                                // A ticket with a single comment has no earlier
                                                // reply to check, so the out-of-office update is
                                                // queued directly.
                                                SendOutOfOfficeTicketUpdate(ticket.TicketId);
                                            }
                                        }
                                    } else {
                                        using (var logrepo = new VaultDataLayer.Repositories.TicketRepository()) {
                                            logrepo.CreateTicketCommentLog(ticket.TicketId, "Ticket last comment was from an agent. TicketCommentId: " + recentComment.id.ToString() + ". AuthorId: " + recentComment.author_id, false, General.ProcessorUserId);
                                        }
                                    }
                                } else {
                                    using (var logrepo = new VaultDataLayer.Repositories.TicketRepository()) {
                                        logrepo.CreateTicketCommentLog(ticket.TicketId, "No recent comment returned for Ticket.", false, General.ProcessorUserId);
                                    }
                                }
                            } else {
                                using (var logrepo = new VaultDataLayer.Repositories.TicketRepository()) {
                                    logrepo.CreateTicketCommentLog(ticket.TicketId, "No comments returned for Ticket", false, General.ProcessorUserId);
                                }
                            }
                        } catch(Exception ex) {
                            AddError("Caught Exception Processing TicketId: " + ticket.TicketId.ToString() + "  Error: " + ex.Message + " Base Error: " + ex.GetBaseException().ToString());
                        }

                    }//end foreach ticket
                  }else {
                        ReportStatus(0, "No tickets to process");
                    }

                }else {
                    ReportStatus(0, "No tickets to process");
                }

            }catch(Exception err){
                AddError("Error occurred in ProcessZendeskTicketCommentUpdates: " + err.Message + " BaseException: " + err.GetBaseException().ToString());
                TaskStatus = TaskStatusEnum.Failed;
            }
        }


        /// <summary>
        /// Writes a log entry flagged true and creates an "OutOfOffice" ticket comment record in
        /// the database, both through one repository; this method itself makes no Zendesk call.
        /// </summary>
        private void SendOutOfOfficeTicketUpdate(int ticketId) {
            using (var logrepo = new VaultDataLayer.Repositories.TicketRepository()) {
                logrepo.CreateTicketCommentLog(ticketId, "Ticket Out Of Office comment update created.", true, General.ProcessorUserId);
                logrepo.CreateTicketComment(ticketId, "OutOfOffice", General.ProcessorUserId);
            }
        }
        #endregion

        /// <summary>
        /// Must run before any step that uses Zendesk or the agent list. The key is reread from
        /// TaskParams on every run, but the client and agent list are created only when their
        /// fields are null, so the agent list persists until DoWork clears it.
        /// </summary>
        private void SetupTaskAndWebService() {

            _zendeskAuthorizationKey = (TaskParams.FirstOrDefault(p => p.Key.Equals(PARAM_ZENDESK_AUTHORIZATION_KEY))).Value;

            if (_zendeskClient == null) {
                _zendeskClient = new ZendeskWebServiceClient(_zendeskAuthorizationKey);
            }

            if (_ticketAgents == null) {
                using (var repo = new VaultDataLayer.Repositories.TicketRepository()) {
                    _ticketAgents = repo.GetTicketAgents().ToList();
                }
            }
        }


    }
}
