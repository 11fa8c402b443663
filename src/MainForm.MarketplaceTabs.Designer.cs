/*
 * Lays out the form's log area as nested tab controls, one group per marketplace or distributor,
 * where each leaf tab page holds a single multiline text box that shows one job's progress. A list
 * of currently running jobs sits beside them, under its own label. The vendor pages are grouped in
 * a separate panel, in a multiline tab strip.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Security.Policy;
using System.Windows.Forms;
using AmazonMarketplaceWebService;
using MarketplaceWebService;
using Newtonsoft.Json;
using RestSharp;
using Calvino.BigCommerce;
using Calvino.BigcommerceLibrary;
using Calvino.DataLayer.Business;
using Calvino.DataLayer.DataAccess.EntityFramework.Exceptions;
using Calvino.DataLayer.Managers;
using Calvino.DataLayer.Web;
using Calvino.EmailLibrary;
using Calvino.EnterpriseLibrary;
using Calvino.Ftp;
using Calvino.ProductLibrary;
using Calvino.UpdUpsLibrary;
using Calvino.Walmart;
using Calvino.Walmart.PriceCA;
using Calvino.Workflow.DataModel;
using Calvino.Workflow.Entities;
using CalvinoArchitect;
using CalvinoArchitect.DataAccess.EntityFramework.DataModel;
using CalvinoArchitect.DataAccess.EntityFramework.Exceptions;
using CalvinoArchitect.DataAccess.EntityFramework.Manager;
using CalvinoArchitect.Managers;
using CalvinoDistributionIntegration;
using CalvinoDistributionIntegration.Product;
using CalvinoDistributionIntegration.Transactions;
using CalvinoDistributionIntegration.Vendors;
using CalvinoDistributionIntegration.Vendors.Common;
using CalvinoDistributionIntegration.Vendors.TechData;
using CalvinoDistributionIntegration.Web;
using CalvinoDistributionIntegration.Web.Rakuten;
using CalvinoDistributionIntegration.Web.Walmart;
using CalvinoEnterpriseManager;
using CalvinoFirstData;
using CalvinoIntegrationManager;
using CalvinoTransactionIntegration;
using CalvinoTransactionIntegration.PayPal;
using CalvinoDistributionIntegration.Web.Newegg;
using SyteFen.Winsoft;
using WinSCPnet;
using Calvino.CNETWeb;
using Calvino.SearsApi;

namespace SyteFen
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Only sets properties and parents controls, never creates them, so every field it touches
        /// must already be constructed or the first assignment throws. The order of each
        /// Controls.Add call on a tab control sets the order in which its pages appear.
        /// </summary>
        private void InitializeComponentPart2()
        {
            this.tabChannelAdvisorGetOrders.UseVisualStyleBackColor = true;
            this.txtChannelAdvisorGetOrders.Location = new System.Drawing.Point(9, 9);
            this.txtChannelAdvisorGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtChannelAdvisorGetOrders.Multiline = true;
            this.txtChannelAdvisorGetOrders.Name = "txtChannelAdvisorGetOrders";
            this.txtChannelAdvisorGetOrders.ReadOnly = true;
            this.txtChannelAdvisorGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtChannelAdvisorGetOrders.Size = new System.Drawing.Size(1016, 429);
            this.txtChannelAdvisorGetOrders.TabIndex = 14;
            // 
            // tabChannelAdvisorTrackingUpdates
            // 
            this.tabChannelAdvisorTrackingUpdates.Controls.Add(this.txtChannelAdvisorTrackingUpdates);
            this.tabChannelAdvisorTrackingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabChannelAdvisorTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabChannelAdvisorTrackingUpdates.Name = "tabChannelAdvisorTrackingUpdates";
            this.tabChannelAdvisorTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabChannelAdvisorTrackingUpdates.TabIndex = 2;
            this.tabChannelAdvisorTrackingUpdates.Text = "Tracking Updates";
            this.tabChannelAdvisorTrackingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtChannelAdvisorTrackingUpdates
            // 
            this.txtChannelAdvisorTrackingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtChannelAdvisorTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtChannelAdvisorTrackingUpdates.Multiline = true;
            this.txtChannelAdvisorTrackingUpdates.Name = "txtChannelAdvisorTrackingUpdates";
            this.txtChannelAdvisorTrackingUpdates.ReadOnly = true;
            this.txtChannelAdvisorTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtChannelAdvisorTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtChannelAdvisorTrackingUpdates.TabIndex = 14;
            // 
            // tabChannelAdvisorGetReports
            // 
            this.tabChannelAdvisorGetReports.Controls.Add(this.txtChannelAdvisorGetReports);
            this.tabChannelAdvisorGetReports.Location = new System.Drawing.Point(4, 29);
            this.tabChannelAdvisorGetReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabChannelAdvisorGetReports.Name = "tabChannelAdvisorGetReports";
            this.tabChannelAdvisorGetReports.Size = new System.Drawing.Size(1040, 456);
            this.tabChannelAdvisorGetReports.TabIndex = 3;
            this.tabChannelAdvisorGetReports.Text = "Get Reports";
            this.tabChannelAdvisorGetReports.UseVisualStyleBackColor = true;
            // 
            // txtChannelAdvisorGetReports
            // 
            this.txtChannelAdvisorGetReports.Location = new System.Drawing.Point(9, 9);
            this.txtChannelAdvisorGetReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtChannelAdvisorGetReports.Multiline = true;
            this.txtChannelAdvisorGetReports.Name = "txtChannelAdvisorGetReports";
            this.txtChannelAdvisorGetReports.ReadOnly = true;
            this.txtChannelAdvisorGetReports.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtChannelAdvisorGetReports.Size = new System.Drawing.Size(1016, 429);
            this.txtChannelAdvisorGetReports.TabIndex = 15;
            // 
            // tabEbayAppEagle
            // 
            this.tabEbayAppEagle.Controls.Add(this.txtEbayAppEagle);
            this.tabEbayAppEagle.Location = new System.Drawing.Point(4, 29);
            this.tabEbayAppEagle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEbayAppEagle.Name = "tabEbayAppEagle";
            this.tabEbayAppEagle.Size = new System.Drawing.Size(1040, 456);
            this.tabEbayAppEagle.TabIndex = 4;
            this.tabEbayAppEagle.Text = "Ebay AppEagle Export";
            this.tabEbayAppEagle.UseVisualStyleBackColor = true;
            // 
            // txtEbayAppEagle
            // 
            this.txtEbayAppEagle.Location = new System.Drawing.Point(9, 9);
            this.txtEbayAppEagle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtEbayAppEagle.Multiline = true;
            this.txtEbayAppEagle.Name = "txtEbayAppEagle";
            this.txtEbayAppEagle.ReadOnly = true;
            this.txtEbayAppEagle.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEbayAppEagle.Size = new System.Drawing.Size(1016, 429);
            this.txtEbayAppEagle.TabIndex = 16;
            // 
            // tabEbayTransactionUpdates
            // 
            this.tabEbayTransactionUpdates.Controls.Add(this.txtEbayTransactionUpdates);
            this.tabEbayTransactionUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabEbayTransactionUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEbayTransactionUpdates.Name = "tabEbayTransactionUpdates";
            this.tabEbayTransactionUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabEbayTransactionUpdates.TabIndex = 5;
            this.tabEbayTransactionUpdates.Text = "Ebay Transactions";
            this.tabEbayTransactionUpdates.UseVisualStyleBackColor = true;
            // 
            // txtEbayTransactionUpdates
            // 
            this.txtEbayTransactionUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtEbayTransactionUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtEbayTransactionUpdates.Multiline = true;
            this.txtEbayTransactionUpdates.Name = "txtEbayTransactionUpdates";
            this.txtEbayTransactionUpdates.ReadOnly = true;
            this.txtEbayTransactionUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEbayTransactionUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtEbayTransactionUpdates.TabIndex = 17;
            // 
            // tabPayPalTransactionUpdates
            // 
            this.tabPayPalTransactionUpdates.Controls.Add(this.txtPayPalTransactionUpdates);
            this.tabPayPalTransactionUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabPayPalTransactionUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPayPalTransactionUpdates.Name = "tabPayPalTransactionUpdates";
            this.tabPayPalTransactionUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabPayPalTransactionUpdates.TabIndex = 6;
            this.tabPayPalTransactionUpdates.Text = "PayPal Transaction";
            this.tabPayPalTransactionUpdates.UseVisualStyleBackColor = true;
            // 
            // txtPayPalTransactionUpdates
            // 
            this.txtPayPalTransactionUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtPayPalTransactionUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtPayPalTransactionUpdates.Multiline = true;
            this.txtPayPalTransactionUpdates.Name = "txtPayPalTransactionUpdates";
            this.txtPayPalTransactionUpdates.ReadOnly = true;
            this.txtPayPalTransactionUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtPayPalTransactionUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtPayPalTransactionUpdates.TabIndex = 18;
            // 
            // tabCnetDataUpdates
            // 
            this.tabCnetDataUpdates.Controls.Add(this.tabCnetTabs);
            this.tabCnetDataUpdates.Location = new System.Drawing.Point(4, 54);
            this.tabCnetDataUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetDataUpdates.Name = "tabCnetDataUpdates";
            this.tabCnetDataUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetDataUpdates.Size = new System.Drawing.Size(1062, 487);
            this.tabCnetDataUpdates.TabIndex = 0;
            this.tabCnetDataUpdates.Text = "CNET";
            this.tabCnetDataUpdates.UseVisualStyleBackColor = true;
            // 
            // tabCnetTabs
            // 
            this.tabCnetTabs.Controls.Add(this.tabCnetTabDataUpdates);
            this.tabCnetTabs.Controls.Add(this.tabCnetTabLeadUpdates);
            this.tabCnetTabs.Location = new System.Drawing.Point(9, 9);
            this.tabCnetTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetTabs.Name = "tabCnetTabs";
            this.tabCnetTabs.SelectedIndex = 0;
            this.tabCnetTabs.Size = new System.Drawing.Size(1044, 491);
            this.tabCnetTabs.TabIndex = 12;
            // 
            // tabCnetTabDataUpdates
            // 
            this.tabCnetTabDataUpdates.Controls.Add(this.txtCnetDataUpdates);
            this.tabCnetTabDataUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabCnetTabDataUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetTabDataUpdates.Name = "tabCnetTabDataUpdates";
            this.tabCnetTabDataUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetTabDataUpdates.Size = new System.Drawing.Size(1036, 458);
            this.tabCnetTabDataUpdates.TabIndex = 0;
            this.tabCnetTabDataUpdates.Text = "CNET Data Updates";
            this.tabCnetTabDataUpdates.UseVisualStyleBackColor = true;
            // 
            // txtCnetDataUpdates
            // 
            this.txtCnetDataUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtCnetDataUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtCnetDataUpdates.Multiline = true;
            this.txtCnetDataUpdates.Name = "txtCnetDataUpdates";
            this.txtCnetDataUpdates.ReadOnly = true;
            this.txtCnetDataUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCnetDataUpdates.Size = new System.Drawing.Size(1012, 430);
            this.txtCnetDataUpdates.TabIndex = 12;
            // 
            // tabCnetTabLeadUpdates
            // 
            this.tabCnetTabLeadUpdates.Controls.Add(this.txtCnetLeadUpdates);
            this.tabCnetTabLeadUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabCnetTabLeadUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetTabLeadUpdates.Name = "tabCnetTabLeadUpdates";
            this.tabCnetTabLeadUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabCnetTabLeadUpdates.Size = new System.Drawing.Size(1036, 458);
            this.tabCnetTabLeadUpdates.TabIndex = 1;
            this.tabCnetTabLeadUpdates.Text = "CNET Lead Updates";
            this.tabCnetTabLeadUpdates.UseVisualStyleBackColor = true;
            // 
            // txtCnetLeadUpdates
            // 
            this.txtCnetLeadUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtCnetLeadUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtCnetLeadUpdates.Multiline = true;
            this.txtCnetLeadUpdates.Name = "txtCnetLeadUpdates";
            this.txtCnetLeadUpdates.ReadOnly = true;
            this.txtCnetLeadUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtCnetLeadUpdates.Size = new System.Drawing.Size(1012, 430);
            this.txtCnetLeadUpdates.TabIndex = 13;
            // 
            // tabNeweggUpdates
            // 
            this.tabNeweggUpdates.Controls.Add(this.tabNeweggTabs);
            this.tabNeweggUpdates.Location = new System.Drawing.Point(4, 54);
            this.tabNeweggUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggUpdates.Name = "tabNeweggUpdates";
            this.tabNeweggUpdates.Size = new System.Drawing.Size(1062, 487);
            this.tabNeweggUpdates.TabIndex = 4;
            this.tabNeweggUpdates.Text = "Newegg";
            this.tabNeweggUpdates.UseVisualStyleBackColor = true;
            // 
            // tabNeweggTabs
            // 
            this.tabNeweggTabs.Controls.Add(this.tabNeweggListingUpdates);
            this.tabNeweggTabs.Controls.Add(this.tabNeweggReportPickups);
            this.tabNeweggTabs.Controls.Add(this.tabNeweggReportProcessor);
            this.tabNeweggTabs.Controls.Add(this.tabNeweggGetOrders);
            this.tabNeweggTabs.Controls.Add(this.tabNeweggTrackingUpdates);
            this.tabNeweggTabs.Location = new System.Drawing.Point(4, 8);
            this.tabNeweggTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggTabs.Name = "tabNeweggTabs";
            this.tabNeweggTabs.SelectedIndex = 0;
            this.tabNeweggTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabNeweggTabs.TabIndex = 15;
            // 
            // tabNeweggListingUpdates
            // 
            this.tabNeweggListingUpdates.Controls.Add(this.txtNeweggListingUpdates);
            this.tabNeweggListingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabNeweggListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggListingUpdates.Name = "tabNeweggListingUpdates";
            this.tabNeweggListingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabNeweggListingUpdates.TabIndex = 2;
            this.tabNeweggListingUpdates.Text = "Listing Updates";
            this.tabNeweggListingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtNeweggListingUpdates
            // 
            this.txtNeweggListingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtNeweggListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNeweggListingUpdates.Multiline = true;
            this.txtNeweggListingUpdates.Name = "txtNeweggListingUpdates";
            this.txtNeweggListingUpdates.ReadOnly = true;
            this.txtNeweggListingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNeweggListingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtNeweggListingUpdates.TabIndex = 14;
            // 
            // tabNeweggReportPickups
            // 
            this.tabNeweggReportPickups.Controls.Add(this.txtNeweggReportPickups);
            this.tabNeweggReportPickups.Location = new System.Drawing.Point(4, 29);
            this.tabNeweggReportPickups.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggReportPickups.Name = "tabNeweggReportPickups";
            this.tabNeweggReportPickups.Size = new System.Drawing.Size(1040, 456);
            this.tabNeweggReportPickups.TabIndex = 3;
            this.tabNeweggReportPickups.Text = "Report Pickups";
            this.tabNeweggReportPickups.UseVisualStyleBackColor = true;
            // 
            // txtNeweggReportPickups
            // 
            this.txtNeweggReportPickups.Location = new System.Drawing.Point(9, 9);
            this.txtNeweggReportPickups.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNeweggReportPickups.Multiline = true;
            this.txtNeweggReportPickups.Name = "txtNeweggReportPickups";
            this.txtNeweggReportPickups.ReadOnly = true;
            this.txtNeweggReportPickups.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNeweggReportPickups.Size = new System.Drawing.Size(1016, 429);
            this.txtNeweggReportPickups.TabIndex = 15;
            // 
            // tabNeweggReportProcessor
            // 
            this.tabNeweggReportProcessor.Controls.Add(this.txtNeweggReportProcessor);
            this.tabNeweggReportProcessor.Location = new System.Drawing.Point(4, 29);
            this.tabNeweggReportProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggReportProcessor.Name = "tabNeweggReportProcessor";
            this.tabNeweggReportProcessor.Size = new System.Drawing.Size(1040, 456);
            this.tabNeweggReportProcessor.TabIndex = 4;
            this.tabNeweggReportProcessor.Text = "Report Processor";
            this.tabNeweggReportProcessor.UseVisualStyleBackColor = true;
            // 
            // txtNeweggReportProcessor
            // 
            this.txtNeweggReportProcessor.Location = new System.Drawing.Point(9, 9);
            this.txtNeweggReportProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNeweggReportProcessor.Multiline = true;
            this.txtNeweggReportProcessor.Name = "txtNeweggReportProcessor";
            this.txtNeweggReportProcessor.ReadOnly = true;
            this.txtNeweggReportProcessor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNeweggReportProcessor.Size = new System.Drawing.Size(1016, 429);
            this.txtNeweggReportProcessor.TabIndex = 16;
            // 
            // tabNeweggGetOrders
            // 
            this.tabNeweggGetOrders.Controls.Add(this.txtNeweggGetOrders);
            this.tabNeweggGetOrders.Location = new System.Drawing.Point(4, 29);
            this.tabNeweggGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggGetOrders.Name = "tabNeweggGetOrders";
            this.tabNeweggGetOrders.Size = new System.Drawing.Size(1040, 456);
            this.tabNeweggGetOrders.TabIndex = 5;
            this.tabNeweggGetOrders.Text = "Get Orders";
            this.tabNeweggGetOrders.UseVisualStyleBackColor = true;
            // 
            // txtNeweggGetOrders
            // 
            this.txtNeweggGetOrders.Location = new System.Drawing.Point(9, 9);
            this.txtNeweggGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNeweggGetOrders.Multiline = true;
            this.txtNeweggGetOrders.Name = "txtNeweggGetOrders";
            this.txtNeweggGetOrders.ReadOnly = true;
            this.txtNeweggGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNeweggGetOrders.Size = new System.Drawing.Size(1016, 429);
            this.txtNeweggGetOrders.TabIndex = 17;
            // 
            // tabNeweggTrackingUpdates
            // 
            this.tabNeweggTrackingUpdates.Controls.Add(this.txtNeweggTrackingUpdates);
            this.tabNeweggTrackingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabNeweggTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNeweggTrackingUpdates.Name = "tabNeweggTrackingUpdates";
            this.tabNeweggTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabNeweggTrackingUpdates.TabIndex = 6;
            this.tabNeweggTrackingUpdates.Text = "Send Tracking";
            this.tabNeweggTrackingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtNeweggTrackingUpdates
            // 
            this.txtNeweggTrackingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtNeweggTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNeweggTrackingUpdates.Multiline = true;
            this.txtNeweggTrackingUpdates.Name = "txtNeweggTrackingUpdates";
            this.txtNeweggTrackingUpdates.ReadOnly = true;
            this.txtNeweggTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNeweggTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtNeweggTrackingUpdates.TabIndex = 18;
            // 
            // tabSearsUpdates
            // 
            this.tabSearsUpdates.Controls.Add(this.tabSearsTabs);
            this.tabSearsUpdates.Location = new System.Drawing.Point(4, 54);
            this.tabSearsUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsUpdates.Name = "tabSearsUpdates";
            this.tabSearsUpdates.Size = new System.Drawing.Size(1062, 487);
            this.tabSearsUpdates.TabIndex = 8;
            this.tabSearsUpdates.Text = "Sears";
            this.tabSearsUpdates.UseVisualStyleBackColor = true;
            // 
            // tabSearsTabs
            // 
            this.tabSearsTabs.Controls.Add(this.tabSearsListingUpdates);
            this.tabSearsTabs.Controls.Add(this.tabSearsGetOrders);
            this.tabSearsTabs.Controls.Add(this.tabSearsTrackingUpdates);
            this.tabSearsTabs.Controls.Add(this.tabSearsProcessReports);
            this.tabSearsTabs.Location = new System.Drawing.Point(4, 8);
            this.tabSearsTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsTabs.Name = "tabSearsTabs";
            this.tabSearsTabs.SelectedIndex = 0;
            this.tabSearsTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabSearsTabs.TabIndex = 15;
            // 
            // tabSearsListingUpdates
            // 
            this.tabSearsListingUpdates.Controls.Add(this.txtSearsListingsUpdates);
            this.tabSearsListingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabSearsListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsListingUpdates.Name = "tabSearsListingUpdates";
            this.tabSearsListingUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsListingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabSearsListingUpdates.TabIndex = 0;
            this.tabSearsListingUpdates.Text = "Listing Updates";
            this.tabSearsListingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtSearsListingsUpdates
            // 
            this.txtSearsListingsUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtSearsListingsUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSearsListingsUpdates.Multiline = true;
            this.txtSearsListingsUpdates.Name = "txtSearsListingsUpdates";
            this.txtSearsListingsUpdates.ReadOnly = true;
            this.txtSearsListingsUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSearsListingsUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtSearsListingsUpdates.TabIndex = 13;
            // 
            // tabSearsGetOrders
            // 
            this.tabSearsGetOrders.Controls.Add(this.txtSearsOrderUpdates);
            this.tabSearsGetOrders.Location = new System.Drawing.Point(4, 29);
            this.tabSearsGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsGetOrders.Name = "tabSearsGetOrders";
            this.tabSearsGetOrders.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsGetOrders.Size = new System.Drawing.Size(1040, 456);
            this.tabSearsGetOrders.TabIndex = 1;
            this.tabSearsGetOrders.Text = "Get Orders";
            this.tabSearsGetOrders.UseVisualStyleBackColor = true;
            // 
            // txtSearsOrderUpdates
            // 
            this.txtSearsOrderUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtSearsOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSearsOrderUpdates.Multiline = true;
            this.txtSearsOrderUpdates.Name = "txtSearsOrderUpdates";
            this.txtSearsOrderUpdates.ReadOnly = true;
            this.txtSearsOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSearsOrderUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtSearsOrderUpdates.TabIndex = 14;
            // 
            // tabSearsTrackingUpdates
            // 
            this.tabSearsTrackingUpdates.Controls.Add(this.txtSearsTrackingUpdates);
            this.tabSearsTrackingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabSearsTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsTrackingUpdates.Name = "tabSearsTrackingUpdates";
            this.tabSearsTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabSearsTrackingUpdates.TabIndex = 2;
            this.tabSearsTrackingUpdates.Text = "Tracking Updates";
            this.tabSearsTrackingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtSearsTrackingUpdates
            // 
            this.txtSearsTrackingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtSearsTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSearsTrackingUpdates.Multiline = true;
            this.txtSearsTrackingUpdates.Name = "txtSearsTrackingUpdates";
            this.txtSearsTrackingUpdates.ReadOnly = true;
            this.txtSearsTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSearsTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtSearsTrackingUpdates.TabIndex = 14;
            // 
            // tabSearsProcessReports
            // 
            this.tabSearsProcessReports.Controls.Add(this.txtSearsProcessReports);
            this.tabSearsProcessReports.Location = new System.Drawing.Point(4, 29);
            this.tabSearsProcessReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSearsProcessReports.Name = "tabSearsProcessReports";
            this.tabSearsProcessReports.Size = new System.Drawing.Size(1040, 456);
            this.tabSearsProcessReports.TabIndex = 3;
            this.tabSearsProcessReports.Text = "Process Reports";
            this.tabSearsProcessReports.UseVisualStyleBackColor = true;
            // 
            // txtSearsProcessReports
            // 
            this.txtSearsProcessReports.Location = new System.Drawing.Point(9, 9);
            this.txtSearsProcessReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSearsProcessReports.Multiline = true;
            this.txtSearsProcessReports.Name = "txtSearsProcessReports";
            this.txtSearsProcessReports.ReadOnly = true;
            this.txtSearsProcessReports.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSearsProcessReports.Size = new System.Drawing.Size(1016, 429);
            this.txtSearsProcessReports.TabIndex = 15;
            // 
            // tabRakutenUpdates
            // 
            this.tabRakutenUpdates.Controls.Add(this.tabRakutenTabs);
            this.tabRakutenUpdates.Location = new System.Drawing.Point(4, 54);
            this.tabRakutenUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenUpdates.Name = "tabRakutenUpdates";
            this.tabRakutenUpdates.Size = new System.Drawing.Size(1062, 487);
            this.tabRakutenUpdates.TabIndex = 2;
            this.tabRakutenUpdates.Text = "Rakuten";
            this.tabRakutenUpdates.UseVisualStyleBackColor = true;
            // 
            // tabRakutenTabs
            // 
            this.tabRakutenTabs.Controls.Add(this.tabRakutenInventoryExport);
            this.tabRakutenTabs.Controls.Add(this.tabRakutenTrackingUpdates);
            this.tabRakutenTabs.Controls.Add(this.tabRakutenAppEagle);
            this.tabRakutenTabs.Controls.Add(this.tabRakutenGetOrders);
            this.tabRakutenTabs.Controls.Add(this.tabRakutenGetPayments);
            this.tabRakutenTabs.Controls.Add(this.tabRakutenProcessReports);
            this.tabRakutenTabs.Location = new System.Drawing.Point(4, 8);
            this.tabRakutenTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenTabs.Name = "tabRakutenTabs";
            this.tabRakutenTabs.SelectedIndex = 0;
            this.tabRakutenTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabRakutenTabs.TabIndex = 14;
            // 
            // tabRakutenInventoryExport
            // 
            this.tabRakutenInventoryExport.Controls.Add(this.txtRakutenInventoryExport);
            this.tabRakutenInventoryExport.Location = new System.Drawing.Point(4, 29);
            this.tabRakutenInventoryExport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenInventoryExport.Name = "tabRakutenInventoryExport";
            this.tabRakutenInventoryExport.Size = new System.Drawing.Size(1040, 456);
            this.tabRakutenInventoryExport.TabIndex = 4;
            this.tabRakutenInventoryExport.Text = "Inventory Export";
            this.tabRakutenInventoryExport.UseVisualStyleBackColor = true;
            // 
            // txtRakutenInventoryExport
            // 
            this.txtRakutenInventoryExport.Location = new System.Drawing.Point(9, 9);
            this.txtRakutenInventoryExport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRakutenInventoryExport.Multiline = true;
            this.txtRakutenInventoryExport.Name = "txtRakutenInventoryExport";
            this.txtRakutenInventoryExport.ReadOnly = true;
            this.txtRakutenInventoryExport.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenInventoryExport.Size = new System.Drawing.Size(1016, 429);
            this.txtRakutenInventoryExport.TabIndex = 15;
            // 
            // tabRakutenTrackingUpdates
            // 
            this.tabRakutenTrackingUpdates.Controls.Add(this.txtRakutenTrackingUpdates);
            this.tabRakutenTrackingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabRakutenTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenTrackingUpdates.Name = "tabRakutenTrackingUpdates";
            this.tabRakutenTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabRakutenTrackingUpdates.TabIndex = 2;
            this.tabRakutenTrackingUpdates.Text = "Tracking Updates";
            this.tabRakutenTrackingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtRakutenTrackingUpdates
            // 
            this.txtRakutenTrackingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtRakutenTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRakutenTrackingUpdates.Multiline = true;
            this.txtRakutenTrackingUpdates.Name = "txtRakutenTrackingUpdates";
            this.txtRakutenTrackingUpdates.ReadOnly = true;
            this.txtRakutenTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtRakutenTrackingUpdates.TabIndex = 14;
            // 
            // tabRakutenAppEagle
            // 
            this.tabRakutenAppEagle.Controls.Add(this.txtRakutenAppEagle);
            this.tabRakutenAppEagle.Location = new System.Drawing.Point(4, 29);
            this.tabRakutenAppEagle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenAppEagle.Name = "tabRakutenAppEagle";
            this.tabRakutenAppEagle.Size = new System.Drawing.Size(1040, 456);
            this.tabRakutenAppEagle.TabIndex = 3;
            this.tabRakutenAppEagle.Text = "AppEagle Export";
            this.tabRakutenAppEagle.UseVisualStyleBackColor = true;
            // 
            // txtRakutenAppEagle
            // 
            this.txtRakutenAppEagle.Location = new System.Drawing.Point(9, 9);
            this.txtRakutenAppEagle.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRakutenAppEagle.Multiline = true;
            this.txtRakutenAppEagle.Name = "txtRakutenAppEagle";
            this.txtRakutenAppEagle.ReadOnly = true;
            this.txtRakutenAppEagle.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenAppEagle.Size = new System.Drawing.Size(1016, 429);
            this.txtRakutenAppEagle.TabIndex = 15;
            // 
            // tabRakutenGetOrders
            // 
            this.tabRakutenGetOrders.Controls.Add(this.txtRakutenGetOrders);
            this.tabRakutenGetOrders.Location = new System.Drawing.Point(4, 29);
            this.tabRakutenGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenGetOrders.Name = "tabRakutenGetOrders";
            this.tabRakutenGetOrders.Size = new System.Drawing.Size(1040, 456);
            this.tabRakutenGetOrders.TabIndex = 5;
            this.tabRakutenGetOrders.Text = "Get Orders";
            this.tabRakutenGetOrders.UseVisualStyleBackColor = true;
            // 
            // txtRakutenGetOrders
            // 
            this.txtRakutenGetOrders.Location = new System.Drawing.Point(9, 9);
            this.txtRakutenGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRakutenGetOrders.Multiline = true;
            this.txtRakutenGetOrders.Name = "txtRakutenGetOrders";
            this.txtRakutenGetOrders.ReadOnly = true;
            this.txtRakutenGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenGetOrders.Size = new System.Drawing.Size(1016, 429);
            this.txtRakutenGetOrders.TabIndex = 16;
            // 
            // tabRakutenGetPayments
            // 
            this.tabRakutenGetPayments.Controls.Add(this.txtRakutenGetPayments);
            this.tabRakutenGetPayments.Location = new System.Drawing.Point(4, 29);
            this.tabRakutenGetPayments.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenGetPayments.Name = "tabRakutenGetPayments";
            this.tabRakutenGetPayments.Size = new System.Drawing.Size(1040, 456);
            this.tabRakutenGetPayments.TabIndex = 6;
            this.tabRakutenGetPayments.Text = "Get Payments";
            this.tabRakutenGetPayments.UseVisualStyleBackColor = true;
            // 
            // txtRakutenGetPayments
            // 
            this.txtRakutenGetPayments.Location = new System.Drawing.Point(9, 9);
            this.txtRakutenGetPayments.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRakutenGetPayments.Multiline = true;
            this.txtRakutenGetPayments.Name = "txtRakutenGetPayments";
            this.txtRakutenGetPayments.ReadOnly = true;
            this.txtRakutenGetPayments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenGetPayments.Size = new System.Drawing.Size(1016, 429);
            this.txtRakutenGetPayments.TabIndex = 17;
            // 
            // tabRakutenProcessReports
            // 
            this.tabRakutenProcessReports.Controls.Add(this.txtRakutenProcessReports);
            this.tabRakutenProcessReports.Location = new System.Drawing.Point(4, 29);
            this.tabRakutenProcessReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabRakutenProcessReports.Name = "tabRakutenProcessReports";
            this.tabRakutenProcessReports.Size = new System.Drawing.Size(1040, 456);
            this.tabRakutenProcessReports.TabIndex = 7;
            this.tabRakutenProcessReports.Text = "Process Reports";
            this.tabRakutenProcessReports.UseVisualStyleBackColor = true;
            // 
            // txtRakutenProcessReports
            // 
            this.txtRakutenProcessReports.Location = new System.Drawing.Point(9, 9);
            this.txtRakutenProcessReports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtRakutenProcessReports.Multiline = true;
            this.txtRakutenProcessReports.Name = "txtRakutenProcessReports";
            this.txtRakutenProcessReports.ReadOnly = true;
            this.txtRakutenProcessReports.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRakutenProcessReports.Size = new System.Drawing.Size(1016, 429);
            this.txtRakutenProcessReports.TabIndex = 18;
            // 
            // tabScheduledExports
            // 
            this.tabScheduledExports.Controls.Add(this.txtScheduledExports);
            this.tabScheduledExports.Location = new System.Drawing.Point(4, 54);
            this.tabScheduledExports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabScheduledExports.Name = "tabScheduledExports";
            this.tabScheduledExports.Size = new System.Drawing.Size(1062, 487);
            this.tabScheduledExports.TabIndex = 7;
            this.tabScheduledExports.Text = "Scheduled Exports";
            this.tabScheduledExports.UseVisualStyleBackColor = true;
            // 
            // txtScheduledExports
            // 
            this.txtScheduledExports.Location = new System.Drawing.Point(20, 37);
            this.txtScheduledExports.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtScheduledExports.Multiline = true;
            this.txtScheduledExports.Name = "txtScheduledExports";
            this.txtScheduledExports.ReadOnly = true;
            this.txtScheduledExports.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtScheduledExports.Size = new System.Drawing.Size(1016, 429);
            this.txtScheduledExports.TabIndex = 16;
            // 
            // tabFeedvisor
            // 
            this.tabFeedvisor.Controls.Add(this.txtFeedvisorExport);
            this.tabFeedvisor.Location = new System.Drawing.Point(4, 54);
            this.tabFeedvisor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabFeedvisor.Name = "tabFeedvisor";
            this.tabFeedvisor.Size = new System.Drawing.Size(1062, 487);
            this.tabFeedvisor.TabIndex = 5;
            this.tabFeedvisor.Text = "Feedvisor";
            this.tabFeedvisor.UseVisualStyleBackColor = true;
            // 
            // txtFeedvisorExport
            // 
            this.txtFeedvisorExport.Location = new System.Drawing.Point(20, 37);
            this.txtFeedvisorExport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtFeedvisorExport.Multiline = true;
            this.txtFeedvisorExport.Name = "txtFeedvisorExport";
            this.txtFeedvisorExport.ReadOnly = true;
            this.txtFeedvisorExport.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFeedvisorExport.Size = new System.Drawing.Size(1016, 429);
            this.txtFeedvisorExport.TabIndex = 15;
            // 
            // TabJet
            // 
            this.TabJet.Controls.Add(this.tabJetTabs);
            this.TabJet.Location = new System.Drawing.Point(4, 54);
            this.TabJet.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.TabJet.Name = "TabJet";
            this.TabJet.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.TabJet.Size = new System.Drawing.Size(1062, 487);
            this.TabJet.TabIndex = 9;
            this.TabJet.Text = "Jet";
            this.TabJet.UseVisualStyleBackColor = true;
            // 
            // tabJetTabs
            // 
            this.tabJetTabs.Controls.Add(this.tabJetListingUpdate);
            this.tabJetTabs.Controls.Add(this.tabGetJetOrder);
            this.tabJetTabs.Controls.Add(this.tabJetProductSync);
            this.tabJetTabs.Controls.Add(this.tabShipSync);
            this.tabJetTabs.Controls.Add(this.tabJetReturn);
            this.tabJetTabs.Controls.Add(this.tabJetRefunds);
            this.tabJetTabs.Location = new System.Drawing.Point(9, 5);
            this.tabJetTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetTabs.Name = "tabJetTabs";
            this.tabJetTabs.SelectedIndex = 0;
            this.tabJetTabs.Size = new System.Drawing.Size(1048, 495);
            this.tabJetTabs.TabIndex = 0;
            // 
            // tabJetListingUpdate
            // 
            this.tabJetListingUpdate.Controls.Add(this.textJetListingUpdate);
            this.tabJetListingUpdate.Location = new System.Drawing.Point(4, 29);
            this.tabJetListingUpdate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetListingUpdate.Name = "tabJetListingUpdate";
            this.tabJetListingUpdate.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetListingUpdate.Size = new System.Drawing.Size(1040, 462);
            this.tabJetListingUpdate.TabIndex = 0;
            this.tabJetListingUpdate.Text = "Listing Updates";
            this.tabJetListingUpdate.UseVisualStyleBackColor = true;
            // 
            // textJetListingUpdate
            // 
            this.textJetListingUpdate.Location = new System.Drawing.Point(4, 5);
            this.textJetListingUpdate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textJetListingUpdate.Multiline = true;
            this.textJetListingUpdate.Name = "textJetListingUpdate";
            this.textJetListingUpdate.Size = new System.Drawing.Size(1027, 449);
            this.textJetListingUpdate.TabIndex = 0;
            // 
            // tabGetJetOrder
            // 
            this.tabGetJetOrder.Controls.Add(this.textJetGetOrders);
            this.tabGetJetOrder.Location = new System.Drawing.Point(4, 29);
            this.tabGetJetOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabGetJetOrder.Name = "tabGetJetOrder";
            this.tabGetJetOrder.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabGetJetOrder.Size = new System.Drawing.Size(1040, 462);
            this.tabGetJetOrder.TabIndex = 1;
            this.tabGetJetOrder.Text = "Get Jet Orders";
            this.tabGetJetOrder.UseVisualStyleBackColor = true;
            // 
            // textJetGetOrders
            // 
            this.textJetGetOrders.Location = new System.Drawing.Point(6, 6);
            this.textJetGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textJetGetOrders.Multiline = true;
            this.textJetGetOrders.Name = "textJetGetOrders";
            this.textJetGetOrders.Size = new System.Drawing.Size(1030, 442);
            this.textJetGetOrders.TabIndex = 0;
            // 
            // tabJetProductSync
            // 
            this.tabJetProductSync.Controls.Add(this.textJetProductSync);
            this.tabJetProductSync.Location = new System.Drawing.Point(4, 29);
            this.tabJetProductSync.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetProductSync.Name = "tabJetProductSync";
            this.tabJetProductSync.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetProductSync.Size = new System.Drawing.Size(1040, 462);
            this.tabJetProductSync.TabIndex = 2;
            this.tabJetProductSync.Text = "Jet Product Sync";
            this.tabJetProductSync.UseVisualStyleBackColor = true;
            // 
            // textJetProductSync
            // 
            this.textJetProductSync.Location = new System.Drawing.Point(2, 6);
            this.textJetProductSync.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textJetProductSync.Multiline = true;
            this.textJetProductSync.Name = "textJetProductSync";
            this.textJetProductSync.Size = new System.Drawing.Size(1030, 442);
            this.textJetProductSync.TabIndex = 1;
            // 
            // tabShipSync
            // 
            this.tabShipSync.Controls.Add(this.textJetShipSync);
            this.tabShipSync.Location = new System.Drawing.Point(4, 29);
            this.tabShipSync.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabShipSync.Name = "tabShipSync";
            this.tabShipSync.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabShipSync.Size = new System.Drawing.Size(1040, 462);
            this.tabShipSync.TabIndex = 3;
            this.tabShipSync.Text = "Jet Tracking Updates";
            this.tabShipSync.UseVisualStyleBackColor = true;
            // 
            // textJetShipSync
            // 
            this.textJetShipSync.Location = new System.Drawing.Point(2, 6);
            this.textJetShipSync.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textJetShipSync.Multiline = true;
            this.textJetShipSync.Name = "textJetShipSync";
            this.textJetShipSync.Size = new System.Drawing.Size(1030, 442);
            this.textJetShipSync.TabIndex = 2;
            // 
            // tabJetReturn
            // 
            this.tabJetReturn.Controls.Add(this.textJetReturns);
            this.tabJetReturn.Location = new System.Drawing.Point(4, 29);
            this.tabJetReturn.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetReturn.Name = "tabJetReturn";
            this.tabJetReturn.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetReturn.Size = new System.Drawing.Size(1040, 462);
            this.tabJetReturn.TabIndex = 4;
            this.tabJetReturn.Text = "Jet Returns";
            this.tabJetReturn.UseVisualStyleBackColor = true;
            // 
            // textJetReturns
            // 
            this.textJetReturns.Location = new System.Drawing.Point(2, 6);
            this.textJetReturns.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textJetReturns.Multiline = true;
            this.textJetReturns.Name = "textJetReturns";
            this.textJetReturns.Size = new System.Drawing.Size(1030, 442);
            this.textJetReturns.TabIndex = 3;
            // 
            // tabJetRefunds
            // 
            this.tabJetRefunds.Controls.Add(this.textJetRefunds);
            this.tabJetRefunds.Location = new System.Drawing.Point(4, 29);
            this.tabJetRefunds.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetRefunds.Name = "tabJetRefunds";
            this.tabJetRefunds.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabJetRefunds.Size = new System.Drawing.Size(1040, 462);
            this.tabJetRefunds.TabIndex = 5;
            this.tabJetRefunds.Text = "Jet Refunds";
            this.tabJetRefunds.UseVisualStyleBackColor = true;
            // 
            // textJetRefunds
            // 
            this.textJetRefunds.Location = new System.Drawing.Point(2, 6);
            this.textJetRefunds.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textJetRefunds.Multiline = true;
            this.textJetRefunds.Name = "textJetRefunds";
            this.textJetRefunds.Size = new System.Drawing.Size(1030, 442);
            this.textJetRefunds.TabIndex = 4;
            // 
            // tabWalmart
            // 
            this.tabWalmart.Controls.Add(this.tabWalmartTabs);
            this.tabWalmart.Location = new System.Drawing.Point(4, 54);
            this.tabWalmart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmart.Name = "tabWalmart";
            this.tabWalmart.Size = new System.Drawing.Size(1062, 487);
            this.tabWalmart.TabIndex = 10;
            this.tabWalmart.Text = "Walmart";
            this.tabWalmart.UseVisualStyleBackColor = true;
            // 
            // tabWalmartTabs
            // 
            this.tabWalmartTabs.Controls.Add(this.tabWalmartListingUpdates);
            this.tabWalmartTabs.Controls.Add(this.tabWalmartGetOrders);
            this.tabWalmartTabs.Controls.Add(this.tabWalmartTrackingUpdates);
            this.tabWalmartTabs.Controls.Add(this.tabWalmartFeedAndItemStatus);
            this.tabWalmartTabs.Controls.Add(this.tabWalmartReportProcessing);
            this.tabWalmartTabs.Location = new System.Drawing.Point(4, 8);
            this.tabWalmartTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartTabs.Name = "tabWalmartTabs";
            this.tabWalmartTabs.SelectedIndex = 0;
            this.tabWalmartTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabWalmartTabs.TabIndex = 14;
            // 
            // tabWalmartListingUpdates
            // 
            this.tabWalmartListingUpdates.Controls.Add(this.txtWalmartListingUpdates);
            this.tabWalmartListingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabWalmartListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartListingUpdates.Name = "tabWalmartListingUpdates";
            this.tabWalmartListingUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartListingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabWalmartListingUpdates.TabIndex = 0;
            this.tabWalmartListingUpdates.Text = "Listing Updates";
            this.tabWalmartListingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtWalmartListingUpdates
            // 
            this.txtWalmartListingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtWalmartListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtWalmartListingUpdates.Multiline = true;
            this.txtWalmartListingUpdates.Name = "txtWalmartListingUpdates";
            this.txtWalmartListingUpdates.ReadOnly = true;
            this.txtWalmartListingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtWalmartListingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtWalmartListingUpdates.TabIndex = 13;
            // 
            // tabWalmartGetOrders
            // 
            this.tabWalmartGetOrders.Controls.Add(this.txtWalmartGetOrders);
            this.tabWalmartGetOrders.Location = new System.Drawing.Point(4, 29);
            this.tabWalmartGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartGetOrders.Name = "tabWalmartGetOrders";
            this.tabWalmartGetOrders.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartGetOrders.Size = new System.Drawing.Size(1040, 456);
            this.tabWalmartGetOrders.TabIndex = 1;
            this.tabWalmartGetOrders.Text = "Get Orders";
            this.tabWalmartGetOrders.UseVisualStyleBackColor = true;
            // 
            // txtWalmartGetOrders
            // 
            this.txtWalmartGetOrders.Location = new System.Drawing.Point(9, 9);
            this.txtWalmartGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtWalmartGetOrders.Multiline = true;
            this.txtWalmartGetOrders.Name = "txtWalmartGetOrders";
            this.txtWalmartGetOrders.ReadOnly = true;
            this.txtWalmartGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtWalmartGetOrders.Size = new System.Drawing.Size(1016, 429);
            this.txtWalmartGetOrders.TabIndex = 14;
            // 
            // tabWalmartTrackingUpdates
            // 
            this.tabWalmartTrackingUpdates.Controls.Add(this.txtWalmartTrackingUpdates);
            this.tabWalmartTrackingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabWalmartTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartTrackingUpdates.Name = "tabWalmartTrackingUpdates";
            this.tabWalmartTrackingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabWalmartTrackingUpdates.TabIndex = 2;
            this.tabWalmartTrackingUpdates.Text = "Tracking Updates";
            this.tabWalmartTrackingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtWalmartTrackingUpdates
            // 
            this.txtWalmartTrackingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtWalmartTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtWalmartTrackingUpdates.Multiline = true;
            this.txtWalmartTrackingUpdates.Name = "txtWalmartTrackingUpdates";
            this.txtWalmartTrackingUpdates.ReadOnly = true;
            this.txtWalmartTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtWalmartTrackingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtWalmartTrackingUpdates.TabIndex = 14;
            // 
            // tabWalmartFeedAndItemStatus
            // 
            this.tabWalmartFeedAndItemStatus.Controls.Add(this.txtWalmartFeedAndItemStatus);
            this.tabWalmartFeedAndItemStatus.Location = new System.Drawing.Point(4, 29);
            this.tabWalmartFeedAndItemStatus.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartFeedAndItemStatus.Name = "tabWalmartFeedAndItemStatus";
            this.tabWalmartFeedAndItemStatus.Size = new System.Drawing.Size(1040, 456);
            this.tabWalmartFeedAndItemStatus.TabIndex = 3;
            this.tabWalmartFeedAndItemStatus.Text = "Feed and Item Status";
            this.tabWalmartFeedAndItemStatus.UseVisualStyleBackColor = true;
            // 
            // txtWalmartFeedAndItemStatus
            // 
            this.txtWalmartFeedAndItemStatus.Location = new System.Drawing.Point(9, 9);
            this.txtWalmartFeedAndItemStatus.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtWalmartFeedAndItemStatus.Multiline = true;
            this.txtWalmartFeedAndItemStatus.Name = "txtWalmartFeedAndItemStatus";
            this.txtWalmartFeedAndItemStatus.ReadOnly = true;
            this.txtWalmartFeedAndItemStatus.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtWalmartFeedAndItemStatus.Size = new System.Drawing.Size(1016, 429);
            this.txtWalmartFeedAndItemStatus.TabIndex = 15;
            // 
            // tabWalmartReportProcessing
            // 
            this.tabWalmartReportProcessing.Controls.Add(this.txtWalmartReportProcessing);
            this.tabWalmartReportProcessing.Location = new System.Drawing.Point(4, 29);
            this.tabWalmartReportProcessing.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabWalmartReportProcessing.Name = "tabWalmartReportProcessing";
            this.tabWalmartReportProcessing.Size = new System.Drawing.Size(1040, 456);
            this.tabWalmartReportProcessing.TabIndex = 4;
            this.tabWalmartReportProcessing.Text = "Report Processing";
            this.tabWalmartReportProcessing.UseVisualStyleBackColor = true;
            // 
            // txtWalmartReportProcessing
            // 
            this.txtWalmartReportProcessing.Location = new System.Drawing.Point(9, 9);
            this.txtWalmartReportProcessing.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtWalmartReportProcessing.Multiline = true;
            this.txtWalmartReportProcessing.Name = "txtWalmartReportProcessing";
            this.txtWalmartReportProcessing.ReadOnly = true;
            this.txtWalmartReportProcessing.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtWalmartReportProcessing.Size = new System.Drawing.Size(1016, 429);
            this.txtWalmartReportProcessing.TabIndex = 16;
            // 
            // tabFlxpoint
            // 
            this.tabFlxpoint.Controls.Add(this.tabFlpointTab);
            this.tabFlxpoint.Location = new System.Drawing.Point(4, 54);
            this.tabFlxpoint.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabFlxpoint.Name = "tabFlxpoint";
            this.tabFlxpoint.Size = new System.Drawing.Size(1062, 487);
            this.tabFlxpoint.TabIndex = 11;
            this.tabFlxpoint.Text = "Flxpoint";
            this.tabFlxpoint.UseVisualStyleBackColor = true;
            // 
            // tabFlpointTab
            // 
            this.tabFlpointTab.Controls.Add(this.tabFlxpointListingUpdates);
            this.tabFlpointTab.Controls.Add(this.tabPage5);
            this.tabFlpointTab.Controls.Add(this.tabPage9);
            this.tabFlpointTab.Controls.Add(this.tabPage10);
            this.tabFlpointTab.Controls.Add(this.tabPage11);
            this.tabFlpointTab.Location = new System.Drawing.Point(4, 8);
            this.tabFlpointTab.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabFlpointTab.Name = "tabFlpointTab";
            this.tabFlpointTab.SelectedIndex = 0;
            this.tabFlpointTab.Size = new System.Drawing.Size(1048, 489);
            this.tabFlpointTab.TabIndex = 15;
            // 
            // tabFlxpointListingUpdates
            // 
            this.tabFlxpointListingUpdates.Controls.Add(this.txtFlxpointListingUpdates);
            this.tabFlxpointListingUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabFlxpointListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabFlxpointListingUpdates.Name = "tabFlxpointListingUpdates";
            this.tabFlxpointListingUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabFlxpointListingUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabFlxpointListingUpdates.TabIndex = 0;
            this.tabFlxpointListingUpdates.Text = "Listing Updates";
            this.tabFlxpointListingUpdates.UseVisualStyleBackColor = true;
            // 
            // txtFlxpointListingUpdates
            // 
            this.txtFlxpointListingUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtFlxpointListingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtFlxpointListingUpdates.Multiline = true;
            this.txtFlxpointListingUpdates.Name = "txtFlxpointListingUpdates";
            this.txtFlxpointListingUpdates.ReadOnly = true;
            this.txtFlxpointListingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFlxpointListingUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtFlxpointListingUpdates.TabIndex = 13;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.txtFlxpointGetOrders);
            this.tabPage5.Location = new System.Drawing.Point(4, 29);
            this.tabPage5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage5.Size = new System.Drawing.Size(1040, 456);
            this.tabPage5.TabIndex = 1;
            this.tabPage5.Text = "Get Orders";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // txtFlxpointGetOrders
            // 
            this.txtFlxpointGetOrders.Location = new System.Drawing.Point(9, 9);
            this.txtFlxpointGetOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtFlxpointGetOrders.Multiline = true;
            this.txtFlxpointGetOrders.Name = "txtFlxpointGetOrders";
            this.txtFlxpointGetOrders.ReadOnly = true;
            this.txtFlxpointGetOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtFlxpointGetOrders.Size = new System.Drawing.Size(1016, 429);
            this.txtFlxpointGetOrders.TabIndex = 14;
            // 
            // tabPage9
            // 
            this.tabPage9.Controls.Add(this.textBox5);
            this.tabPage9.Location = new System.Drawing.Point(4, 29);
            this.tabPage9.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage9.Name = "tabPage9";
            this.tabPage9.Size = new System.Drawing.Size(1040, 456);
            this.tabPage9.TabIndex = 2;
            this.tabPage9.Text = "Tracking Updates";
            this.tabPage9.UseVisualStyleBackColor = true;
            // 
            // textBox5
            // 
            this.textBox5.Location = new System.Drawing.Point(9, 9);
            this.textBox5.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBox5.Multiline = true;
            this.textBox5.Name = "textBox5";
            this.textBox5.ReadOnly = true;
            this.textBox5.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox5.Size = new System.Drawing.Size(1016, 429);
            this.textBox5.TabIndex = 14;
            // 
            // tabPage10
            // 
            this.tabPage10.Controls.Add(this.textBox6);
            this.tabPage10.Location = new System.Drawing.Point(4, 29);
            this.tabPage10.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage10.Name = "tabPage10";
            this.tabPage10.Size = new System.Drawing.Size(1040, 456);
            this.tabPage10.TabIndex = 3;
            this.tabPage10.Text = "Feed and Item Status";
            this.tabPage10.UseVisualStyleBackColor = true;
            // 
            // textBox6
            // 
            this.textBox6.Location = new System.Drawing.Point(9, 9);
            this.textBox6.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBox6.Multiline = true;
            this.textBox6.Name = "textBox6";
            this.textBox6.ReadOnly = true;
            this.textBox6.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox6.Size = new System.Drawing.Size(1016, 429);
            this.textBox6.TabIndex = 15;
            // 
            // tabPage11
            // 
            this.tabPage11.Controls.Add(this.textBox7);
            this.tabPage11.Location = new System.Drawing.Point(4, 29);
            this.tabPage11.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage11.Name = "tabPage11";
            this.tabPage11.Size = new System.Drawing.Size(1040, 456);
            this.tabPage11.TabIndex = 4;
            this.tabPage11.Text = "Report Processing";
            this.tabPage11.UseVisualStyleBackColor = true;
            // 
            // textBox7
            // 
            this.textBox7.Location = new System.Drawing.Point(9, 9);
            this.textBox7.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.textBox7.Multiline = true;
            this.textBox7.Name = "textBox7";
            this.textBox7.ReadOnly = true;
            this.textBox7.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox7.Size = new System.Drawing.Size(1016, 429);
            this.textBox7.TabIndex = 16;
            // 
            // lstCurrentlyRunning
            // 
            this.lstCurrentlyRunning.FormattingEnabled = true;
            this.lstCurrentlyRunning.ItemHeight = 20;
            this.lstCurrentlyRunning.Location = new System.Drawing.Point(1130, 257);
            this.lstCurrentlyRunning.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.lstCurrentlyRunning.Name = "lstCurrentlyRunning";
            this.lstCurrentlyRunning.Size = new System.Drawing.Size(326, 564);
            this.lstCurrentlyRunning.TabIndex = 18;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(1125, 232);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(166, 20);
            this.label3.TabIndex = 19;
            this.label3.Text = "Currently Running:";
            // 
            // pnlVendorProcessor
            // 
            this.pnlVendorProcessor.Controls.Add(this.tabVendorProcessorPages);
            this.pnlVendorProcessor.Location = new System.Drawing.Point(4, 9);
            this.pnlVendorProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.pnlVendorProcessor.Name = "pnlVendorProcessor";
            this.pnlVendorProcessor.Size = new System.Drawing.Size(1092, 568);
            this.pnlVendorProcessor.TabIndex = 21;
            // 
            // tabVendorProcessorPages
            // 
            this.tabVendorProcessorPages.Controls.Add(this.tabACD);
            this.tabVendorProcessorPages.Controls.Add(this.tabAbritech);
            this.tabVendorProcessorPages.Controls.Add(this.tabAsiPage);
            this.tabVendorProcessorPages.Controls.Add(this.tabBlueStar);
            this.tabVendorProcessorPages.Controls.Add(this.tabDAndH);
            this.tabVendorProcessorPages.Controls.Add(this.tabDouglasStewart);
            this.tabVendorProcessorPages.Controls.Add(this.tabEssendant);
            this.tabVendorProcessorPages.Controls.Add(this.tabIngramMicroTabs);
            this.tabVendorProcessorPages.Controls.Add(this.tabKeystone);
            this.tabVendorProcessorPages.Controls.Add(this.tabNewWave);
            this.tabVendorProcessorPages.Controls.Add(this.tabNotions);
            this.tabVendorProcessorPages.Controls.Add(this.tabScanSource);
            this.tabVendorProcessorPages.Controls.Add(this.tabSpRichards);
            this.tabVendorProcessorPages.Controls.Add(this.tabSSI);
            this.tabVendorProcessorPages.Controls.Add(this.tabSunriseTabs);
            this.tabVendorProcessorPages.Controls.Add(this.tabSuppliesNetwork);
            this.tabVendorProcessorPages.Controls.Add(this.tabSynnexTabs);
            this.tabVendorProcessorPages.Controls.Add(this.tabTechData);
            this.tabVendorProcessorPages.Controls.Add(this.tabTestFreaks);
            this.tabVendorProcessorPages.Controls.Add(this.tabTransamerican);
            this.tabVendorProcessorPages.Controls.Add(this.tabWynit);
            this.tabVendorProcessorPages.Controls.Add(this.tabCalvino);
            this.tabVendorProcessorPages.Location = new System.Drawing.Point(6, 5);
            this.tabVendorProcessorPages.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabVendorProcessorPages.Multiline = true;
            this.tabVendorProcessorPages.Name = "tabVendorProcessorPages";
            this.tabVendorProcessorPages.SelectedIndex = 0;
            this.tabVendorProcessorPages.Size = new System.Drawing.Size(1070, 558);
            this.tabVendorProcessorPages.TabIndex = 1;
            // 
            // tabACD
            // 
            this.tabACD.Controls.Add(this.tabACDTabs);
            this.tabACD.Location = new System.Drawing.Point(4, 54);
            this.tabACD.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabACD.Name = "tabACD";
            this.tabACD.Size = new System.Drawing.Size(1062, 500);
            this.tabACD.TabIndex = 8;
            this.tabACD.Text = "ACD";
            this.tabACD.UseVisualStyleBackColor = true;
            // 
            // tabACDTabs
            // 
            this.tabACDTabs.Controls.Add(this.tabACDPriceAvail);
            this.tabACDTabs.Controls.Add(this.tabACDPlaceOrder);
            this.tabACDTabs.Controls.Add(this.tabACDOrderUpdates);
            this.tabACDTabs.Location = new System.Drawing.Point(4, 8);
            this.tabACDTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabACDTabs.Name = "tabACDTabs";
            this.tabACDTabs.SelectedIndex = 0;
            this.tabACDTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabACDTabs.TabIndex = 15;
            // 
            // tabACDPriceAvail
            // 
            this.tabACDPriceAvail.Controls.Add(this.txtACDPriceAvail);
            this.tabACDPriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabACDPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabACDPriceAvail.Name = "tabACDPriceAvail";
            this.tabACDPriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabACDPriceAvail.TabIndex = 2;
            this.tabACDPriceAvail.Text = "Price Availability";
            this.tabACDPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtACDPriceAvail
            // 
            this.txtACDPriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtACDPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtACDPriceAvail.Multiline = true;
            this.txtACDPriceAvail.Name = "txtACDPriceAvail";
            this.txtACDPriceAvail.ReadOnly = true;
            this.txtACDPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtACDPriceAvail.Size = new System.Drawing.Size(1016, 429);
        }

    }
}
