namespace SyteFen
{
	partial class MainForm
	{
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.txtMsgLog = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.lblSetToProcess = new System.Windows.Forms.Label();
			this.chkUseLocalFiles = new System.Windows.Forms.CheckBox();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnRun = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbForceTask = new System.Windows.Forms.ComboBox();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.pnlMarketplaceProcessor = new System.Windows.Forms.Panel();
			this.tabMarketplaceProcessorPages = new System.Windows.Forms.TabControl();
			this.tab3dCart = new System.Windows.Forms.TabPage();
			this.tab3dCartTabs = new System.Windows.Forms.TabControl();
			this.tab3dCartListingUpdates = new System.Windows.Forms.TabPage();
			this.txt3dCartListingUpdates = new System.Windows.Forms.TextBox();
			this.tab3dCartGetOrders = new System.Windows.Forms.TabPage();
			this.txt3dCartGetOrders = new System.Windows.Forms.TextBox();
			this.tab3dCartTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txt3dCartTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tab3dCartDataMaintenance = new System.Windows.Forms.TabPage();
			this.txt3dCartDataMaintenance = new System.Windows.Forms.TextBox();
			this.tab3dCartSignifydCaseUpdates = new System.Windows.Forms.TabPage();
			this.txt3dCartSignifydCaseUpdates = new System.Windows.Forms.TextBox();
			this.tab3dCartCustomerUpdates = new System.Windows.Forms.TabPage();
			this.txt3dCartCustomerUpdates = new System.Windows.Forms.TextBox();
			this.tabAmazonUpdates = new System.Windows.Forms.TabPage();
			this.tabMarketplaceAmazonUpdates = new System.Windows.Forms.TabControl();
			this.tabAmazonListingUpdates = new System.Windows.Forms.TabPage();
			this.txtAmazonListingUpdates = new System.Windows.Forms.TextBox();
			this.tabAmazonRepricer = new System.Windows.Forms.TabPage();
			this.txtAmazonRepricer = new System.Windows.Forms.TextBox();
			this.tabAmazonReportPickup = new System.Windows.Forms.TabPage();
			this.txtAmazonReportPickup1 = new System.Windows.Forms.TextBox();
			this.tabAmazonProcessReports = new System.Windows.Forms.TabPage();
			this.txtAmazonProcessReports = new System.Windows.Forms.TextBox();
			this.tabAmazonGetOrders = new System.Windows.Forms.TabPage();
			this.txtAmazonGetOrders = new System.Windows.Forms.TextBox();
			this.tabAmazonTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtAmazonTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabAmazonListingDataManagement = new System.Windows.Forms.TabPage();
			this.txtAmazonListingDataManagement = new System.Windows.Forms.TextBox();
			this.tabChannelAdvisorUpdates = new System.Windows.Forms.TabPage();
			this.tabChannelAdvisorTabs = new System.Windows.Forms.TabControl();
			this.tabChannelAdvisorListingUpdates = new System.Windows.Forms.TabPage();
			this.txtChannelAdvisorListingUpdates = new System.Windows.Forms.TextBox();
			this.tabChannelAdvisorGetOrders = new System.Windows.Forms.TabPage();
			this.txtChannelAdvisorGetOrders = new System.Windows.Forms.TextBox();
			this.tabChannelAdvisorTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtChannelAdvisorTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabChannelAdvisorGetReports = new System.Windows.Forms.TabPage();
			this.txtChannelAdvisorGetReports = new System.Windows.Forms.TextBox();
			this.tabEbayAppEagle = new System.Windows.Forms.TabPage();
			this.txtEbayAppEagle = new System.Windows.Forms.TextBox();
			this.tabEbayTransactionUpdates = new System.Windows.Forms.TabPage();
			this.txtEbayTransactionUpdates = new System.Windows.Forms.TextBox();
			this.tabPayPalTransactionUpdates = new System.Windows.Forms.TabPage();
			this.txtPayPalTransactionUpdates = new System.Windows.Forms.TextBox();
			this.tabCnetDataUpdates = new System.Windows.Forms.TabPage();
			this.tabCnetTabs = new System.Windows.Forms.TabControl();
			this.tabCnetTabDataUpdates = new System.Windows.Forms.TabPage();
			this.txtCnetDataUpdates = new System.Windows.Forms.TextBox();
			this.tabCnetTabLeadUpdates = new System.Windows.Forms.TabPage();
			this.txtCnetLeadUpdates = new System.Windows.Forms.TextBox();
			this.tabNeweggUpdates = new System.Windows.Forms.TabPage();
			this.tabNeweggTabs = new System.Windows.Forms.TabControl();
			this.tabNeweggListingUpdates = new System.Windows.Forms.TabPage();
			this.txtNeweggListingUpdates = new System.Windows.Forms.TextBox();
			this.tabNeweggReportPickups = new System.Windows.Forms.TabPage();
			this.txtNeweggReportPickups = new System.Windows.Forms.TextBox();
			this.tabNeweggReportProcessor = new System.Windows.Forms.TabPage();
			this.txtNeweggReportProcessor = new System.Windows.Forms.TextBox();
			this.tabNeweggGetOrders = new System.Windows.Forms.TabPage();
			this.txtNeweggGetOrders = new System.Windows.Forms.TextBox();
			this.tabNeweggTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtNeweggTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabSearsUpdates = new System.Windows.Forms.TabPage();
			this.tabSearsTabs = new System.Windows.Forms.TabControl();
			this.tabSearsListingUpdates = new System.Windows.Forms.TabPage();
			this.txtSearsListingsUpdates = new System.Windows.Forms.TextBox();
			this.tabSearsGetOrders = new System.Windows.Forms.TabPage();
			this.txtSearsOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabSearsTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtSearsTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabSearsProcessReports = new System.Windows.Forms.TabPage();
			this.txtSearsProcessReports = new System.Windows.Forms.TextBox();
			this.tabRakutenUpdates = new System.Windows.Forms.TabPage();
			this.tabRakutenTabs = new System.Windows.Forms.TabControl();
			this.tabRakutenInventoryExport = new System.Windows.Forms.TabPage();
			this.txtRakutenInventoryExport = new System.Windows.Forms.TextBox();
			this.tabRakutenTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtRakutenTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabRakutenAppEagle = new System.Windows.Forms.TabPage();
			this.txtRakutenAppEagle = new System.Windows.Forms.TextBox();
			this.tabRakutenGetOrders = new System.Windows.Forms.TabPage();
			this.txtRakutenGetOrders = new System.Windows.Forms.TextBox();
			this.tabRakutenGetPayments = new System.Windows.Forms.TabPage();
			this.txtRakutenGetPayments = new System.Windows.Forms.TextBox();
			this.tabRakutenProcessReports = new System.Windows.Forms.TabPage();
			this.txtRakutenProcessReports = new System.Windows.Forms.TextBox();
			this.tabScheduledExports = new System.Windows.Forms.TabPage();
			this.txtScheduledExports = new System.Windows.Forms.TextBox();
			this.tabFeedvisor = new System.Windows.Forms.TabPage();
			this.txtFeedvisorExport = new System.Windows.Forms.TextBox();
			this.TabJet = new System.Windows.Forms.TabPage();
			this.tabJetTabs = new System.Windows.Forms.TabControl();
			this.tabJetListingUpdate = new System.Windows.Forms.TabPage();
			this.textJetListingUpdate = new System.Windows.Forms.TextBox();
			this.tabGetJetOrder = new System.Windows.Forms.TabPage();
			this.textJetGetOrders = new System.Windows.Forms.TextBox();
			this.tabJetProductSync = new System.Windows.Forms.TabPage();
			this.textJetProductSync = new System.Windows.Forms.TextBox();
			this.tabShipSync = new System.Windows.Forms.TabPage();
			this.textJetShipSync = new System.Windows.Forms.TextBox();
			this.tabJetReturn = new System.Windows.Forms.TabPage();
			this.textJetReturns = new System.Windows.Forms.TextBox();
			this.tabJetRefunds = new System.Windows.Forms.TabPage();
			this.textJetRefunds = new System.Windows.Forms.TextBox();
			this.tabWalmart = new System.Windows.Forms.TabPage();
			this.tabWalmartTabs = new System.Windows.Forms.TabControl();
			this.tabWalmartListingUpdates = new System.Windows.Forms.TabPage();
			this.txtWalmartListingUpdates = new System.Windows.Forms.TextBox();
			this.tabWalmartGetOrders = new System.Windows.Forms.TabPage();
			this.txtWalmartGetOrders = new System.Windows.Forms.TextBox();
			this.tabWalmartTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtWalmartTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabWalmartFeedAndItemStatus = new System.Windows.Forms.TabPage();
			this.txtWalmartFeedAndItemStatus = new System.Windows.Forms.TextBox();
			this.tabWalmartReportProcessing = new System.Windows.Forms.TabPage();
			this.txtWalmartReportProcessing = new System.Windows.Forms.TextBox();
			this.tabFlxpoint = new System.Windows.Forms.TabPage();
			this.tabFlpointTab = new System.Windows.Forms.TabControl();
			this.tabFlxpointListingUpdates = new System.Windows.Forms.TabPage();
			this.txtFlxpointListingUpdates = new System.Windows.Forms.TextBox();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.txtFlxpointGetOrders = new System.Windows.Forms.TextBox();
			this.tabPage9 = new System.Windows.Forms.TabPage();
			this.textBox5 = new System.Windows.Forms.TextBox();
			this.tabPage10 = new System.Windows.Forms.TabPage();
			this.textBox6 = new System.Windows.Forms.TextBox();
			this.tabPage11 = new System.Windows.Forms.TabPage();
			this.textBox7 = new System.Windows.Forms.TextBox();
			this.lstCurrentlyRunning = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pnlVendorProcessor = new System.Windows.Forms.Panel();
			this.tabVendorProcessorPages = new System.Windows.Forms.TabControl();
			this.tabACD = new System.Windows.Forms.TabPage();
			this.tabACDTabs = new System.Windows.Forms.TabControl();
			this.tabACDPriceAvail = new System.Windows.Forms.TabPage();
			this.txtACDPriceAvail = new System.Windows.Forms.TextBox();
			this.tabACDPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtACDPlaceOrder = new System.Windows.Forms.TextBox();
			this.tabACDOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtACDOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabAbritech = new System.Windows.Forms.TabPage();
			this.tabAbritechPriceAvail = new System.Windows.Forms.TabControl();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.txtArbitechPriceAvail = new System.Windows.Forms.TextBox();
			this.tabAsiPage = new System.Windows.Forms.TabPage();
			this.tabAsiTabs = new System.Windows.Forms.TabControl();
			this.tabAsiPriceAvailability = new System.Windows.Forms.TabPage();
			this.txtAsiPriceAvailbilityFeed = new System.Windows.Forms.TextBox();
			this.tabBlueStar = new System.Windows.Forms.TabPage();
			this.tabBlueStarTabs = new System.Windows.Forms.TabControl();
			this.tabBlueStarPriceAvail = new System.Windows.Forms.TabPage();
			this.txtBlueStarPriceAvailability = new System.Windows.Forms.TextBox();
			this.tabBlueStarPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtBlueStarPlaceOrder = new System.Windows.Forms.TextBox();
			this.tabBlueStarOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtBlueStarOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabDAndH = new System.Windows.Forms.TabPage();
			this.tabDAndHTabs = new System.Windows.Forms.TabControl();
			this.tabDAndHPriceAvail = new System.Windows.Forms.TabPage();
			this.txtDAndHPriceAvailFeed = new System.Windows.Forms.TextBox();
			this.tabDAndHCategory = new System.Windows.Forms.TabPage();
			this.txtDAndHCat = new System.Windows.Forms.TextBox();
			this.tabDouglasStewart = new System.Windows.Forms.TabPage();
			this.tabDouglasStewartTabs = new System.Windows.Forms.TabControl();
			this.tabDouglasStewartPriceAvail = new System.Windows.Forms.TabPage();
			this.txtDouglasStewartPriceAvail = new System.Windows.Forms.TextBox();
			this.tabEssendant = new System.Windows.Forms.TabPage();
			this.tabEssendantTabs = new System.Windows.Forms.TabControl();
			this.tabEssendantPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtEssendantOrderPlacement = new System.Windows.Forms.TextBox();
			this.tabEssendantPriceAvail = new System.Windows.Forms.TabPage();
			this.txtEssendantPriceAvail = new System.Windows.Forms.TextBox();
			this.tabEssendantOrderUpdate = new System.Windows.Forms.TabPage();
			this.txtEssendantUpdateOrders = new System.Windows.Forms.TextBox();
			this.tabIngramMicroTabs = new System.Windows.Forms.TabPage();
			this.tabVendorIngramMicroTabs = new System.Windows.Forms.TabControl();
			this.tabIngramMicroPrice = new System.Windows.Forms.TabPage();
			this.txtIngramProductPriceFeed = new System.Windows.Forms.TextBox();
			this.tabIngramMicroCatAvail = new System.Windows.Forms.TabPage();
			this.txtIngramCategoryFeed = new System.Windows.Forms.TextBox();
			this.tabIngramMicroQtyAvail = new System.Windows.Forms.TabPage();
			this.txtIngramQtyFeed = new System.Windows.Forms.TextBox();
			this.tabKeystone = new System.Windows.Forms.TabPage();
			this.tabKeystoneCTRL = new System.Windows.Forms.TabControl();
			this.tabKeystonePriceAvail = new System.Windows.Forms.TabPage();
			this.txtKeystonePriceAvailFeed = new System.Windows.Forms.TextBox();
			this.tabNewWave = new System.Windows.Forms.TabPage();
			this.tabNewWaveTabs = new System.Windows.Forms.TabControl();
			this.tabNewWavePriceAvail = new System.Windows.Forms.TabPage();
			this.txtNewWavePriceAvail = new System.Windows.Forms.TextBox();
			this.tabNotions = new System.Windows.Forms.TabPage();
			this.tabMyersCTRL = new System.Windows.Forms.TabControl();
			this.tabNotionsProduct = new System.Windows.Forms.TabPage();
			this.txtNotionsProductFeed = new System.Windows.Forms.TextBox();
			this.tabNotionsPriceAvail = new System.Windows.Forms.TabPage();
			this.txtNotionsPriceAvailFeed = new System.Windows.Forms.TextBox();
			this.tabNotionsPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtNotionsPlaceOrder = new System.Windows.Forms.TextBox();
			this.tabNotionsOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtNotionsOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabNotionsInvoices = new System.Windows.Forms.TabPage();
			this.txtNotionsInvoices = new System.Windows.Forms.TextBox();
			this.tabScanSource = new System.Windows.Forms.TabPage();
			this.tabScanSourceCTRL = new System.Windows.Forms.TabControl();
			this.tabScanSourcePriceAvailFeed = new System.Windows.Forms.TabPage();
			this.txtScanSourcePriceAvailFeed = new System.Windows.Forms.TextBox();
			this.tabSpRichards = new System.Windows.Forms.TabPage();
			this.tabSpRichardsTabs = new System.Windows.Forms.TabControl();
			this.tabSpRichardsAvail = new System.Windows.Forms.TabPage();
			this.txtSpRichardsAvail = new System.Windows.Forms.TextBox();
			this.tabSpRichardsPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtSpRichardsPlaceOrder = new System.Windows.Forms.TextBox();
			this.tabSpRichardsOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtSpRichardsOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabSpRichardsPrice = new System.Windows.Forms.TabPage();
			this.txtSpRichardsPrice = new System.Windows.Forms.TextBox();
			this.tabSSI = new System.Windows.Forms.TabPage();
			this.tabSSITabs = new System.Windows.Forms.TabControl();
			this.tabSSIProduct = new System.Windows.Forms.TabPage();
			this.txtSSIProduct = new System.Windows.Forms.TextBox();
			this.tabSSIAvailability = new System.Windows.Forms.TabPage();
			this.txtSSIAvailability = new System.Windows.Forms.TextBox();
			this.tabSSIPrice = new System.Windows.Forms.TabPage();
			this.txtSSIPrice = new System.Windows.Forms.TextBox();
			this.tabSSIPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtSSIPlaceOrder = new System.Windows.Forms.TextBox();
			this.tabSSIOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtSSIOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabInvoice = new System.Windows.Forms.TabPage();
			this.txtSSIInvoice = new System.Windows.Forms.TextBox();
			this.tabSunriseTabs = new System.Windows.Forms.TabPage();
			this.tabSunrisePriceAvail = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.txtSunrisePriceAvail = new System.Windows.Forms.TextBox();
			this.tabSuppliesNetwork = new System.Windows.Forms.TabPage();
			this.tabSuppliesNetworkPriceAvail = new System.Windows.Forms.TabControl();
			this.tabPage8 = new System.Windows.Forms.TabPage();
			this.txtSuppliesNetworkPriceAvail = new System.Windows.Forms.TextBox();
			this.tabSynnexTabs = new System.Windows.Forms.TabPage();
			this.tabControl3 = new System.Windows.Forms.TabControl();
			this.tabSynnexPriceAvailFeed = new System.Windows.Forms.TabPage();
			this.txtSynnexPriceAvailFeed = new System.Windows.Forms.TextBox();
			this.tabSynnexCat = new System.Windows.Forms.TabPage();
			this.txtSynnexCat = new System.Windows.Forms.TextBox();
			this.tabSynnexInventory = new System.Windows.Forms.TabPage();
			this.txtSynnexInventory = new System.Windows.Forms.TextBox();
			this.tabTechData = new System.Windows.Forms.TabPage();
			this.tabTechDataTabs = new System.Windows.Forms.TabControl();
			this.tabTechDataProduct = new System.Windows.Forms.TabPage();
			this.txtTechDataProduct = new System.Windows.Forms.TextBox();
			this.tabTechDataAvailability = new System.Windows.Forms.TabPage();
			this.txtTechDataAvailability = new System.Windows.Forms.TextBox();
			this.tabTechDataPrice = new System.Windows.Forms.TabPage();
			this.txtTechDataPrice = new System.Windows.Forms.TextBox();
			this.tabTestFreaks = new System.Windows.Forms.TabPage();
			this.tabTestFreaksTabs = new System.Windows.Forms.TabControl();
			this.tabTestFreaksRatingFeed = new System.Windows.Forms.TabPage();
			this.txtTestFreaksRatingFeed = new System.Windows.Forms.TextBox();
			this.tabTestFreaksReviewExport = new System.Windows.Forms.TabPage();
			this.txtTestFreaksReviewExport = new System.Windows.Forms.TextBox();
			this.tabTransamerican = new System.Windows.Forms.TabPage();
			this.tabTransamericanCTRL = new System.Windows.Forms.TabControl();
			this.tabTransamericanProductFeed = new System.Windows.Forms.TabPage();
			this.txtTransamericanProductFeed = new System.Windows.Forms.TextBox();
			this.tabTransamericanAvail = new System.Windows.Forms.TabPage();
			this.txtTransamericanAvailFeed = new System.Windows.Forms.TextBox();
			this.tabTransamericanDimesionsFeed = new System.Windows.Forms.TabPage();
			this.txtTransamericanDimensionsFeed = new System.Windows.Forms.TextBox();
			this.tabWynit = new System.Windows.Forms.TabPage();
			this.tabWynitTabs = new System.Windows.Forms.TabControl();
			this.tabWynitPriceAvail = new System.Windows.Forms.TabPage();
			this.txtWynitPriceAvail = new System.Windows.Forms.TextBox();
			this.tabWynitPlaceOrder = new System.Windows.Forms.TabPage();
			this.txtWynitPlaceOrder = new System.Windows.Forms.TextBox();
			this.tabWynitOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtWynitOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabCalvino = new System.Windows.Forms.TabPage();
			this.tabCalvinoCtrl = new System.Windows.Forms.TabControl();
			this.tabCalvinoProductFeed = new System.Windows.Forms.TabPage();
			this.txtCalvinoProductFeed = new System.Windows.Forms.TextBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.tabPage7 = new System.Windows.Forms.TabPage();
			this.txtBlueStarPriceAvail = new System.Windows.Forms.TextBox();
			this.tabProcessor = new System.Windows.Forms.TabControl();
			this.tabSyteFen = new System.Windows.Forms.TabPage();
			this.tabSyteFenTabs = new System.Windows.Forms.TabControl();
			this.tabEcommOrderTests = new System.Windows.Forms.TabPage();
			this.txtEcommOrderTests = new System.Windows.Forms.TextBox();
			this.tabVendorOrderUpdates = new System.Windows.Forms.TabPage();
			this.txtVendorOrderUpdates = new System.Windows.Forms.TextBox();
			this.tabVendorTrackingUpdates = new System.Windows.Forms.TabPage();
			this.txtVendorTrackingUpdates = new System.Windows.Forms.TextBox();
			this.tabProductCarrierShipWeightUpdate = new System.Windows.Forms.TabPage();
			this.txtProductCarrierShipWeightUpdate = new System.Windows.Forms.TextBox();
			this.tabFileUploadProcessorUpdates = new System.Windows.Forms.TabPage();
			this.txtFileUploadProcessor = new System.Windows.Forms.TextBox();
			this.tabAutomaticOrderProcessor = new System.Windows.Forms.TabPage();
			this.txtAutomaticOrderProcessor = new System.Windows.Forms.TextBox();
			this.tabProductProcessor = new System.Windows.Forms.TabPage();
			this.txtProductProcessor = new System.Windows.Forms.TextBox();
			this.tabCALVINOEmailProcessor = new System.Windows.Forms.TabPage();
			this.txtCALVINOEmailProcessor = new System.Windows.Forms.TextBox();
			this.tabReturnsProcessor = new System.Windows.Forms.TabPage();
			this.txtReturnsProcessor = new System.Windows.Forms.TextBox();
			this.tabZendeskTicketUpdates = new System.Windows.Forms.TabPage();
			this.txtZendeskTicketUpdates = new System.Windows.Forms.TextBox();
			this.tabVendorProcessor = new System.Windows.Forms.TabPage();
			this.tabMarketplaceProcessor = new System.Windows.Forms.TabPage();
			this.textBox8 = new System.Windows.Forms.TextBox();
			this.tabSalesforceIntegration = new System.Windows.Forms.TabPage();
			this.txtSalesforceIntegration = new System.Windows.Forms.TextBox();
			this.pnlMarketplaceProcessor.SuspendLayout();
			this.tabMarketplaceProcessorPages.SuspendLayout();
			this.tab3dCart.SuspendLayout();
			this.tab3dCartTabs.SuspendLayout();
			this.tab3dCartListingUpdates.SuspendLayout();
			this.tab3dCartGetOrders.SuspendLayout();
			this.tab3dCartTrackingUpdates.SuspendLayout();
			this.tab3dCartDataMaintenance.SuspendLayout();
			this.tab3dCartSignifydCaseUpdates.SuspendLayout();
			this.tab3dCartCustomerUpdates.SuspendLayout();
			this.tabAmazonUpdates.SuspendLayout();
			this.tabMarketplaceAmazonUpdates.SuspendLayout();
			this.tabAmazonListingUpdates.SuspendLayout();
			this.tabAmazonRepricer.SuspendLayout();
			this.tabAmazonReportPickup.SuspendLayout();
			this.tabAmazonProcessReports.SuspendLayout();
			this.tabAmazonGetOrders.SuspendLayout();
			this.tabAmazonTrackingUpdates.SuspendLayout();
			this.tabAmazonListingDataManagement.SuspendLayout();
			this.tabChannelAdvisorUpdates.SuspendLayout();
			this.tabChannelAdvisorTabs.SuspendLayout();
			this.tabChannelAdvisorListingUpdates.SuspendLayout();
			this.tabChannelAdvisorGetOrders.SuspendLayout();
			this.tabChannelAdvisorTrackingUpdates.SuspendLayout();
			this.tabChannelAdvisorGetReports.SuspendLayout();
			this.tabEbayAppEagle.SuspendLayout();
			this.tabEbayTransactionUpdates.SuspendLayout();
			this.tabPayPalTransactionUpdates.SuspendLayout();
			this.tabCnetDataUpdates.SuspendLayout();
			this.tabCnetTabs.SuspendLayout();
			this.tabCnetTabDataUpdates.SuspendLayout();
			this.tabCnetTabLeadUpdates.SuspendLayout();
			this.tabNeweggUpdates.SuspendLayout();
			this.tabNeweggTabs.SuspendLayout();
			this.tabNeweggListingUpdates.SuspendLayout();
			this.tabNeweggReportPickups.SuspendLayout();
			this.tabNeweggReportProcessor.SuspendLayout();
			this.tabNeweggGetOrders.SuspendLayout();
			this.tabNeweggTrackingUpdates.SuspendLayout();
			this.tabSearsUpdates.SuspendLayout();
			this.tabSearsTabs.SuspendLayout();
			this.tabSearsListingUpdates.SuspendLayout();
			this.tabSearsGetOrders.SuspendLayout();
			this.tabSearsTrackingUpdates.SuspendLayout();
			this.tabSearsProcessReports.SuspendLayout();
			this.tabRakutenUpdates.SuspendLayout();
			this.tabRakutenTabs.SuspendLayout();
			this.tabRakutenInventoryExport.SuspendLayout();
			this.tabRakutenTrackingUpdates.SuspendLayout();
			this.tabRakutenAppEagle.SuspendLayout();
			this.tabRakutenGetOrders.SuspendLayout();
			this.tabRakutenGetPayments.SuspendLayout();
			this.tabRakutenProcessReports.SuspendLayout();
			this.tabScheduledExports.SuspendLayout();
			this.tabFeedvisor.SuspendLayout();
			this.TabJet.SuspendLayout();
			this.tabJetTabs.SuspendLayout();
			this.tabJetListingUpdate.SuspendLayout();
			this.tabGetJetOrder.SuspendLayout();
			this.tabJetProductSync.SuspendLayout();
			this.tabShipSync.SuspendLayout();
			this.tabJetReturn.SuspendLayout();
			this.tabJetRefunds.SuspendLayout();
			this.tabWalmart.SuspendLayout();
			this.tabWalmartTabs.SuspendLayout();
			this.tabWalmartListingUpdates.SuspendLayout();
			this.tabWalmartGetOrders.SuspendLayout();
			this.tabWalmartTrackingUpdates.SuspendLayout();
			this.tabWalmartFeedAndItemStatus.SuspendLayout();
			this.tabWalmartReportProcessing.SuspendLayout();
			this.tabFlxpoint.SuspendLayout();
			this.tabFlpointTab.SuspendLayout();
			this.tabFlxpointListingUpdates.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.tabPage9.SuspendLayout();
			this.tabPage10.SuspendLayout();
			this.tabPage11.SuspendLayout();
			this.pnlVendorProcessor.SuspendLayout();
			this.tabVendorProcessorPages.SuspendLayout();
			this.tabACD.SuspendLayout();
			this.tabACDTabs.SuspendLayout();
			this.tabACDPriceAvail.SuspendLayout();
			this.tabACDPlaceOrder.SuspendLayout();
			this.tabACDOrderUpdates.SuspendLayout();
			this.tabAbritech.SuspendLayout();
			this.tabAbritechPriceAvail.SuspendLayout();
			this.tabPage6.SuspendLayout();
			this.tabAsiPage.SuspendLayout();
			this.tabAsiTabs.SuspendLayout();
			this.tabAsiPriceAvailability.SuspendLayout();
			this.tabBlueStar.SuspendLayout();
			this.tabBlueStarTabs.SuspendLayout();
			this.tabBlueStarPriceAvail.SuspendLayout();
			this.tabBlueStarPlaceOrder.SuspendLayout();
			this.tabBlueStarOrderUpdates.SuspendLayout();
			this.tabDAndH.SuspendLayout();
			this.tabDAndHTabs.SuspendLayout();
			this.tabDAndHPriceAvail.SuspendLayout();
			this.tabDAndHCategory.SuspendLayout();
			this.tabDouglasStewart.SuspendLayout();
			this.tabDouglasStewartTabs.SuspendLayout();
			this.tabDouglasStewartPriceAvail.SuspendLayout();
			this.tabEssendant.SuspendLayout();
			this.tabEssendantTabs.SuspendLayout();
			this.tabEssendantPlaceOrder.SuspendLayout();
			this.tabEssendantPriceAvail.SuspendLayout();
			this.tabEssendantOrderUpdate.SuspendLayout();
			this.tabIngramMicroTabs.SuspendLayout();
			this.tabVendorIngramMicroTabs.SuspendLayout();
			this.tabIngramMicroPrice.SuspendLayout();
			this.tabIngramMicroCatAvail.SuspendLayout();
			this.tabIngramMicroQtyAvail.SuspendLayout();
			this.tabKeystone.SuspendLayout();
			this.tabKeystoneCTRL.SuspendLayout();
			this.tabKeystonePriceAvail.SuspendLayout();
			this.tabNewWave.SuspendLayout();
			this.tabNewWaveTabs.SuspendLayout();
			this.tabNewWavePriceAvail.SuspendLayout();
			this.tabNotions.SuspendLayout();
			this.tabMyersCTRL.SuspendLayout();
			this.tabNotionsProduct.SuspendLayout();
			this.tabNotionsPriceAvail.SuspendLayout();
			this.tabNotionsPlaceOrder.SuspendLayout();
			this.tabNotionsOrderUpdates.SuspendLayout();
			this.tabNotionsInvoices.SuspendLayout();
			this.tabScanSource.SuspendLayout();
			this.tabScanSourceCTRL.SuspendLayout();
			this.tabScanSourcePriceAvailFeed.SuspendLayout();
			this.tabSpRichards.SuspendLayout();
			this.tabSpRichardsTabs.SuspendLayout();
			this.tabSpRichardsAvail.SuspendLayout();
			this.tabSpRichardsPlaceOrder.SuspendLayout();
			this.tabSpRichardsOrderUpdates.SuspendLayout();
			this.tabSpRichardsPrice.SuspendLayout();
			this.tabSSI.SuspendLayout();
			this.tabSSITabs.SuspendLayout();
			this.tabSSIProduct.SuspendLayout();
			this.tabSSIAvailability.SuspendLayout();
			this.tabSSIPrice.SuspendLayout();
			this.tabSSIPlaceOrder.SuspendLayout();
			this.tabSSIOrderUpdates.SuspendLayout();
			this.tabInvoice.SuspendLayout();
			this.tabSunriseTabs.SuspendLayout();
			this.tabSunrisePriceAvail.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabSuppliesNetwork.SuspendLayout();
			this.tabSuppliesNetworkPriceAvail.SuspendLayout();
			this.tabPage8.SuspendLayout();
			this.tabSynnexTabs.SuspendLayout();
			this.tabControl3.SuspendLayout();
			this.tabSynnexPriceAvailFeed.SuspendLayout();
			this.tabSynnexCat.SuspendLayout();
			this.tabSynnexInventory.SuspendLayout();
			this.tabTechData.SuspendLayout();
			this.tabTechDataTabs.SuspendLayout();
			this.tabTechDataProduct.SuspendLayout();
			this.tabTechDataAvailability.SuspendLayout();
			this.tabTechDataPrice.SuspendLayout();
			this.tabTestFreaks.SuspendLayout();
			this.tabTestFreaksTabs.SuspendLayout();
			this.tabTestFreaksRatingFeed.SuspendLayout();
			this.tabTestFreaksReviewExport.SuspendLayout();
			this.tabTransamerican.SuspendLayout();
			this.tabTransamericanCTRL.SuspendLayout();
			this.tabTransamericanProductFeed.SuspendLayout();
			this.tabTransamericanAvail.SuspendLayout();
			this.tabTransamericanDimesionsFeed.SuspendLayout();
			this.tabWynit.SuspendLayout();
			this.tabWynitTabs.SuspendLayout();
			this.tabWynitPriceAvail.SuspendLayout();
			this.tabWynitPlaceOrder.SuspendLayout();
			this.tabWynitOrderUpdates.SuspendLayout();
			this.tabCalvino.SuspendLayout();
			this.tabCalvinoCtrl.SuspendLayout();
			this.tabCalvinoProductFeed.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage7.SuspendLayout();
			this.tabProcessor.SuspendLayout();
			this.tabSyteFen.SuspendLayout();
			this.tabSyteFenTabs.SuspendLayout();
			this.tabEcommOrderTests.SuspendLayout();
			this.tabVendorOrderUpdates.SuspendLayout();
			this.tabVendorTrackingUpdates.SuspendLayout();
			this.tabProductCarrierShipWeightUpdate.SuspendLayout();
			this.tabFileUploadProcessorUpdates.SuspendLayout();
			this.tabAutomaticOrderProcessor.SuspendLayout();
			this.tabProductProcessor.SuspendLayout();
			this.tabCALVINOEmailProcessor.SuspendLayout();
			this.tabReturnsProcessor.SuspendLayout();
			this.tabZendeskTicketUpdates.SuspendLayout();
			this.tabVendorProcessor.SuspendLayout();
			this.tabMarketplaceProcessor.SuspendLayout();
			this.tabSalesforceIntegration.SuspendLayout();
			this.SuspendLayout();
			// 
			// txtMsgLog
			// 
			this.txtMsgLog.Location = new System.Drawing.Point(18, 65);
			this.txtMsgLog.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtMsgLog.Multiline = true;
			this.txtMsgLog.Name = "txtMsgLog";
			this.txtMsgLog.ReadOnly = true;
			this.txtMsgLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtMsgLog.Size = new System.Drawing.Size(1057, 138);
			this.txtMsgLog.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(18, 40);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 20);
			this.label2.TabIndex = 8;
			this.label2.Text = "Thread(s) set to process:";
			// 
			// lblSetToProcess
			// 
			this.lblSetToProcess.AutoSize = true;
			this.lblSetToProcess.Location = new System.Drawing.Point(250, 40);
			this.lblSetToProcess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblSetToProcess.Name = "lblSetToProcess";
			this.lblSetToProcess.Size = new System.Drawing.Size(0, 20);
			this.lblSetToProcess.TabIndex = 9;
			// 
			// chkUseLocalFiles
			// 
			this.chkUseLocalFiles.AutoSize = true;
			this.chkUseLocalFiles.Location = new System.Drawing.Point(160, 915);
			this.chkUseLocalFiles.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.chkUseLocalFiles.Name = "chkUseLocalFiles";
			this.chkUseLocalFiles.Size = new System.Drawing.Size(143, 24);
			this.chkUseLocalFiles.TabIndex = 14;
			this.chkUseLocalFiles.Text = "Use Local Files";
			this.chkUseLocalFiles.UseVisualStyleBackColor = true;
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(837, 865);
			this.btnStop.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(148, 35);
			this.btnStop.TabIndex = 13;
			this.btnStop.Text = "Stop Threads";
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnRun
			// 
			this.btnRun.Location = new System.Drawing.Point(330, 909);
			this.btnRun.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnRun.Name = "btnRun";
			this.btnRun.Size = new System.Drawing.Size(112, 35);
			this.btnRun.TabIndex = 12;
			this.btnRun.Text = "Run";
			this.btnRun.UseVisualStyleBackColor = true;
			this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(28, 834);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(468, 20);
			this.label1.TabIndex = 11;
			this.label1.Text = "Select task below and click \"run\" to force an individual task to run.";
			// 
			// cmbForceTask
			// 
			this.cmbForceTask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbForceTask.FormattingEnabled = true;
			this.cmbForceTask.Location = new System.Drawing.Point(42, 868);
			this.cmbForceTask.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.cmbForceTask.Name = "cmbForceTask";
			this.cmbForceTask.Size = new System.Drawing.Size(482, 28);
			this.cmbForceTask.TabIndex = 10;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pnlMarketplaceProcessor
			// 
			this.pnlMarketplaceProcessor.Controls.Add(this.tabMarketplaceProcessorPages);
			this.pnlMarketplaceProcessor.Location = new System.Drawing.Point(4, 9);
			this.pnlMarketplaceProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.pnlMarketplaceProcessor.Name = "pnlMarketplaceProcessor";
			this.pnlMarketplaceProcessor.Size = new System.Drawing.Size(1092, 568);
			this.pnlMarketplaceProcessor.TabIndex = 16;
			// 
			// tabMarketplaceProcessorPages
			// 
			this.tabMarketplaceProcessorPages.Controls.Add(this.tab3dCart);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabAmazonUpdates);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabChannelAdvisorUpdates);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabCnetDataUpdates);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabNeweggUpdates);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabSearsUpdates);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabRakutenUpdates);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabScheduledExports);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabFeedvisor);
			this.tabMarketplaceProcessorPages.Controls.Add(this.TabJet);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabWalmart);
			this.tabMarketplaceProcessorPages.Controls.Add(this.tabFlxpoint);
			this.tabMarketplaceProcessorPages.Location = new System.Drawing.Point(4, 5);
			this.tabMarketplaceProcessorPages.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabMarketplaceProcessorPages.Multiline = true;
			this.tabMarketplaceProcessorPages.Name = "tabMarketplaceProcessorPages";
			this.tabMarketplaceProcessorPages.SelectedIndex = 0;
			this.tabMarketplaceProcessorPages.Size = new System.Drawing.Size(1070, 545);
			this.tabMarketplaceProcessorPages.TabIndex = 1;
			// 
			// tab3dCart
			// 
			this.tab3dCart.Controls.Add(this.tab3dCartTabs);
			this.tab3dCart.Location = new System.Drawing.Point(4, 29);
			this.tab3dCart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCart.Name = "tab3dCart";
			this.tab3dCart.Size = new System.Drawing.Size(1062, 512);
			this.tab3dCart.TabIndex = 3;
			this.tab3dCart.Text = "3dCart";
			this.tab3dCart.UseVisualStyleBackColor = true;
			// 
			// tab3dCartTabs
			// 
			this.tab3dCartTabs.Controls.Add(this.tab3dCartListingUpdates);
			this.tab3dCartTabs.Controls.Add(this.tab3dCartGetOrders);
			this.tab3dCartTabs.Controls.Add(this.tab3dCartTrackingUpdates);
			this.tab3dCartTabs.Controls.Add(this.tab3dCartDataMaintenance);
			this.tab3dCartTabs.Controls.Add(this.tab3dCartSignifydCaseUpdates);
			this.tab3dCartTabs.Controls.Add(this.tab3dCartCustomerUpdates);
			this.tab3dCartTabs.Location = new System.Drawing.Point(4, 11);
			this.tab3dCartTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartTabs.Name = "tab3dCartTabs";
			this.tab3dCartTabs.SelectedIndex = 0;
			this.tab3dCartTabs.Size = new System.Drawing.Size(1048, 489);
			this.tab3dCartTabs.TabIndex = 14;
			// 
			// tab3dCartListingUpdates
			// 
			this.tab3dCartListingUpdates.Controls.Add(this.txt3dCartListingUpdates);
			this.tab3dCartListingUpdates.Location = new System.Drawing.Point(4, 29);
			this.tab3dCartListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartListingUpdates.Name = "tab3dCartListingUpdates";
			this.tab3dCartListingUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartListingUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tab3dCartListingUpdates.TabIndex = 0;
			this.tab3dCartListingUpdates.Text = "Listing Updates";
			this.tab3dCartListingUpdates.UseVisualStyleBackColor = true;
			// 
			// txt3dCartListingUpdates
			// 
			this.txt3dCartListingUpdates.Location = new System.Drawing.Point(9, 9);
			this.txt3dCartListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txt3dCartListingUpdates.Multiline = true;
			this.txt3dCartListingUpdates.Name = "txt3dCartListingUpdates";
			this.txt3dCartListingUpdates.ReadOnly = true;
			this.txt3dCartListingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt3dCartListingUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txt3dCartListingUpdates.TabIndex = 13;
			// 
			// tab3dCartGetOrders
			// 
			this.tab3dCartGetOrders.Controls.Add(this.txt3dCartGetOrders);
			this.tab3dCartGetOrders.Location = new System.Drawing.Point(4, 29);
			this.tab3dCartGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartGetOrders.Name = "tab3dCartGetOrders";
			this.tab3dCartGetOrders.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartGetOrders.Size = new System.Drawing.Size(1040, 456);
			this.tab3dCartGetOrders.TabIndex = 1;
			this.tab3dCartGetOrders.Text = "Get Orders";
			this.tab3dCartGetOrders.UseVisualStyleBackColor = true;
			// 
			// txt3dCartGetOrders
			// 
			this.txt3dCartGetOrders.Location = new System.Drawing.Point(9, 9);
			this.txt3dCartGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txt3dCartGetOrders.Multiline = true;
			this.txt3dCartGetOrders.Name = "txt3dCartGetOrders";
			this.txt3dCartGetOrders.ReadOnly = true;
			this.txt3dCartGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt3dCartGetOrders.Size = new System.Drawing.Size(1016, 429);
			this.txt3dCartGetOrders.TabIndex = 14;
			// 
			// tab3dCartTrackingUpdates
			// 
			this.tab3dCartTrackingUpdates.Controls.Add(this.txt3dCartTrackingUpdates);
			this.tab3dCartTrackingUpdates.Location = new System.Drawing.Point(4, 29);
			this.tab3dCartTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartTrackingUpdates.Name = "tab3dCartTrackingUpdates";
			this.tab3dCartTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tab3dCartTrackingUpdates.TabIndex = 2;
			this.tab3dCartTrackingUpdates.Text = "Tracking Updates";
			this.tab3dCartTrackingUpdates.UseVisualStyleBackColor = true;
			// 
			// txt3dCartTrackingUpdates
			// 
			this.txt3dCartTrackingUpdates.Location = new System.Drawing.Point(9, 9);
			this.txt3dCartTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txt3dCartTrackingUpdates.Multiline = true;
			this.txt3dCartTrackingUpdates.Name = "txt3dCartTrackingUpdates";
			this.txt3dCartTrackingUpdates.ReadOnly = true;
			this.txt3dCartTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt3dCartTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txt3dCartTrackingUpdates.TabIndex = 14;
			// 
			// tab3dCartDataMaintenance
			// 
			this.tab3dCartDataMaintenance.Controls.Add(this.txt3dCartDataMaintenance);
			this.tab3dCartDataMaintenance.Location = new System.Drawing.Point(4, 29);
			this.tab3dCartDataMaintenance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartDataMaintenance.Name = "tab3dCartDataMaintenance";
			this.tab3dCartDataMaintenance.Size = new System.Drawing.Size(1040, 456);
			this.tab3dCartDataMaintenance.TabIndex = 3;
			this.tab3dCartDataMaintenance.Text = "Data Maintenance";
			this.tab3dCartDataMaintenance.UseVisualStyleBackColor = true;
			// 
			// txt3dCartDataMaintenance
			// 
			this.txt3dCartDataMaintenance.Location = new System.Drawing.Point(9, 9);
			this.txt3dCartDataMaintenance.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txt3dCartDataMaintenance.Multiline = true;
			this.txt3dCartDataMaintenance.Name = "txt3dCartDataMaintenance";
			this.txt3dCartDataMaintenance.ReadOnly = true;
			this.txt3dCartDataMaintenance.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt3dCartDataMaintenance.Size = new System.Drawing.Size(1016, 429);
			this.txt3dCartDataMaintenance.TabIndex = 15;
			// 
			// tab3dCartSignifydCaseUpdates
			// 
			this.tab3dCartSignifydCaseUpdates.Controls.Add(this.txt3dCartSignifydCaseUpdates);
			this.tab3dCartSignifydCaseUpdates.Location = new System.Drawing.Point(4, 29);
			this.tab3dCartSignifydCaseUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartSignifydCaseUpdates.Name = "tab3dCartSignifydCaseUpdates";
			this.tab3dCartSignifydCaseUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tab3dCartSignifydCaseUpdates.TabIndex = 4;
			this.tab3dCartSignifydCaseUpdates.Text = "Signifyd Case Updates";
			this.tab3dCartSignifydCaseUpdates.UseVisualStyleBackColor = true;
			// 
			// txt3dCartSignifydCaseUpdates
			// 
			this.txt3dCartSignifydCaseUpdates.Location = new System.Drawing.Point(9, 9);
			this.txt3dCartSignifydCaseUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txt3dCartSignifydCaseUpdates.Multiline = true;
			this.txt3dCartSignifydCaseUpdates.Name = "txt3dCartSignifydCaseUpdates";
			this.txt3dCartSignifydCaseUpdates.ReadOnly = true;
			this.txt3dCartSignifydCaseUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt3dCartSignifydCaseUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txt3dCartSignifydCaseUpdates.TabIndex = 16;
			// 
			// tab3dCartCustomerUpdates
			// 
			this.tab3dCartCustomerUpdates.Controls.Add(this.txt3dCartCustomerUpdates);
			this.tab3dCartCustomerUpdates.Location = new System.Drawing.Point(4, 29);
			this.tab3dCartCustomerUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tab3dCartCustomerUpdates.Name = "tab3dCartCustomerUpdates";
			this.tab3dCartCustomerUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tab3dCartCustomerUpdates.TabIndex = 5;
			this.tab3dCartCustomerUpdates.Text = "Customer Updates";
			this.tab3dCartCustomerUpdates.UseVisualStyleBackColor = true;
			// 
			// txt3dCartCustomerUpdates
			// 
			this.txt3dCartCustomerUpdates.Location = new System.Drawing.Point(9, 9);
			this.txt3dCartCustomerUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txt3dCartCustomerUpdates.Multiline = true;
			this.txt3dCartCustomerUpdates.Name = "txt3dCartCustomerUpdates";
			this.txt3dCartCustomerUpdates.ReadOnly = true;
			this.txt3dCartCustomerUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txt3dCartCustomerUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txt3dCartCustomerUpdates.TabIndex = 14;
			// 
			// tabAmazonUpdates
			// 
			this.tabAmazonUpdates.Controls.Add(this.tabMarketplaceAmazonUpdates);
			this.tabAmazonUpdates.Location = new System.Drawing.Point(4, 54);
			this.tabAmazonUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonUpdates.Name = "tabAmazonUpdates";
			this.tabAmazonUpdates.Size = new System.Drawing.Size(1062, 487);
			this.tabAmazonUpdates.TabIndex = 6;
			this.tabAmazonUpdates.Text = "Amazon";
			this.tabAmazonUpdates.UseVisualStyleBackColor = true;
			// 
			// tabMarketplaceAmazonUpdates
			// 
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonListingUpdates);
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonRepricer);
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonReportPickup);
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonProcessReports);
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonGetOrders);
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonTrackingUpdates);
			this.tabMarketplaceAmazonUpdates.Controls.Add(this.tabAmazonListingDataManagement);
			this.tabMarketplaceAmazonUpdates.Location = new System.Drawing.Point(4, 11);
			this.tabMarketplaceAmazonUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabMarketplaceAmazonUpdates.Name = "tabMarketplaceAmazonUpdates";
			this.tabMarketplaceAmazonUpdates.SelectedIndex = 0;
			this.tabMarketplaceAmazonUpdates.Size = new System.Drawing.Size(1048, 489);
			this.tabMarketplaceAmazonUpdates.TabIndex = 15;
			// 
			// tabAmazonListingUpdates
			// 
			this.tabAmazonListingUpdates.Controls.Add(this.txtAmazonListingUpdates);
			this.tabAmazonListingUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonListingUpdates.Name = "tabAmazonListingUpdates";
			this.tabAmazonListingUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonListingUpdates.TabIndex = 5;
			this.tabAmazonListingUpdates.Text = "Listing Updates";
			this.tabAmazonListingUpdates.UseVisualStyleBackColor = true;
			// 
			// txtAmazonListingUpdates
			// 
			this.txtAmazonListingUpdates.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonListingUpdates.Multiline = true;
			this.txtAmazonListingUpdates.Name = "txtAmazonListingUpdates";
			this.txtAmazonListingUpdates.ReadOnly = true;
			this.txtAmazonListingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonListingUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonListingUpdates.TabIndex = 15;
			// 
			// tabAmazonRepricer
			// 
			this.tabAmazonRepricer.Controls.Add(this.txtAmazonRepricer);
			this.tabAmazonRepricer.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonRepricer.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonRepricer.Name = "tabAmazonRepricer";
			this.tabAmazonRepricer.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonRepricer.TabIndex = 2;
			this.tabAmazonRepricer.Text = "Repricer Export";
			this.tabAmazonRepricer.UseVisualStyleBackColor = true;
			// 
			// txtAmazonRepricer
			// 
			this.txtAmazonRepricer.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonRepricer.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonRepricer.Multiline = true;
			this.txtAmazonRepricer.Name = "txtAmazonRepricer";
			this.txtAmazonRepricer.ReadOnly = true;
			this.txtAmazonRepricer.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonRepricer.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonRepricer.TabIndex = 14;
			// 
			// tabAmazonReportPickup
			// 
			this.tabAmazonReportPickup.Controls.Add(this.txtAmazonReportPickup1);
			this.tabAmazonReportPickup.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonReportPickup.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonReportPickup.Name = "tabAmazonReportPickup";
			this.tabAmazonReportPickup.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonReportPickup.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonReportPickup.TabIndex = 3;
			this.tabAmazonReportPickup.Text = "Report Pickup";
			this.tabAmazonReportPickup.UseVisualStyleBackColor = true;
			// 
			// txtAmazonReportPickup1
			// 
			this.txtAmazonReportPickup1.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonReportPickup1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonReportPickup1.Multiline = true;
			this.txtAmazonReportPickup1.Name = "txtAmazonReportPickup1";
			this.txtAmazonReportPickup1.ReadOnly = true;
			this.txtAmazonReportPickup1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonReportPickup1.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonReportPickup1.TabIndex = 15;
			// 
			// tabAmazonProcessReports
			// 
			this.tabAmazonProcessReports.Controls.Add(this.txtAmazonProcessReports);
			this.tabAmazonProcessReports.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonProcessReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonProcessReports.Name = "tabAmazonProcessReports";
			this.tabAmazonProcessReports.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonProcessReports.TabIndex = 4;
			this.tabAmazonProcessReports.Text = "Report Processor";
			this.tabAmazonProcessReports.UseVisualStyleBackColor = true;
			// 
			// txtAmazonProcessReports
			// 
			this.txtAmazonProcessReports.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonProcessReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonProcessReports.Multiline = true;
			this.txtAmazonProcessReports.Name = "txtAmazonProcessReports";
			this.txtAmazonProcessReports.ReadOnly = true;
			this.txtAmazonProcessReports.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonProcessReports.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonProcessReports.TabIndex = 16;
			// 
			// tabAmazonGetOrders
			// 
			this.tabAmazonGetOrders.Controls.Add(this.txtAmazonGetOrders);
			this.tabAmazonGetOrders.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonGetOrders.Name = "tabAmazonGetOrders";
			this.tabAmazonGetOrders.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonGetOrders.TabIndex = 6;
			this.tabAmazonGetOrders.Text = "Get Orders";
			this.tabAmazonGetOrders.UseVisualStyleBackColor = true;
			// 
			// txtAmazonGetOrders
			// 
			this.txtAmazonGetOrders.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonGetOrders.Multiline = true;
			this.txtAmazonGetOrders.Name = "txtAmazonGetOrders";
			this.txtAmazonGetOrders.ReadOnly = true;
			this.txtAmazonGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonGetOrders.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonGetOrders.TabIndex = 16;
			// 
			// tabAmazonTrackingUpdates
			// 
			this.tabAmazonTrackingUpdates.Controls.Add(this.txtAmazonTrackingUpdates);
			this.tabAmazonTrackingUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonTrackingUpdates.Name = "tabAmazonTrackingUpdates";
			this.tabAmazonTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonTrackingUpdates.TabIndex = 7;
			this.tabAmazonTrackingUpdates.Text = "Tracking Updates";
			this.tabAmazonTrackingUpdates.UseVisualStyleBackColor = true;
			// 
			// txtAmazonTrackingUpdates
			// 
			this.txtAmazonTrackingUpdates.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonTrackingUpdates.Multiline = true;
			this.txtAmazonTrackingUpdates.Name = "txtAmazonTrackingUpdates";
			this.txtAmazonTrackingUpdates.ReadOnly = true;
			this.txtAmazonTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonTrackingUpdates.TabIndex = 16;
			// 
			// tabAmazonListingDataManagement
			// 
			this.tabAmazonListingDataManagement.Controls.Add(this.txtAmazonListingDataManagement);
			this.tabAmazonListingDataManagement.Location = new System.Drawing.Point(4, 29);
			this.tabAmazonListingDataManagement.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAmazonListingDataManagement.Name = "tabAmazonListingDataManagement";
			this.tabAmazonListingDataManagement.Size = new System.Drawing.Size(1040, 456);
			this.tabAmazonListingDataManagement.TabIndex = 8;
			this.tabAmazonListingDataManagement.Text = "Listing Data Management";
			this.tabAmazonListingDataManagement.UseVisualStyleBackColor = true;
			// 
			// txtAmazonListingDataManagement
			// 
			this.txtAmazonListingDataManagement.Location = new System.Drawing.Point(9, 9);
			this.txtAmazonListingDataManagement.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAmazonListingDataManagement.Multiline = true;
			this.txtAmazonListingDataManagement.Name = "txtAmazonListingDataManagement";
			this.txtAmazonListingDataManagement.ReadOnly = true;
			this.txtAmazonListingDataManagement.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAmazonListingDataManagement.Size = new System.Drawing.Size(1016, 429);
			this.txtAmazonListingDataManagement.TabIndex = 17;
			// 
			// tabChannelAdvisorUpdates
			// 
			this.tabChannelAdvisorUpdates.Controls.Add(this.tabChannelAdvisorTabs);
			this.tabChannelAdvisorUpdates.Location = new System.Drawing.Point(4, 54);
			this.tabChannelAdvisorUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorUpdates.Name = "tabChannelAdvisorUpdates";
			this.tabChannelAdvisorUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorUpdates.Size = new System.Drawing.Size(1062, 487);
			this.tabChannelAdvisorUpdates.TabIndex = 1;
			this.tabChannelAdvisorUpdates.Text = "ChannelAdvisor";
			this.tabChannelAdvisorUpdates.UseVisualStyleBackColor = true;
			// 
			// tabChannelAdvisorTabs
			// 
			this.tabChannelAdvisorTabs.Controls.Add(this.tabChannelAdvisorListingUpdates);
			this.tabChannelAdvisorTabs.Controls.Add(this.tabChannelAdvisorGetOrders);
			this.tabChannelAdvisorTabs.Controls.Add(this.tabChannelAdvisorTrackingUpdates);
			this.tabChannelAdvisorTabs.Controls.Add(this.tabChannelAdvisorGetReports);
			this.tabChannelAdvisorTabs.Controls.Add(this.tabEbayAppEagle);
			this.tabChannelAdvisorTabs.Controls.Add(this.tabEbayTransactionUpdates);
			this.tabChannelAdvisorTabs.Controls.Add(this.tabPayPalTransactionUpdates);
			this.tabChannelAdvisorTabs.Location = new System.Drawing.Point(4, 11);
			this.tabChannelAdvisorTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorTabs.Name = "tabChannelAdvisorTabs";
			this.tabChannelAdvisorTabs.SelectedIndex = 0;
			this.tabChannelAdvisorTabs.Size = new System.Drawing.Size(1048, 489);
			this.tabChannelAdvisorTabs.TabIndex = 13;
			// 
			// tabChannelAdvisorListingUpdates
			// 
			this.tabChannelAdvisorListingUpdates.Controls.Add(this.txtChannelAdvisorListingUpdates);
			this.tabChannelAdvisorListingUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabChannelAdvisorListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorListingUpdates.Name = "tabChannelAdvisorListingUpdates";
			this.tabChannelAdvisorListingUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorListingUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tabChannelAdvisorListingUpdates.TabIndex = 0;
			this.tabChannelAdvisorListingUpdates.Text = "Listing Updates";
			this.tabChannelAdvisorListingUpdates.UseVisualStyleBackColor = true;
			// 
			// txtChannelAdvisorListingUpdates
			// 
			this.txtChannelAdvisorListingUpdates.Location = new System.Drawing.Point(9, 9);
			this.txtChannelAdvisorListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtChannelAdvisorListingUpdates.Multiline = true;
			this.txtChannelAdvisorListingUpdates.Name = "txtChannelAdvisorListingUpdates";
			this.txtChannelAdvisorListingUpdates.ReadOnly = true;
			this.txtChannelAdvisorListingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtChannelAdvisorListingUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txtChannelAdvisorListingUpdates.TabIndex = 13;
			this.txtChannelAdvisorListingUpdates.TextChanged += new System.EventHandler(this.txtChannelAdvisorListingUpdates_TextChanged);
			// 
			// tabChannelAdvisorGetOrders
			// 
			this.tabChannelAdvisorGetOrders.Controls.Add(this.txtChannelAdvisorGetOrders);
			this.tabChannelAdvisorGetOrders.Location = new System.Drawing.Point(4, 29);
			this.tabChannelAdvisorGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorGetOrders.Name = "tabChannelAdvisorGetOrders";
			this.tabChannelAdvisorGetOrders.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabChannelAdvisorGetOrders.Size = new System.Drawing.Size(1040, 456);
			this.tabChannelAdvisorGetOrders.TabIndex = 1;
			this.tabChannelAdvisorGetOrders.Text = "Get Orders";
			this.InitializeComponentPart2();
			this.InitializeComponentPart3();
			this.InitializeComponentPart4();
		}
	}
}
