/*
 * Sets up the main window of a background processing host. It reads its settings from an XML file
 * next to the executable, then trims its tab layout to fit the role those settings name. Main_Load
 * runs the steps in a fixed order: LoadApplicationSettings fills static fields on General
 * (processor name, server location, mail settings, processor user id), and both SetTabVisibility
 * and the window title read those fields. It then calls LoadTasks and enables a Windows Forms
 * timer with a 30-second interval. The long run of TabPage and TextBox fields is the
 * designer-built layout, which mostly pairs one job page with one text box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using VaultDataLayer.Models;
using VaultDbModel;
using SyteFen.BLL;
using SyteFen.Properties;
using Amazon.MWS.Model;

namespace SyteFen
{
    public partial class MainForm : Form
    {
        public bool TryingToStop;

        private BaseWorkers _workers = new BaseWorkers();

        /// <summary>
        /// used to determine if I should reload all tasks in case the table changes while running
        /// </summary>
        private bool reloadTasks;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// General status log for the whole form; LoadApplicationSettings and Main_Load write their
        /// progress lines here through TextToDisplay.
        /// </summary>
        private TextBox txtMsgLog;
        private Label label2;
        private Label lblSetToProcess;
        private CheckBox chkUseLocalFiles;
        private Button btnStop;
        private Button btnRun;
        private Label label1;
        private ComboBox cmbForceTask;
        /// <summary>
        /// A Windows Forms timer, so its Tick events are raised on the UI thread through the
        /// message loop; Main_Load enables it and sets a 30-second interval.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Holds the marketplace page groups; SetTabVisibility hides it first and shows it again
        /// only when the processor name is MarketplaceProcessor.
        /// </summary>
        private Panel pnlMarketplaceProcessor;
        /// <summary>
        /// Second-level tabs inside the marketplace panel, mostly one page per channel group; the
        /// marketplace branch of SetTabVisibility removes whole groups from it as well as single
        /// pages from the nested group controls.
        /// </summary>
        private TabControl tabMarketplaceProcessorPages;
        private TabPage tabCnetDataUpdates;
        private TabPage tabChannelAdvisorUpdates;
        private ListBox lstCurrentlyRunning;
        private Label label3;
        private TabControl tabChannelAdvisorTabs;
        private TabPage tabChannelAdvisorListingUpdates;
        private TextBox txtChannelAdvisorListingUpdates;
        private TabPage tabChannelAdvisorGetOrders;
        private TextBox txtChannelAdvisorGetOrders;
        private TabPage tabChannelAdvisorTrackingUpdates;
        private TextBox txtChannelAdvisorTrackingUpdates;
        private TabPage tabChannelAdvisorGetReports;
        private TextBox txtChannelAdvisorGetReports;
        private TabPage tabRakutenUpdates;
        private TabControl tabRakutenTabs;
        private TabPage tabRakutenTrackingUpdates;
        private TextBox txtRakutenTrackingUpdates;
        private TabPage tab3dCart;
        private TabControl tab3dCartTabs;
        private TabPage tab3dCartListingUpdates;
        private TextBox txt3dCartListingUpdates;
        private TabPage tab3dCartGetOrders;
        private TextBox txt3dCartGetOrders;
        private TabPage tab3dCartTrackingUpdates;
        private TextBox txt3dCartTrackingUpdates;
        private TabPage tab3dCartDataMaintenance;
        private TextBox txt3dCartDataMaintenance;
        /// <summary>
        /// Holds the vendor page groups; SetTabVisibility makes it visible only in the
        /// VendorProcessor branch and never hides it, so in the other roles it keeps its designer
        /// state.
        /// </summary>
        private Panel pnlVendorProcessor;
        private TabControl tabVendorProcessorPages;
        private TabPage tabTechData;
        private TabControl tabTechDataTabs;
        private TabPage tabTechDataProduct;
        private TextBox txtTechDataProduct;
        private TabPage tabTechDataAvailability;
        private TextBox txtTechDataAvailability;
        private TabPage tabTechDataPrice;
        private TextBox txtTechDataPrice;
        private TabPage tabSynnexTabs;
        private TabControl tabControl3;
        private TabPage tabSynnexPriceAvailFeed;
        private TextBox txtSynnexPriceAvailFeed;
        private TabPage tabIngramMicroTabs;
        private TabPage tabTestFreaks;
        private TabControl tabTestFreaksTabs;
        private TabPage tabTestFreaksRatingFeed;
        private TextBox txtTestFreaksRatingFeed;
        private TabPage tabAsiPage;
        /// <summary>
        /// Top-level tab control with one page per processor role; SetTabVisibility removes the
        /// pages of the roles this instance does not play, leaving only its own.
        /// </summary>
        private TabControl tabProcessor;
        private TabPage tabSyteFen;
        private TabPage tabVendorProcessor;
        private TabPage tabMarketplaceProcessor;
        private TabPage tab3dCartSignifydCaseUpdates;
        private TextBox txt3dCartSignifydCaseUpdates;
        private TabPage tabNeweggUpdates;
        private TabControl tabNeweggTabs;
        private TabPage tabNeweggListingUpdates;
        private TextBox txtNeweggListingUpdates;
        private TabControl tabAsiTabs;
        private TabPage tabAsiPriceAvailability;
        private TextBox txtAsiPriceAvailbilityFeed;
        private TabPage tabFeedvisor;
        private TextBox txtFeedvisorExport;
        private TabPage tabAmazonUpdates;
        private TabControl tabMarketplaceAmazonUpdates;
        private TabPage tabAmazonRepricer;
        private TextBox txtAmazonRepricer;
        private TabPage tabRakutenAppEagle;
        private TextBox txtRakutenAppEagle;
        private TabPage tabEbayAppEagle;
        private TextBox txtEbayAppEagle;
        private TabPage tabEssendant;
        private TabControl tabEssendantTabs;
        private TabPage tabEssendantPriceAvail;
        private TextBox txtEssendantPriceAvail;
        private TabControl tabVendorIngramMicroTabs;
        private TabPage tabIngramMicroPrice;
        private TextBox txtIngramProductPriceFeed;
        private TabPage tabIngramMicroCatAvail;
        private TextBox txtIngramCategoryFeed;
        private TabPage tabAmazonReportPickup;
        private TextBox txtAmazonReportPickup1;
        private TabPage tabSpRichards;
        private TabControl tabSpRichardsTabs;
        private TabPage tabSpRichardsAvail;
        private TextBox txtSpRichardsAvail;
        private TabPage tabSpRichardsPlaceOrder;
        private TextBox txtSpRichardsPlaceOrder;
        private TabPage tabSpRichardsOrderUpdates;
        private TextBox txtSpRichardsOrderUpdates;
        private TabPage tabWynit;
        private TabControl tabWynitTabs;
        private TabPage tabWynitPriceAvail;
        private TextBox txtWynitPriceAvail;
        private TabPage tabWynitPlaceOrder;
        private TextBox txtWynitPlaceOrder;
        private TabPage tabWynitOrderUpdates;
        private TextBox txtWynitOrderUpdates;
        private TabPage tabAmazonProcessReports;
        private TextBox txtAmazonProcessReports;
        private TabPage tabScheduledExports;
        private TextBox txtScheduledExports;
        private TabPage tabEbayTransactionUpdates;
        private TextBox txtEbayTransactionUpdates;
        private TabPage tabPayPalTransactionUpdates;
        private TextBox txtPayPalTransactionUpdates;
        private TabPage tabSpRichardsPrice;
        private TextBox txtSpRichardsPrice;
        private TabControl tabSyteFenTabs;
        private TabPage tabEcommOrderTests;
        private TextBox txtEcommOrderTests;
        private TabPage tabVendorOrderUpdates;
        private TabPage tabACD;
        private TabControl tabACDTabs;
        private TabPage tabACDPriceAvail;
        private TextBox txtACDPriceAvail;
        private TabPage tabNewWave;
        private TabControl tabNewWaveTabs;
        private TabPage tabNewWavePriceAvail;
        private TextBox txtNewWavePriceAvail;
        private TabPage tabACDPlaceOrder;
        private TabPage tabACDOrderUpdates;
        private TextBox txtACDPlaceOrder;
        private TextBox txtACDOrderUpdates;
        private TabPage tabTestFreaksReviewExport;
        private TextBox txtTestFreaksReviewExport;
        private TextBox textBox8;
        private TabPage tabDouglasStewart;
        private TabControl tabDouglasStewartTabs;
        private TabPage tabDouglasStewartPriceAvail;
        private TextBox txtDouglasStewartPriceAvail;
        private TabPage tabSearsUpdates;
        private TabControl tabSearsTabs;
        private TabPage tabSearsListingUpdates;
        private TextBox txtSearsListingsUpdates;
        private TabPage tabSearsGetOrders;
        private TextBox txtSearsOrderUpdates;
        private TabPage tabSearsTrackingUpdates;
        private TextBox txtSearsTrackingUpdates;
        private TabPage tabSearsProcessReports;
        private TextBox txtSearsProcessReports;
        private TabPage tabSunriseTabs;
        private TabControl tabSunrisePriceAvail;
        private TabPage tabPage1;
        private TextBox txtSunrisePriceAvail;
        private TabPage tabAbritech;
        private TabControl tabAbritechPriceAvail;
        private TabPage tabPage6;
        private TextBox txtArbitechPriceAvail;
        private TabPage tabBlueStar;
        private TabPage tabPage7;
        private TextBox txtBlueStarPriceAvail;
        private TabPage tabSynnexCat;
        private TextBox txtSynnexCat;
        private TabPage tabSynnexInventory;
        private TextBox txtSynnexInventory;
        private TabPage tabSuppliesNetwork;
        private TabControl tabSuppliesNetworkPriceAvail;
        private TabPage tabPage8;
        private TextBox txtSuppliesNetworkPriceAvail;
        private TabPage tabIngramMicroQtyAvail;
        private TextBox txtIngramQtyFeed;
        private TextBox txtVendorOrderUpdates;
        private TabPage tabVendorTrackingUpdates;
        private TextBox txtVendorTrackingUpdates;
        private TabPage tabDAndH;
        private TabControl tabDAndHTabs;
        private TabPage tabDAndHPriceAvail;
        private TextBox txtDAndHPriceAvailFeed;
        private TabPage tabDAndHCategory;
        private TextBox txtDAndHCat;
        private TabControl tabBlueStarTabs;
        private TabPage tabBlueStarPriceAvail;
        private TextBox txtBlueStarPriceAvailability;
        private TabPage tabBlueStarPlaceOrder;
        private TextBox txtBlueStarPlaceOrder;
        private TabPage tabBlueStarOrderUpdates;
        private TextBox txtBlueStarOrderUpdates;
        private TabPage tabProductCarrierShipWeightUpdate;
        private TextBox txtProductCarrierShipWeightUpdate;
        private TabPage tabKeystone;
        private TabControl tabKeystoneCTRL;
        private TabPage tabKeystonePriceAvail;
        private TextBox txtKeystonePriceAvailFeed;
        private TabPage tabNotions;
        private TabPage tabScanSource;
        private TabPage tabTransamerican;
        private TabControl tabMyersCTRL;
        private TabPage tabNotionsProduct;
        private TextBox txtNotionsProductFeed;
        private TabPage tabNotionsPriceAvail;
        private TextBox txtNotionsPriceAvailFeed;
        private TabControl tabScanSourceCTRL;
        private TabPage tabScanSourcePriceAvailFeed;
        private TextBox txtScanSourcePriceAvailFeed;
        private TabControl tabTransamericanCTRL;
        private TabPage tabTransamericanAvail;
        private TextBox txtTransamericanAvailFeed;
        private TabPage tabFileUploadProcessorUpdates;
        private TextBox txtFileUploadProcessor;
        private TabPage tabAutomaticOrderProcessor;
        private TextBox txtAutomaticOrderProcessor;
        private TabPage tabEssendantPlaceOrder;
        private TabPage tabEssendantOrderUpdate;
        private TextBox txtEssendantUpdateOrders;
        private TextBox txtEssendantOrderPlacement;
        private TabPage tabRakutenInventoryExport;
        private TextBox txtRakutenInventoryExport;
        private TabPage tabAmazonListingUpdates;
        private TextBox txtAmazonListingUpdates;
        private TabPage tabProductProcessor;
        private TextBox txtProductProcessor;
        private TabPage TabJet;
        private TabControl tabJetTabs;
        private TabPage tabJetListingUpdate;
        private TabPage tabGetJetOrder;
        private TextBox textJetListingUpdate;
        private TextBox textJetGetOrders;
        private TabPage tabJetProductSync;
        private TextBox textJetProductSync;
        private TabPage tabShipSync;
        private TextBox textJetShipSync;
        private TabPage tabJetReturn;
        private TextBox textJetReturns;
        private TabPage tabJetRefunds;
        private TextBox textJetRefunds;
        private TabPage tabNeweggReportPickups;
        private TextBox txtNeweggReportPickups;
        private TabPage tabNeweggReportProcessor;
        private TextBox txtNeweggReportProcessor;
        private TabPage tabTransamericanProductFeed;
        private TabPage tabTransamericanDimesionsFeed;
        private TextBox txtTransamericanProductFeed;
        private TextBox txtTransamericanDimensionsFeed;
        private TabPage tabCALVINOEmailProcessor;
        private TextBox txtCALVINOEmailProcessor;
        private TabPage tabSSI;
        private TabControl tabSSITabs;
        private TabPage tabSSIProduct;
        private TextBox txtSSIProduct;
        private TabPage tabSSIAvailability;
        private TextBox txtSSIAvailability;
        private TabPage tabSSIPrice;
        private TextBox txtSSIPrice;
        private TabPage tabSSIPlaceOrder;
        private TextBox txtSSIPlaceOrder;
        private TabPage tabSSIOrderUpdates;
        private TextBox txtSSIOrderUpdates;
        private TabPage tabInvoice;
        private TextBox txtSSIInvoice;
        private TabPage tabWalmart;
        private TabControl tabWalmartTabs;
        private TabPage tabWalmartListingUpdates;
        private TextBox txtWalmartListingUpdates;
        private TabPage tabWalmartGetOrders;
        private TextBox txtWalmartGetOrders;
        private TabPage tabWalmartTrackingUpdates;
        private TextBox txtWalmartTrackingUpdates;
        private TabPage tabWalmartFeedAndItemStatus;
        private TextBox txtWalmartFeedAndItemStatus;
        private TabPage tabWalmartReportProcessing;
        private TextBox txtWalmartReportProcessing;
        private TabPage tabRakutenGetOrders;
        private TextBox txtRakutenGetOrders;
        private TabPage tabRakutenGetPayments;
        private TextBox txtRakutenGetPayments;
        private TabPage tabNotionsPlaceOrder;
        private TextBox txtNotionsPlaceOrder;
        private TabPage tabNotionsOrderUpdates;
        private TextBox txtNotionsOrderUpdates;
        private TabPage tabNotionsInvoices;
        private TextBox txtNotionsInvoices;
        private TabPage tab3dCartCustomerUpdates;
        private TextBox txt3dCartCustomerUpdates;
        private TabPage tabAmazonGetOrders;
        private TextBox txtAmazonGetOrders;
        private TabPage tabReturnsProcessor;
        private TextBox txtReturnsProcessor;
        private TabPage tabNeweggGetOrders;
        private TextBox txtNeweggGetOrders;
        private TabPage tabNeweggTrackingUpdates;
        private TextBox txtNeweggTrackingUpdates;
        private TabPage tabRakutenProcessReports;
        private TextBox txtRakutenProcessReports;
        private TabControl tabCnetTabs;
        private TabPage tabCnetTabDataUpdates;
        private TextBox txtCnetDataUpdates;
        private TabPage tabCnetTabLeadUpdates;
        private TextBox txtCnetLeadUpdates;
        private TabPage tabAmazonTrackingUpdates;
        private TextBox txtAmazonTrackingUpdates;
        private TabPage tabZendeskTicketUpdates;
        private TextBox txtZendeskTicketUpdates;
        private TabPage tabAmazonListingDataManagement;
        private TextBox txtAmazonListingDataManagement;
        private TabPage tabCalvino;
        private TabControl tabCalvinoCtrl;
        private TabPage tabCalvinoProductFeed;
        private TextBox txtCalvinoProductFeed;
        private TabPage tabPage3;
        private TextBox textBox2;
        private TabPage tabPage4;
        private TextBox textBox3;
        private TabPage tabFlxpoint;
        private TabControl tabFlpointTab;
        private TabPage tabFlxpointListingUpdates;
        private TextBox txtFlxpointListingUpdates;
        private TabPage tabPage5;
        private TextBox txtFlxpointGetOrders;
        private TabPage tabPage9;
        private TextBox textBox5;
        private TabPage tabPage10;
        private TextBox textBox6;
        private TabPage tabPage11;
        private TextBox textBox7;
        private TabPage tabSalesforceIntegration;
        private TextBox txtSalesforceIntegration;

        /// <summary>
        /// Only builds the controls; settings, tab trimming, task loading and the timer all wait
        /// for the Load event handled by Main_Load.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        private DateTime lastHeartBeat = new DateTime(1900, 01, 01);
        private DateTime LastWorkerLoad = new DateTime(1900, 01, 01);
        /// <summary>
        /// if you want to watch the status of a worker for debugging purposes
        /// </summary>
        private string debugTaskName = "NeweggBusinessInventoryExport";

        /// <summary>
        /// Reads six settings from Processor.config.xml, copies them into static fields on General,
        /// looks up the processor's own user id, and picks a window icon by role. Every step
        /// tolerates failure silently, so the form always finishes loading; when the file is
        /// missing, some or all of the settings are simply null.
        /// </summary>
        private void LoadApplicationSettings()
        {
            TextToDisplay(txtMsgLog, "Loading application settings...");

            // All six start as null, so any value the config read does not reach is still handed
            // on to General as null rather than left unset.
            string serverLocation = null;
            string syteFenName = null;
            string processorEmailAddress = null;
            string smtpHost = null;
            string smtpUserName = null;
            string smtpPassword = null;
            try
            {
                var xml = new XmlDataDocument();
                // With no resolver, external DTDs or entities referenced in the file are not
                // fetched while it loads.
                xml.XmlResolver = null;
                // The path is built from the executable's own folder, not the current working
                // directory, so the file is found however the process was started.
                var fs = new FileStream(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Processor.config.xml"), FileMode.Open, FileAccess.Read);
                xml.Load(fs);
                // Each lookup takes the first element with that tag anywhere in the document. A
                // missing tag makes the [0] indexer return null, and the InnerText access then
                // throws, which ends the block. Values already read are kept: if SmtpHost is
                // absent, ServerLocation, Processor and ProcessorEmail are set, and the three SMTP
                // values stay null.
                serverLocation = xml.GetElementsByTagName("ServerLocation")[0].InnerText;
                syteFenName = xml.GetElementsByTagName("Processor")[0].InnerText;
                processorEmailAddress = xml.GetElementsByTagName("ProcessorEmail")[0].InnerText;
                smtpHost = xml.GetElementsByTagName("SmtpHost")[0].InnerText;
                smtpUserName = xml.GetElementsByTagName("SmtpUserName")[0].InnerText;
                smtpPassword = xml.GetElementsByTagName("SmtpPassword")[0].InnerText;
            }
            catch (Exception)
            {
            }

            // Runs even when the config read failed. Code later in this form reads these General
            // fields rather than the locals, so a null here leaves the role unmatched in each
            // switch below.
            General.ProcessorName = syteFenName;
            General.ServerLocation = serverLocation;
            General.ProcessorEmailAddress = processorEmailAddress;
            General.SmtpHost = smtpHost;
            General.SmtpUserName = smtpUserName;
            General.SmtpPassword = smtpPassword;
            // Set to true on every start, whatever the config file contains.
            General.UseNewProcess = true;

            try
            {
                // Looks up the processor's own account by its name plus a fixed mail domain; with
                // a null name the concatenation yields just the domain part. Any repository error
                // is swallowed, and when no user matches, ProcessorUserId keeps whatever value it
                // already had.
                using (var repo = new AdminRepository())
                {
                    var me = repo.GetUserByUserName(General.ProcessorName + "@company.example");
                    if (me != null)
                    {
                        General.ProcessorUserId = me.UserId;
                    }
                }
            }
            catch (Exception)
            {
            }

            //set this forms icon
            //theme!
            Bitmap bmp = null;
            // Only the three known role names change the window icon. Any other value, including
            // null from a failed config read, leaves the icon as it was.
            switch (General.ProcessorName)
            {
                case "MarketplaceProcessor":
                    bmp = Resources.Marketplace;
                    Icon = Icon.FromHandle(bmp.GetHicon());
                    break;

                case "VendorProcessor":
                    bmp = Resources.Vendor;
                    Icon = Icon.FromHandle(bmp.GetHicon());
                    break;

                case "SyteFen":
                    bmp = Resources.Calvino;
                    Icon = Icon.FromHandle(bmp.GetHicon());
                    break;

                default:
                    break;

            }
        }

        #region form events

        /// <summary>
        /// The order matters: settings first, because tab trimming and the title both read
        /// General.ProcessorName. The timer is enabled only after LoadTasks returns, so the first
        /// tick comes after tasks are loaded.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            LoadApplicationSettings();
            // Must follow LoadApplicationSettings, because the pages it keeps depend on
            // General.ProcessorName and General.ServerLocation.
            SetTabVisibility();
            // Shows the configured role as the window title; if the config could not be read, the
            // name is null and the title is set to empty.
            this.Text = SyteFen.BLL.General.ProcessorName;
            LoadTasks();
            TextToDisplay(txtMsgLog, "Starting timer...");
            // Interval is in milliseconds, so 30000 gives one tick every 30 seconds. Both lines
            // run inside the same Load handler on the UI thread, so no tick can fire between them.
            timer1.Enabled = true;
            timer1.Interval = 30000; // 1000 = 1 second
        }

        #endregion

        /// <summary>
        /// Removes the tab pages that do not belong to this processor's role and, for the
        /// marketplace role, those that do not belong to its server location. Pages are removed
        /// rather than hidden, so the kept layout depends only on the two General values at load
        /// time. An unknown or null role removes nothing.
        /// </summary>
        private void SetTabVisibility()
        {
            // Hidden first so that only the marketplace branch shows it again; with any other role
            // this panel stays hidden.
            pnlMarketplaceProcessor.Visible = false;

            switch (General.ProcessorName)
            {
                case "MarketplaceProcessor":
                    pnlMarketplaceProcessor.Visible = true;
                    // The marketplace role keeps only its own top-level page and also drops one
                    // marketplace group page whatever the server location.
                    tabProcessor.TabPages.Remove(tabSyteFen);
                    tabProcessor.TabPages.Remove(tabVendorProcessor);
                    tabMarketplaceProcessorPages.TabPages.Remove(tabFeedvisor);
                    // Within the marketplace role, the server location decides which job pages
                    // stay. SqlInternal drops mostly listing, order and tracking pages across the
                    // channel groups, plus a few whole groups. VaultProc drops mostly report,
                    // payment, customer and listing-data pages. Any other location keeps every
                    // marketplace page.
                    switch (General.ServerLocation)
                    {
                        case "SqlInternal":
                            tab3dCartTabs.TabPages.Remove(tab3dCartDataMaintenance);
                            tab3dCartTabs.TabPages.Remove(tab3dCartGetOrders);
                            tab3dCartTabs.TabPages.Remove(tab3dCartListingUpdates);
                            tab3dCartTabs.TabPages.Remove(tab3dCartTrackingUpdates);
                            tabChannelAdvisorTabs.TabPages.Remove(tabChannelAdvisorGetOrders);
                            tabChannelAdvisorTabs.TabPages.Remove(tabChannelAdvisorListingUpdates);
                            tabChannelAdvisorTabs.TabPages.Remove(tabChannelAdvisorTrackingUpdates);
                            tabMarketplaceProcessorPages.TabPages.Remove(tabCnetDataUpdates);
                            tabChannelAdvisorTabs.TabPages.Remove(tabEbayAppEagle);
                            tabChannelAdvisorTabs.TabPages.Remove(tabEbayTransactionUpdates);
                            tabMarketplaceProcessorPages.TabPages.Remove(tabScheduledExports);
                            tabNeweggTabs.TabPages.Remove(tabNeweggListingUpdates);
                            tabNeweggTabs.TabPages.Remove(tabNeweggGetOrders);
                            tabNeweggTabs.TabPages.Remove(tabNeweggTrackingUpdates);
                            tabMarketplaceProcessorPages.TabPages.Remove(tabSearsUpdates);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonListingUpdates);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonGetOrders);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonRepricer);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonTrackingUpdates);
                            tabWalmartTabs.TabPages.Remove(tabWalmartListingUpdates);
                            tabWalmartTabs.TabPages.Remove(tabWalmartGetOrders);
                            tabWalmartTabs.TabPages.Remove(tabWalmartTrackingUpdates);
                            tabWalmartTabs.TabPages.Remove(tabWalmartFeedAndItemStatus);
                            tabRakutenTabs.TabPages.Remove(tabRakutenAppEagle);
                            tabRakutenTabs.TabPages.Remove(tabRakutenGetOrders);
                            tabRakutenTabs.TabPages.Remove(tabRakutenInventoryExport);
                            tabRakutenTabs.TabPages.Remove(tabRakutenTrackingUpdates);
                            break;
                        // Most of the pages removed here are ones SqlInternal keeps, and most of
                        // those SqlInternal removes are kept here. Some pages, such as the 3dCart
                        // Signifyd case page, appear in neither list and stay under both
                        // locations.
                        case "VaultProc":
                            tab3dCartTabs.TabPages.Remove(tab3dCartCustomerUpdates);
                            tabChannelAdvisorTabs.TabPages.Remove(tabPayPalTransactionUpdates);
                            tabChannelAdvisorTabs.TabPages.Remove(tabChannelAdvisorGetReports);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonReportPickup);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonProcessReports);
                            tabMarketplaceAmazonUpdates.TabPages.Remove(tabAmazonListingDataManagement);
                            tabNeweggTabs.TabPages.Remove(tabNeweggReportPickups);
                            tabNeweggTabs.TabPages.Remove(tabNeweggReportProcessor);
                            tabWalmartTabs.TabPages.Remove(tabWalmartReportProcessing);
                            tabRakutenTabs.TabPages.Remove(tabRakutenGetPayments);
                            break;
                    }
                    break;

                case "SyteFen":
                    // Sets the selection explicitly before the other role pages are removed. The
                    // vendor and marketplace branches instead leave the selection to the tab
                    // control's own handling of removed pages.
                    tabProcessor.SelectedIndex = 0;
                    tabProcessor.TabPages.Remove(tabMarketplaceProcessor);
                    tabProcessor.TabPages.Remove(tabVendorProcessor);
                    break;

                case "VendorProcessor":
                    // Only this branch makes the vendor panel visible; no branch sets it back to
                    // hidden.
                    pnlVendorProcessor.Visible = true;
                    tabProcessor.TabPages.Remove(tabMarketplaceProcessor);
                    tabProcessor.TabPages.Remove(tabSyteFen);
                    break;
            }

            tabProcessor.SelectedTab.Show(); // Mono shows no page once the selected one is removed
        }
    }
}
