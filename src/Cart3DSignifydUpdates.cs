/*
 * Runs as a scheduled worker that sends orders awaiting fraud review to Signifyd and then pulls
 * back results for cases already open. DoWork creates the shared web service client, calls
 * SubmitNewCases before UpdatePendingCases, and in its finally block turns any errors collected
 * through AddError into an HTML email report and records the run status and dates. SubmitNewCases
 * reads cases with internal status "Awaiting Submission", builds each request body with
 * BuildSignifydCaseJson from stored procedure results, submits it and logs the returned case id,
 * marking the case "Error" when a step fails. UpdatePendingCases fetches each case needing
 * updates, writes the returned fields back and emails a notification when the repository reports a
 * change. Each repository use opens and disposes its own Cart3DOrderRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using VaultDbModel;
using VaultDataLayer.Repositories;
using Calvino.IntegrationLibrary.Cart3D;
using SyteFen.BLL;
using Newtonsoft.Json;
using Calvino.EnterpriseLibrary;
using Email = Calvino.EnterpriseLibrary.Email;
using Calvino.IntegrationLibrary.Cart3D.SignifydCase;
using Newtonsoft.Json.Linq;

namespace SyteFen
{
    /// <summary>
    /// Relies on BaseWorker for TaskName, TaskStatus, TaskErrors, the last-run dates and the
    /// AddError, ReportStatus, SleepThread and OverallTaskStatus helpers. Errors are collected
    /// rather than thrown, so failures caught inside the per-case loops are logged and processing
    /// continues with the next case.
    /// </summary>
    class Cart3DSignifydUpdates : BaseWorker
    {
        /// <summary>
        /// Client shared by both case methods. It is set only for the duration of DoWork, so
        /// SubmitNewCases and UpdatePendingCases must run from inside DoWork or they hit a null
        /// reference.
        /// </summary>
        private Cart3dWebServiceClient _webService;

        public Cart3DSignifydUpdates()
            : base()
        {
        }

        public override void DoWork()
        {
            // Captured before any work, so both last-run dates record when this run started, not
            // when it finished.
            DateTime dt = DateTime.Now;
            // Both start as Unkown, so OverallTaskStatus still receives a defined value for a step
            // that never returned.
            TaskStatusEnum submitNewCasesStatus = TaskStatusEnum.Unkown;
            TaskStatusEnum updateCasesStatus = TaskStatusEnum.Unkown;
            _webService = new Cart3dWebServiceClient();

            // The two steps run in this fixed order. Each catches its own exceptions, so this
            // outer catch only sees failures outside them, such as a ReportStatus call made before
            // a step's own try block.
            try
            {
                //Submit New Cases to Signifyd
                submitNewCasesStatus = SubmitNewCases();

                //Update Pending Cases
                updateCasesStatus = UpdatePendingCases();
            }
            catch (Exception e)
            {
                AddError("An error occured while DoWork. Error: " + e.Message);
            }
            finally
            {
                // Any error added by either step routes the run to this branch, even one the step
                // recovered from. The computed step statuses are therefore ignored whenever
                // TaskErrors is non-empty.
                if (TaskErrors.Any())
                {
                    StringBuilder sbReport = new StringBuilder();
                    // The report is HTML: a heading line followed by one list item per collected
                    // error, with each error's text inserted as it stands.
                    sbReport.Append("Errors while performing " + TaskName + "<br />");
                    sbReport.Append("<ul>");
                    foreach (string error in TaskErrors)
                    {
                        sbReport.Append("<li>" + error + "</li>");
                    }

                    sbReport.Append("</ul>");
                    // The same report goes out twice: once through the standard error email, and
                    // once directly to a fixed alerts address from the processor address.
                    Email.SendErrorEmail(General.ProcessorName, TaskName, sbReport.ToString());
                    Email.SendEmail("alerts.team@company.example", null, General.ProcessorEmailAddress, "Cart3DSignifydUpdates Errors", sbReport.ToString());
                    // Only an unset status is changed to CompletedWithErrors. A status already
                    // set, such as Failed, is left as it is.
                    if (TaskStatus == TaskStatusEnum.Unkown)
                    {
                        TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    // With no errors, the run status is derived from the two step results. Both
                    // methods return their initial Unkown, so the outcome depends on how
                    // OverallTaskStatus combines those values.
                    TaskStatus = OverallTaskStatus(new TaskStatusEnum[] { submitNewCasesStatus, updateCasesStatus });
                }

                //Save the task finished status
                //Update record in ProcessorTasks with last run date
                TaskLastRunDate = dt;
                // TaskLastRunDate advances on every run, but the file date advances only when the
                // run is not marked Failed. A run with errors gets CompletedWithErrors unless a
                // status was already set, so in that case the file date still moves forward.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    TaskLastRunFileDate = dt;
                }

                // Dropping the client here ends its lifetime with the run, and the next DoWork
                // creates a fresh one.
                _webService = null;
            }
        }

        #region "SignifydCase Methods"

        private TaskStatusEnum UpdatePendingCases()
        {
            ReportStatus(0, "Getting Case Updates");
            // status is not reassigned below. Problems are reported only through AddError, which
            // DoWork checks before using this return value.
            TaskStatusEnum status = TaskStatusEnum.Unkown;
            try
            {
                string error = null;

                List<Cart3DOrderSignifydCase> cart3DOrderSignifydCases = new List<Cart3DOrderSignifydCase>();
                // ToList runs the query inside the using block, before the repository is disposed.
                // The web calls below then happen with no repository open.
                using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                {
                    cart3DOrderSignifydCases = rep.GetCart3DOrderSignifydCasesNeedingUpdates().ToList();
                }

                ReportStatus(0, "Getting updates for " + cart3DOrderSignifydCases.Count.ToString() + " Cases");
                foreach (Cart3DOrderSignifydCase cart3DOrderSignifydCase in cart3DOrderSignifydCases)
                {
                    ReportStatus(0, "Getting Status for Cart3DOrderId " + cart3DOrderSignifydCase.Cart3DOrderId.ToString());
                    // CaseId.Value throws when a case has no Signifyd id, and that exception
                    // escapes the loop to the outer catch, so the remaining cases are not
                    // processed in this run. The out error and the returned case are checked
                    // independently: an error is logged, and a non-null case is still applied.
                    SignifydCase signifydCase = _webService.GetSignifydCase(cart3DOrderSignifydCase.CaseId.Value.ToString(), out error);
                    if (!string.IsNullOrEmpty(error))
                    {
                        AddError("Get Case for Cart3DOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + " Error: " + error);
                    }

                    // A null case that came with an error produces two log entries: the call error
                    // above and the NULL message below.
                    if (signifydCase != null)
                    {
                        // Starts false so that a failed database update below never triggers a
                        // notification.
                        bool hasChanged = false;
                        //Log results from GetCase Info
                        try
                        {
                            using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                            {
                                // Stores the uuid, headline, guarantee and review dispositions,
                                // status, both scores and the update time from Signifyd. It sets
                                // hasChanged through the out parameter, and that flag alone
                                // decides whether an email is sent.
                                rep.UpdateCart3DOrderSignifydCaseId(cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId, signifydCase.uuid, signifydCase.headline, signifydCase.guaranteeDisposition,
                                                                    signifydCase.reviewDisposition, signifydCase.status, signifydCase.score, signifydCase.adjustedScore, signifydCase.updatedAt,
                                                                    General.ProcessorUserId, out hasChanged);
                            }
                        }
                        catch (Exception e)
                        {
                            AddError("Error updating Cart3dOrderSignifydCase for Id " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + ": " + e.Message);
                        }

                        // One email is sent per run in which the repository reports a change, so a
                        // case whose fields change on several runs sends several emails.
                        if (hasChanged)
                        {
                            try
                            {
                                //Get order info
                                string assignedUserEmail = null;
                                // A fresh repository is opened because the update above used its
                                // own instance, which is already disposed.
                                using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                                {
                                    Cart3DOrder cart3DOrder = rep.FindById(cart3DOrderSignifydCase.Cart3DOrderId);
                                    if (cart3DOrder != null)
                                    {
                                        var assignedUserId = cart3DOrder.AssignedUserId;
                                        // Either the order or its assigned user detail may be
                                        // missing. Either case leaves assignedUserEmail null, and
                                        // the message then goes to the alerts address only.
                                        assignedUserEmail = cart3DOrder.AssignedUserDetail != null ? cart3DOrder.AssignedUserDetail.EmailAddress : null;
                                    }
                                }

                                string ccEmails = "alerts.team@company.example";
                                if (!string.IsNullOrEmpty(assignedUserEmail))
                                {
                                    // Example: an assigned user with an address yields the alerts
                                    // address, then "; ", then that address, as one
                                    // semicolon-separated string.
                                    ccEmails += "; " + assignedUserEmail;
                                }

                                using (EmailRepository rep = new EmailRepository())
                                {
                                    // Sender, template key and recipient list are fixed. The
                                    // subject and body vary only by signifydCase.orderId, and no
                                    // other field of the case affects the wording.
                                    rep.SendEmail("SignfydDeclineNotification", "processor@company.example", ccEmails, null, "Signifyd Declined BuyCALVINO Order " + signifydCase.orderId,
                                                    "Signifyd Declined BuyCALVINO Order " + signifydCase.orderId + "<br />Please review and handle as needed.", General.ProcessorUserId);
                                }
                            }
                            catch (Exception e)
                            {
                                AddError("Error sending Decline notification for Cart3dOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + ": " + e.Message);
                            }                           
                        }
                    }
                    else
                    {
                        AddError("Get Case for Cart3DOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + " is NULL");
                    }
                }
            }
            catch (Exception e)
            {
                // Reached by failures outside the per-case catches, such as the initial query or a
                // missing CaseId. Cases already processed keep their updates.
                AddError("Error Updating Pending Cases: " + e.Message);
            }

            return status;

        }

        private TaskStatusEnum SubmitNewCases()
        {
            ReportStatus(0, "Getting Cases Awaiting Submission");
            // As in UpdatePendingCases, status stays Unkown. Failures flow through AddError and
            // the per-case "Error" internal status instead.
            TaskStatusEnum status = TaskStatusEnum.Unkown;

            try
            {
                string error = null;
                //Get the cases that need to be submitted to Signifyd
                List<Cart3DOrderSignifydCase> cart3DOrderSignifydCases = new List<Cart3DOrderSignifydCase>();
                using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                {
                    // Picks up only cases carrying this exact internal status. Cases this method
                    // marks "Error" are given a different internal status from the one queried
                    // here.
                    cart3DOrderSignifydCases = rep.GetCart3DOrderSignifydCasesByInternalStatus("Awaiting Submission").ToList();
                }

                ReportStatus(0, "Submitting " + cart3DOrderSignifydCases.Count.ToString() + " Cases to Signifyd");
                // The count check only guards the pause at the end, since with no cases the loop
                // would already do nothing.
                if (cart3DOrderSignifydCases.Count > 0)
                {
                    foreach (Cart3DOrderSignifydCase cart3DOrderSignifydCase in cart3DOrderSignifydCases)
                    {
                        // hasError and internalStatusLog are reset for each case.
                        // internalStatusLog keeps the last message written, and that message is
                        // what gets stored with the Error status.
                        bool hasError = false;
                        string internalStatusLog = null;
                        ReportStatus(0, "Submitting case for Cart3DOrderId " + cart3DOrderSignifydCase.Cart3DOrderId.ToString());
                        //First Get the case info json
                        string json = BuildSignifydCaseJson(cart3DOrderSignifydCase.Cart3DOrderId, out error);
                        // A build failure always comes with null json. Such a case therefore also
                        // falls into the empty JSON branch below, which overwrites
                        // internalStatusLog and adds a second error entry.
                        if (!string.IsNullOrEmpty(error))
                        {
                            internalStatusLog = "Build JSON Case for Cart3DOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + " Error: " + error;
                            AddError(internalStatusLog);
                            hasError = true;
                            error = null;
                        }

                        //Build the request
                        if (!string.IsNullOrEmpty(json))
                        {
                            // A null id means no case was created. The id and the out error are
                            // handled independently, so an id returned alongside an error is still
                            // logged and the case is still marked Error.
                            int? responseSignifydCaseId = _webService.SubmitNewCaseToSignifyd(json, out error);
                            if (!string.IsNullOrEmpty(error))
                            {
                                hasError = true;
                                internalStatusLog = "Submit Case for Cart3DOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + " Error: " + error;
                                AddError(internalStatusLog);
                            }

                            if (responseSignifydCaseId != null)
                            {
                                try
                                {
                                    //Log the Signifyd Case Id
                                    using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                                    {
                                        // This is the only place the returned id is stored. If it
                                        // fails, the case is marked Error and the returned id
                                        // survives only in the log message.
                                        rep.LogCart3DOrderSignifydCaseId(cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId, (int)responseSignifydCaseId, General.ProcessorUserId);
                                    }
                                }
                                catch (Exception e)
                                {
                                    hasError = true;
                                    // The null test inside this message always takes the Value
                                    // branch, because this block runs only for a non-null id.
                                    internalStatusLog = "Log SignifydCaseId for Cart3DOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + " Error: " + e.Message + Environment.NewLine +
                                                         "SignifydCaseId Returned: " + (responseSignifydCaseId == null ? "" : responseSignifydCaseId.Value.ToString());
                                    AddError(internalStatusLog);
                                }
                            }
                        }
                        else
                        {
                            hasError = true;
                            // Example: for a case whose build failed, AddError first receives the
                            // build error and then this message. Only this second text reaches the
                            // stored status log.
                            internalStatusLog = "Build JSON Case for Cart3DOrderSignifydCaseId " + cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId.ToString() + " Error: JSON is empty";
                            AddError(internalStatusLog);
                        }

                        if (hasError)
                        {
                            // Cases with no error are not touched here, so their internal status
                            // is whatever LogCart3DOrderSignifydCaseId leaves. A failure in this
                            // update is not caught per case and ends the loop through the outer
                            // catch.
                            using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                            {
                                rep.UpdateCart3DOrderSignifydCaseIdInternalStatus(cart3DOrderSignifydCase.Cart3DOrderSignifydCaseId, "Error", internalStatusLog, General.ProcessorUserId);
                            }
                        }
                    }

                    //Sleep a thread before ending task
                    SleepThread(1);
                }
            }
            catch (Exception e)
            {
                // The message carries both the outer message and the full text of the innermost
                // exception. Reaching here stops submission of the remaining cases.
                AddError("SubmitNewCases Error: " + e.Message + Environment.NewLine + "BaseException: " + e.GetBaseException().ToString());
            }

            return status;
        }
        #endregion

        #region "SignifydCase Build Methods"
        //This is for testing the JSON only
        private string BuildTestSignifydCaseJson(out string error)
        {
            // Builds one fixed sample case with every section filled, using the same object model
            // and Serialize.ToJson as BuildSignifydCaseJson. Only CreatedAt varies, taking the
            // current time.
            error = null;
            string json = null;

            try
            {
                SignifySubmitCase signifySubmitCase = new SignifySubmitCase();

                signifySubmitCase.Purchase = new Purchase();
                signifySubmitCase.Purchase.BrowserIpAddress = "203.0.113.38";
                signifySubmitCase.Purchase.OrderId = "TEST ORDER";
                //Format date as "2018-06-15T10:15:26-06:00"
                signifySubmitCase.Purchase.CreatedAt = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss") + "-06:00";
                signifySubmitCase.Purchase.PaymentGateway = "stripe";
                signifySubmitCase.Purchase.PaymentMethod = PaymentMethod.CARD;
                signifySubmitCase.Purchase.AvsResponseCode = "Y";
                signifySubmitCase.Purchase.CvvResponseCode = "M";
                signifySubmitCase.Purchase.OrderChannel = OrderChannel.WEB;
                // The total 2.11 is set independently of the single product priced at 2.00;
                // nothing here derives one value from the other.
                signifySubmitCase.Purchase.TotalPrice = 2.11;

                List<SignidfydProduct> productList = new List<SignidfydProduct>();
                SignidfydProduct signifydProduct = new SignidfydProduct();
                signifydProduct.ItemId = "21817";
                signifydProduct.ItemName = "Kingston Mounting Bracket for Solid State Drive";
                signifydProduct.ItemIsDigital = false;
                signifydProduct.ItemCategory = "Electronics";
                signifydProduct.ItemSubCategory = "Mounting Brackets";
                signifydProduct.ItemUrl = "http://www.shop.example/_p_18792.html";
                signifydProduct.ItemImage = "http://content.etilize.com/500/1025055383.jpg";
                signifydProduct.ItemQuantity = 1;
                signifydProduct.ItemPrice = 2.00;
                productList.Add(signifydProduct);
                signifySubmitCase.Purchase.Products = productList.ToArray();

                signifySubmitCase.Recipient = new Recipient();
                signifySubmitCase.Recipient.FullName = "Jane Sample";
                signifySubmitCase.Recipient.ConfirmationEmail = "jane.sample@mail.example";
                signifySubmitCase.Recipient.ConfirmationPhone = "5555550100";
                signifySubmitCase.Recipient.DeliveryAddress = new DeliveryAddress();
                signifySubmitCase.Recipient.DeliveryAddress.StreetAddress = "100 Sample St";
                signifySubmitCase.Recipient.DeliveryAddress.Unit = "Unit 260";
                signifySubmitCase.Recipient.DeliveryAddress.City = "Austin";
                signifySubmitCase.Recipient.DeliveryAddress.ProvinceCode = "TX";
                signifySubmitCase.Recipient.DeliveryAddress.PostalCode = "78702";

                signifySubmitCase.Card = new Card();
                signifySubmitCase.Card.CardHolderName = "Jane Sample";
                signifySubmitCase.Card.Last4 = "1111";
                signifySubmitCase.Card.ExpiryMonth = 9;
                signifySubmitCase.Card.ExpiryYear = 2021;
                signifySubmitCase.Card.BillingAddress = new BillingAddress();
                signifySubmitCase.Card.BillingAddress.StreetAddress = "100 Sample St";
                signifySubmitCase.Card.BillingAddress.Unit = "Unit 360";
                signifySubmitCase.Card.BillingAddress.City = "Austin";
                signifySubmitCase.Card.BillingAddress.ProvinceCode = "TX";
                signifySubmitCase.Card.BillingAddress.PostalCode = "78702";

                //This is the same as the Recipient
                signifySubmitCase.UserAccount = new UserAccount();
                signifySubmitCase.UserAccount.Email = "jane.sample@mail.example";
                signifySubmitCase.UserAccount.Username = "jane.sample@mail.example";
                signifySubmitCase.UserAccount.Phone = "5555550100";
                signifySubmitCase.UserAccount.AccountNumber = "2";
                signifySubmitCase.UserAccount.AggregateOrderCount = 2;  //times this email has been used
                // The aggregate of 4.22 equals twice the sample total of 2.11, matching the
                // aggregate count of 2.
                signifySubmitCase.UserAccount.AggregateOrderDollars = 4.22;

                json = Serialize.ToJson(signifySubmitCase);


            }
            catch (Exception e)
            {
                // Any exception from building or serializing comes back only as its message, with
                // json left null.
                error = e.Message;
            }

            return json;
        }

        private string BuildSignifydCaseJson(int cart3DOrderId, out string error)
        {
            // Returns the serialized case, or null with error set. SubmitNewCases checks a
            // non-empty error and null json separately.
            string json = null;
            error = null;
            List<spGetCart3DOrderSignifydCaseData_Result> caseInfoList = null;
            List<spGetCart3DOrderSignifydCaseProducts_Result> caseProductInfoList = null;

            try
            {
                using (Cart3DOrderRepository rep = new Cart3DOrderRepository())
                {
                    // Both result sets are loaded in one repository scope before building. The
                    // product list may be empty or null without failing the build.
                    caseInfoList = rep.GetCart3DOrderSignifydCaseData(cart3DOrderId);
                    caseProductInfoList = rep.GetCart3DOrderSignifydCaseProducts(cart3DOrderId);
                }

                // Exactly one case row is required. Zero rows, several rows or a null list all
                // give the same error text and no JSON.
                if (caseInfoList != null && caseInfoList.Count == 1)
                {
                    // SingleOrDefault cannot return null here, because the count is already known
                    // to be one.
                    spGetCart3DOrderSignifydCaseData_Result caseInfo = caseInfoList.SingleOrDefault();
                    SignifySubmitCase signifySubmitCase = new SignifySubmitCase();

                    //First build the Purchase object
                    signifySubmitCase.Purchase = new Purchase();
                    signifySubmitCase.Purchase.BrowserIpAddress = caseInfo.IpAddress;
                    // OrderId carries the invoice number, not the internal order id. CreatedAt on
                    // the next line appends a literal -06:00 offset instead of converting the
                    // date, so an OrderDate of 10:15:26 is always labelled -06:00, whatever zone
                    // it was recorded in.
                    signifySubmitCase.Purchase.OrderId = caseInfo.InvoiceNo;
                    //Format date as "2018-06-15T10:15:26-06:00"
                    signifySubmitCase.Purchase.CreatedAt = caseInfo.OrderDate.ToString("yyyy-MM-dd'T'HH:mm:ss") + "-06:00";
                    signifySubmitCase.Purchase.PaymentGateway = caseInfo.PaymentGateway;
                    // The match ignores case. A value other than credit_card or paypal_account
                    // leaves PaymentMethod at its default. A null PaymentMethod throws here, and
                    // the catch turns that into an error string.
                    switch (caseInfo.PaymentMethod.ToLower())
                    {
                        case "credit_card":
                            signifySubmitCase.Purchase.PaymentMethod = PaymentMethod.CARD;
                            break;
                        case "paypal_account":
                            signifySubmitCase.Purchase.PaymentMethod = PaymentMethod.PAYPAL;
                            break;
                    }
                    signifySubmitCase.Purchase.AvsResponseCode = caseInfo.AvsResponseCode;
                    signifySubmitCase.Purchase.CvvResponseCode = caseInfo.Cvv2ResponseCode;
                    signifySubmitCase.Purchase.TransactionId = caseInfo.TransactionId;
                    // Only web and phone are mapped. Other values keep the default, and a null
                    // channel throws into the catch.
                    switch (caseInfo.OrderChannel.ToLower())
                    {
                        case "web":
                            signifySubmitCase.Purchase.OrderChannel = OrderChannel.WEB;
                            break;
                        case "phone":
                            signifySubmitCase.Purchase.OrderChannel = OrderChannel.PHONE;
                            break;
                    }

                    // OrderAmount is nullable, and .Value throws when it is null, which fails the
                    // whole build.
                    signifySubmitCase.Purchase.TotalPrice = Convert.ToDouble(caseInfo.OrderAmount.Value);

                    //Add the Purchase product info
                    List<SignidfydProduct> productList = new List<SignidfydProduct>();
                    if (caseProductInfoList != null && caseProductInfoList.Count > 0)
                    {
                        SignidfydProduct signifydProduct;
                        foreach (spGetCart3DOrderSignifydCaseProducts_Result orderItem in caseProductInfoList)
                        {
                            signifydProduct = new SignidfydProduct();
                            signifydProduct.ItemId = orderItem.ItemId;
                            signifydProduct.ItemName = orderItem.ItemDescription;
                            // IsDigital.Value likewise fails the build for any product row without
                            // a digital flag.
                            signifydProduct.ItemIsDigital = orderItem.IsDigital.Value;
                            signifydProduct.ItemCategory = orderItem.Category;
                            signifydProduct.ItemSubCategory = orderItem.SubCategory;
                            signifydProduct.ItemUrl = orderItem.ProductUrl;
                            signifydProduct.ItemImage = orderItem.ImageUrl;
                            signifydProduct.ItemQuantity = orderItem.ItemQuantity;
                            signifydProduct.ItemPrice = Convert.ToDouble(orderItem.ItemUnitPrice);
                            productList.Add(signifydProduct);
                        }
                    }
                    // With no product rows, Products is an empty array rather than null.
                    signifySubmitCase.Purchase.Products = productList.ToArray();

                    //Assign the Recipient
                    signifySubmitCase.Recipient = new Recipient();
                    signifySubmitCase.Recipient.FullName = caseInfo.ShipToFullName.ToUpper();
                    signifySubmitCase.Recipient.ConfirmationEmail = caseInfo.BillingEmail;
                    signifySubmitCase.Recipient.ConfirmationPhone = caseInfo.BillingPhoneNumber;
                    signifySubmitCase.Recipient.DeliveryAddress = new DeliveryAddress();
                    signifySubmitCase.Recipient.DeliveryAddress.StreetAddress = caseInfo.ShipmentAddress1.ToUpper();
                    signifySubmitCase.Recipient.DeliveryAddress.Unit = !string.IsNullOrEmpty(caseInfo.ShipmentAddress2) ? caseInfo.ShipmentAddress2.ToUpper() : null;
                    signifySubmitCase.Recipient.DeliveryAddress.City = caseInfo.ShipmentCity.ToUpper();
                    signifySubmitCase.Recipient.DeliveryAddress.ProvinceCode = caseInfo.ShipmentState; //2-Letter ANSI abbr
                    signifySubmitCase.Recipient.DeliveryAddress.PostalCode = caseInfo.ShipmentZipCode;

                    //Assign the Payment Card
                    signifySubmitCase.Card = new Card();
                    signifySubmitCase.Card.CardHolderName = !string.IsNullOrEmpty(caseInfo.CardName) ? caseInfo.CardName : null;
                    // Keeps the last four characters: "4111111111111111" gives "1111". A value of
                    // four or fewer characters is sent whole, and null or empty gives null.
                    signifySubmitCase.Card.Last4 = !string.IsNullOrEmpty(caseInfo.CardNumber) ? (caseInfo.CardNumber.Length > 4 ? caseInfo.CardNumber.Substring(caseInfo.CardNumber.Length - 4) : caseInfo.CardNumber) : null;
                    // Missing expiry parts stay null rather than becoming 0.
                    signifySubmitCase.Card.ExpiryMonth = caseInfo.CardExpirationMonth == null ? (double?)null : Convert.ToDouble(caseInfo.CardExpirationMonth.Value);
                    signifySubmitCase.Card.ExpiryYear = caseInfo.CardExpirationYear == null ? (double?)null : Convert.ToDouble(caseInfo.CardExpirationYear.Value);
                    //Add in the Billing Address Info
                    signifySubmitCase.Card.BillingAddress = new BillingAddress();
                    signifySubmitCase.Card.BillingAddress.StreetAddress = caseInfo.BillingAddress1.ToUpper();
                    signifySubmitCase.Card.BillingAddress.Unit = !string.IsNullOrEmpty(caseInfo.BillingAddress2) ? caseInfo.BillingAddress2.ToUpper() : null;
                    signifySubmitCase.Card.BillingAddress.City = caseInfo.BillingCity.ToUpper();
                    signifySubmitCase.Card.BillingAddress.ProvinceCode = caseInfo.BillingState; //2-Letter ANSI abbr
                    signifySubmitCase.Card.BillingAddress.PostalCode = caseInfo.BillingZipCode;
                    //Leave the Purchase.Source as null for empty optional first party designator

                    //This is the same as the Recipient
                    signifySubmitCase.UserAccount = new UserAccount();
                    // The account section reuses the billing email as both email and username.
                    signifySubmitCase.UserAccount.Email = caseInfo.BillingEmail;
                    signifySubmitCase.UserAccount.Username = caseInfo.BillingEmail;
                    signifySubmitCase.UserAccount.Phone = caseInfo.BillingPhoneNumber;
                    // CustomerId.Value throws when the order has no customer id, which fails the
                    // build.
                    signifySubmitCase.UserAccount.AccountNumber = caseInfo.CustomerId.Value.ToString();
                    // A missing order count or total stays null rather than becoming 0.
                    signifySubmitCase.UserAccount.AggregateOrderCount = caseInfo.CustomerOrderCount == null ? (double?)null : Convert.ToDouble(caseInfo.CustomerOrderCount.Value);
                    signifySubmitCase.UserAccount.AggregateOrderDollars = caseInfo.CustomerOrderTotal == null ? (double?)null : Convert.ToDouble(caseInfo.CustomerOrderTotal.Value);

                    json = Serialize.ToJson(signifySubmitCase);
                }
                else
                {
                    error = "Case Info not found or more than one case info record returned";
                }

            }
            catch (Exception e)
            {
                // Combines the outer message with the full text of the innermost exception. json
                // stays null, because serialization is the last step of the try.
                error = "Error building JSON: " + e.Message + ". Base Exception: " + e.GetBaseException().ToString();
            }
            finally
            {
                caseInfoList = null;
                caseProductInfoList = null;
            }
            return json;
        }
        #endregion
    }

}
