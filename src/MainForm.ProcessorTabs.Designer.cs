/*
 * Builds nested tab pages, each showing one job's log in a read-only scrolling text box.
 */
using System;
using System.Windows.Forms;

namespace SyteFen
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Also adds the form's top-level controls, hooks its Load and FormClosing events, then
		/// resumes layout.
		/// </summary>
		private void InitializeComponentPart4()
		{
			this.tabSynnexInventory.Controls.Add(this.txtSynnexInventory);
			this.tabSynnexInventory.Location = new System.Drawing.Point(4, 29);
			this.tabSynnexInventory.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabSynnexInventory.Name = "tabSynnexInventory";
			this.tabSynnexInventory.Size = new System.Drawing.Size(1040, 456);
			this.tabSynnexInventory.TabIndex = 5;
			this.tabSynnexInventory.Text = "Inventory Feed";
			this.tabSynnexInventory.UseVisualStyleBackColor = true;
			// 
			// txtSynnexInventory
			// 
			this.txtSynnexInventory.Location = new System.Drawing.Point(9, 9);
			this.txtSynnexInventory.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtSynnexInventory.Multiline = true;
			this.txtSynnexInventory.Name = "txtSynnexInventory";
			this.txtSynnexInventory.ReadOnly = true;
			this.txtSynnexInventory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtSynnexInventory.Size = new System.Drawing.Size(1016, 429);
			this.txtSynnexInventory.TabIndex = 14;
			//
			// tabTechData
			// 
			this.tabTechData.Controls.Add(this.tabTechDataTabs);
			this.tabTechData.Location = new System.Drawing.Point(4, 79);
			this.tabTechData.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechData.Name = "tabTechData";
			this.tabTechData.Size = new System.Drawing.Size(1062, 475);
			this.tabTechData.TabIndex = 3;
			this.tabTechData.Text = "TechData";
			this.tabTechData.UseVisualStyleBackColor = true;
			// 
			// tabTechDataTabs
			// 
			this.tabTechDataTabs.Controls.Add(this.tabTechDataProduct);
			this.tabTechDataTabs.Controls.Add(this.tabTechDataAvailability);
			this.tabTechDataTabs.Controls.Add(this.tabTechDataPrice);
			this.tabTechDataTabs.Location = new System.Drawing.Point(4, 11);
			this.tabTechDataTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechDataTabs.Name = "tabTechDataTabs";
			this.tabTechDataTabs.SelectedIndex = 0;
			this.tabTechDataTabs.Size = new System.Drawing.Size(1048, 489);
			this.tabTechDataTabs.TabIndex = 14;
			// 
			// tabTechDataProduct
			// 
			this.tabTechDataProduct.Controls.Add(this.txtTechDataProduct);
			this.tabTechDataProduct.Location = new System.Drawing.Point(4, 29);
			this.tabTechDataProduct.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechDataProduct.Name = "tabTechDataProduct";
			this.tabTechDataProduct.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechDataProduct.Size = new System.Drawing.Size(1040, 456);
			this.tabTechDataProduct.TabIndex = 0;
			this.tabTechDataProduct.Text = "Product";
			this.tabTechDataProduct.UseVisualStyleBackColor = true;
			//
			// txtTechDataProduct
			// 
			this.txtTechDataProduct.Location = new System.Drawing.Point(9, 9);
			this.txtTechDataProduct.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTechDataProduct.Multiline = true;
			this.txtTechDataProduct.Name = "txtTechDataProduct";
			this.txtTechDataProduct.ReadOnly = true;
			this.txtTechDataProduct.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTechDataProduct.Size = new System.Drawing.Size(1016, 429);
			this.txtTechDataProduct.TabIndex = 13;
			// 
			// tabTechDataAvailability
			// 
			this.tabTechDataAvailability.Controls.Add(this.txtTechDataAvailability);
			this.tabTechDataAvailability.Location = new System.Drawing.Point(4, 29);
			this.tabTechDataAvailability.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechDataAvailability.Name = "tabTechDataAvailability";
			this.tabTechDataAvailability.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechDataAvailability.Size = new System.Drawing.Size(1040, 456);
			this.tabTechDataAvailability.TabIndex = 1;
			this.tabTechDataAvailability.Text = "Availability";
			this.tabTechDataAvailability.UseVisualStyleBackColor = true;
			//
			// txtTechDataAvailability
			// 
			this.txtTechDataAvailability.Location = new System.Drawing.Point(9, 9);
			this.txtTechDataAvailability.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTechDataAvailability.Multiline = true;
			this.txtTechDataAvailability.Name = "txtTechDataAvailability";
			this.txtTechDataAvailability.ReadOnly = true;
			this.txtTechDataAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTechDataAvailability.Size = new System.Drawing.Size(1016, 429);
			this.txtTechDataAvailability.TabIndex = 14;
			// 
			// tabTechDataPrice
			// 
			this.tabTechDataPrice.Controls.Add(this.txtTechDataPrice);
			this.tabTechDataPrice.Location = new System.Drawing.Point(4, 29);
			this.tabTechDataPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTechDataPrice.Name = "tabTechDataPrice";
			this.tabTechDataPrice.Size = new System.Drawing.Size(1040, 456);
			this.tabTechDataPrice.TabIndex = 2;
			this.tabTechDataPrice.Text = "Price";
			this.tabTechDataPrice.UseVisualStyleBackColor = true;
			//
			// txtTechDataPrice
			// 
			this.txtTechDataPrice.Location = new System.Drawing.Point(9, 9);
			this.txtTechDataPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTechDataPrice.Multiline = true;
			this.txtTechDataPrice.Name = "txtTechDataPrice";
			this.txtTechDataPrice.ReadOnly = true;
			this.txtTechDataPrice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTechDataPrice.Size = new System.Drawing.Size(1016, 429);
			this.txtTechDataPrice.TabIndex = 14;
			//
			// tabTestFreaks
			// 
			this.tabTestFreaks.Controls.Add(this.tabTestFreaksTabs);
			this.tabTestFreaks.Location = new System.Drawing.Point(4, 79);
			this.tabTestFreaks.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTestFreaks.Name = "tabTestFreaks";
			this.tabTestFreaks.Size = new System.Drawing.Size(1062, 475);
			this.tabTestFreaks.TabIndex = 2;
			this.tabTestFreaks.Text = "TestFreaks";
			this.tabTestFreaks.UseVisualStyleBackColor = true;
			// 
			// tabTestFreaksTabs
			// 
			this.tabTestFreaksTabs.Controls.Add(this.tabTestFreaksRatingFeed);
			this.tabTestFreaksTabs.Controls.Add(this.tabTestFreaksReviewExport);
			this.tabTestFreaksTabs.Location = new System.Drawing.Point(4, 8);
			this.tabTestFreaksTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTestFreaksTabs.Name = "tabTestFreaksTabs";
			this.tabTestFreaksTabs.SelectedIndex = 0;
			this.tabTestFreaksTabs.Size = new System.Drawing.Size(1048, 489);
			this.tabTestFreaksTabs.TabIndex = 14;
			// 
			// tabTestFreaksRatingFeed
			// 
			this.tabTestFreaksRatingFeed.Controls.Add(this.txtTestFreaksRatingFeed);
			this.tabTestFreaksRatingFeed.Location = new System.Drawing.Point(4, 29);
			this.tabTestFreaksRatingFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTestFreaksRatingFeed.Name = "tabTestFreaksRatingFeed";
			this.tabTestFreaksRatingFeed.Size = new System.Drawing.Size(1040, 456);
			this.tabTestFreaksRatingFeed.TabIndex = 2;
			this.tabTestFreaksRatingFeed.Text = "Ratings Feed";
			this.tabTestFreaksRatingFeed.UseVisualStyleBackColor = true;
			// 
			// txtTestFreaksRatingFeed
			// 
			this.txtTestFreaksRatingFeed.Location = new System.Drawing.Point(9, 9);
			this.txtTestFreaksRatingFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTestFreaksRatingFeed.Multiline = true;
			this.txtTestFreaksRatingFeed.Name = "txtTestFreaksRatingFeed";
			this.txtTestFreaksRatingFeed.ReadOnly = true;
			this.txtTestFreaksRatingFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTestFreaksRatingFeed.Size = new System.Drawing.Size(1016, 429);
			this.txtTestFreaksRatingFeed.TabIndex = 14;
			// 
			// tabTestFreaksReviewExport
			// 
			this.tabTestFreaksReviewExport.Controls.Add(this.txtTestFreaksReviewExport);
			this.tabTestFreaksReviewExport.Location = new System.Drawing.Point(4, 29);
			this.tabTestFreaksReviewExport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTestFreaksReviewExport.Name = "tabTestFreaksReviewExport";
			this.tabTestFreaksReviewExport.Size = new System.Drawing.Size(1040, 456);
			this.tabTestFreaksReviewExport.TabIndex = 3;
			this.tabTestFreaksReviewExport.Text = "Review Export";
			this.tabTestFreaksReviewExport.UseVisualStyleBackColor = true;
			// 
			// txtTestFreaksReviewExport
			// 
			this.txtTestFreaksReviewExport.Location = new System.Drawing.Point(9, 9);
			this.txtTestFreaksReviewExport.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTestFreaksReviewExport.Multiline = true;
			this.txtTestFreaksReviewExport.Name = "txtTestFreaksReviewExport";
			this.txtTestFreaksReviewExport.ReadOnly = true;
			this.txtTestFreaksReviewExport.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTestFreaksReviewExport.Size = new System.Drawing.Size(1016, 429);
			this.txtTestFreaksReviewExport.TabIndex = 15;

			//
			// tabTransamerican
			// 
			this.tabTransamerican.Controls.Add(this.tabTransamericanCTRL);
			this.tabTransamerican.Location = new System.Drawing.Point(4, 79);
			this.tabTransamerican.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTransamerican.Name = "tabTransamerican";
			this.tabTransamerican.Size = new System.Drawing.Size(1062, 475);
			this.tabTransamerican.TabIndex = 18;
			this.tabTransamerican.Text = "Transamerican";
			this.tabTransamerican.UseVisualStyleBackColor = true;
			// 
			// tabTransamericanCTRL
			// 
			this.tabTransamericanCTRL.Controls.Add(this.tabTransamericanProductFeed);
			this.tabTransamericanCTRL.Controls.Add(this.tabTransamericanAvail);
			this.tabTransamericanCTRL.Controls.Add(this.tabTransamericanDimesionsFeed);
			this.tabTransamericanCTRL.Location = new System.Drawing.Point(4, 0);
			this.tabTransamericanCTRL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTransamericanCTRL.Name = "tabTransamericanCTRL";
			this.tabTransamericanCTRL.SelectedIndex = 0;
			this.tabTransamericanCTRL.Size = new System.Drawing.Size(1048, 489);
			this.tabTransamericanCTRL.TabIndex = 18;
			// 
			// tabTransamericanProductFeed
			// 
			this.tabTransamericanProductFeed.Controls.Add(this.txtTransamericanProductFeed);
			this.tabTransamericanProductFeed.Location = new System.Drawing.Point(4, 29);
			this.tabTransamericanProductFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTransamericanProductFeed.Name = "tabTransamericanProductFeed";
			this.tabTransamericanProductFeed.Size = new System.Drawing.Size(1040, 456);
			this.tabTransamericanProductFeed.TabIndex = 3;
			this.tabTransamericanProductFeed.Text = "Product Feed";
			this.tabTransamericanProductFeed.UseVisualStyleBackColor = true;
			// 
			// txtTransamericanProductFeed
			// 
			this.txtTransamericanProductFeed.Location = new System.Drawing.Point(9, 9);
			this.txtTransamericanProductFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTransamericanProductFeed.Multiline = true;
			this.txtTransamericanProductFeed.Name = "txtTransamericanProductFeed";
			this.txtTransamericanProductFeed.ReadOnly = true;
			this.txtTransamericanProductFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTransamericanProductFeed.Size = new System.Drawing.Size(1016, 429);
			this.txtTransamericanProductFeed.TabIndex = 15;
			// 
			// tabTransamericanAvail
			// 
			this.tabTransamericanAvail.Controls.Add(this.txtTransamericanAvailFeed);
			this.tabTransamericanAvail.Location = new System.Drawing.Point(4, 29);
			this.tabTransamericanAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTransamericanAvail.Name = "tabTransamericanAvail";
			this.tabTransamericanAvail.Size = new System.Drawing.Size(1040, 456);
			this.tabTransamericanAvail.TabIndex = 2;
			this.tabTransamericanAvail.Text = "Availability";
			this.tabTransamericanAvail.UseVisualStyleBackColor = true;
			// 
			// txtTransamericanAvailFeed
			// 
			this.txtTransamericanAvailFeed.Location = new System.Drawing.Point(9, 9);
			this.txtTransamericanAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTransamericanAvailFeed.Multiline = true;
			this.txtTransamericanAvailFeed.Name = "txtTransamericanAvailFeed";
			this.txtTransamericanAvailFeed.ReadOnly = true;
			this.txtTransamericanAvailFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTransamericanAvailFeed.Size = new System.Drawing.Size(1016, 429);
			this.txtTransamericanAvailFeed.TabIndex = 14;
			// 
			// tabTransamericanDimesionsFeed
			// 
			this.tabTransamericanDimesionsFeed.Controls.Add(this.txtTransamericanDimensionsFeed);
			this.tabTransamericanDimesionsFeed.Location = new System.Drawing.Point(4, 29);
			this.tabTransamericanDimesionsFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabTransamericanDimesionsFeed.Name = "tabTransamericanDimesionsFeed";
			this.tabTransamericanDimesionsFeed.Size = new System.Drawing.Size(1040, 456);
			this.tabTransamericanDimesionsFeed.TabIndex = 4;
			this.tabTransamericanDimesionsFeed.Text = "Dimensions Feed";
			this.tabTransamericanDimesionsFeed.UseVisualStyleBackColor = true;
			// 
			// txtTransamericanDimensionsFeed
			// 
			this.txtTransamericanDimensionsFeed.Location = new System.Drawing.Point(9, 9);
			this.txtTransamericanDimensionsFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtTransamericanDimensionsFeed.Multiline = true;
			this.txtTransamericanDimensionsFeed.Name = "txtTransamericanDimensionsFeed";
			this.txtTransamericanDimensionsFeed.ReadOnly = true;
			this.txtTransamericanDimensionsFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtTransamericanDimensionsFeed.Size = new System.Drawing.Size(1016, 429);
			this.txtTransamericanDimensionsFeed.TabIndex = 16;
			// 
			// tabWynit
			// 
			this.tabWynit.Controls.Add(this.tabWynitTabs);
			this.tabWynit.Location = new System.Drawing.Point(4, 79);
			this.tabWynit.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynit.Name = "tabWynit";
			this.tabWynit.Size = new System.Drawing.Size(1062, 475);
			this.tabWynit.TabIndex = 6;
			this.tabWynit.Text = "Wynit";
			this.tabWynit.UseVisualStyleBackColor = true;
			// 
			// tabWynitTabs
			// 
			this.tabWynitTabs.Controls.Add(this.tabWynitPriceAvail);
			this.tabWynitTabs.Controls.Add(this.tabWynitPlaceOrder);
			this.tabWynitTabs.Controls.Add(this.tabWynitOrderUpdates);
			this.tabWynitTabs.Location = new System.Drawing.Point(4, 11);
			this.tabWynitTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynitTabs.Name = "tabWynitTabs";
			this.tabWynitTabs.SelectedIndex = 0;
			this.tabWynitTabs.Size = new System.Drawing.Size(1048, 489);
			this.tabWynitTabs.TabIndex = 14;
			// 
			// tabWynitPriceAvail
			// 
			this.tabWynitPriceAvail.Controls.Add(this.txtWynitPriceAvail);
			this.tabWynitPriceAvail.Location = new System.Drawing.Point(4, 29);
			this.tabWynitPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynitPriceAvail.Name = "tabWynitPriceAvail";
			this.tabWynitPriceAvail.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynitPriceAvail.Size = new System.Drawing.Size(1040, 456);
			this.tabWynitPriceAvail.TabIndex = 0;
			this.tabWynitPriceAvail.Text = "Price Availability Feed";
			this.tabWynitPriceAvail.UseVisualStyleBackColor = true;
			// 
			// txtWynitPriceAvail
			// 
			this.txtWynitPriceAvail.Location = new System.Drawing.Point(9, 9);
			this.txtWynitPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtWynitPriceAvail.Multiline = true;
			this.txtWynitPriceAvail.Name = "txtWynitPriceAvail";
			this.txtWynitPriceAvail.ReadOnly = true;
			this.txtWynitPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtWynitPriceAvail.Size = new System.Drawing.Size(1016, 429);
			this.txtWynitPriceAvail.TabIndex = 13;
			// 
			// tabWynitPlaceOrder
			// 
			this.tabWynitPlaceOrder.Controls.Add(this.txtWynitPlaceOrder);
			this.tabWynitPlaceOrder.Location = new System.Drawing.Point(4, 29);
			this.tabWynitPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynitPlaceOrder.Name = "tabWynitPlaceOrder";
			this.tabWynitPlaceOrder.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynitPlaceOrder.Size = new System.Drawing.Size(1040, 456);
			this.tabWynitPlaceOrder.TabIndex = 1;
			this.tabWynitPlaceOrder.Text = "Place Order";
			this.tabWynitPlaceOrder.UseVisualStyleBackColor = true;
			// 
			// txtWynitPlaceOrder
			// 
			this.txtWynitPlaceOrder.Location = new System.Drawing.Point(9, 9);
			this.txtWynitPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtWynitPlaceOrder.Multiline = true;
			this.txtWynitPlaceOrder.Name = "txtWynitPlaceOrder";
			this.txtWynitPlaceOrder.ReadOnly = true;
			this.txtWynitPlaceOrder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtWynitPlaceOrder.Size = new System.Drawing.Size(1016, 429);
			this.txtWynitPlaceOrder.TabIndex = 14;
			// 
			// tabWynitOrderUpdates
			// 
			this.tabWynitOrderUpdates.Controls.Add(this.txtWynitOrderUpdates);
			this.tabWynitOrderUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabWynitOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabWynitOrderUpdates.Name = "tabWynitOrderUpdates";
			this.tabWynitOrderUpdates.Size = new System.Drawing.Size(1040, 456);
			this.tabWynitOrderUpdates.TabIndex = 2;
			this.tabWynitOrderUpdates.Text = "Order Updates";
			this.tabWynitOrderUpdates.UseVisualStyleBackColor = true;
			// 
			// txtWynitOrderUpdates
			// 
			this.txtWynitOrderUpdates.Location = new System.Drawing.Point(9, 9);
			this.txtWynitOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtWynitOrderUpdates.Multiline = true;
			this.txtWynitOrderUpdates.Name = "txtWynitOrderUpdates";
			this.txtWynitOrderUpdates.ReadOnly = true;
			this.txtWynitOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtWynitOrderUpdates.Size = new System.Drawing.Size(1016, 429);
			this.txtWynitOrderUpdates.TabIndex = 14;

			// 
			// tabCalvino
			// 
			this.tabCalvino.Controls.Add(this.tabCalvinoCtrl);
			this.tabCalvino.Location = new System.Drawing.Point(4, 79);
			this.tabCalvino.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabCalvino.Name = "tabCalvino";
			this.tabCalvino.Size = new System.Drawing.Size(1062, 475);
			this.tabCalvino.TabIndex = 21;
			this.tabCalvino.Text = "CALVINO";
			this.tabCalvino.UseVisualStyleBackColor = true;
			// 
			// tabCalvinoCtrl
			// 
			this.tabCalvinoCtrl.Controls.Add(this.tabCalvinoProductFeed);
			this.tabCalvinoCtrl.Controls.Add(this.tabPage3);
			this.tabCalvinoCtrl.Controls.Add(this.tabPage4);
			this.tabCalvinoCtrl.Location = new System.Drawing.Point(4, 5);
			this.tabCalvinoCtrl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabCalvinoCtrl.Name = "tabCalvinoCtrl";
			this.tabCalvinoCtrl.SelectedIndex = 0;
			this.tabCalvinoCtrl.Size = new System.Drawing.Size(1048, 485);
			this.tabCalvinoCtrl.TabIndex = 15;
			// 
			// tabCalvinoProductFeed
			// 
			this.tabCalvinoProductFeed.Controls.Add(this.txtCalvinoProductFeed);
			this.tabCalvinoProductFeed.Location = new System.Drawing.Point(4, 29);
			this.tabCalvinoProductFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabCalvinoProductFeed.Name = "tabCalvinoProductFeed";
			this.tabCalvinoProductFeed.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabCalvinoProductFeed.Size = new System.Drawing.Size(1040, 452);
			this.tabCalvinoProductFeed.TabIndex = 0;
			this.tabCalvinoProductFeed.Text = "Product Feed";
			this.tabCalvinoProductFeed.UseVisualStyleBackColor = true;
			// 
			// txtCalvinoProductFeed
			// 
			this.txtCalvinoProductFeed.Location = new System.Drawing.Point(9, 9);
			this.txtCalvinoProductFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtCalvinoProductFeed.Multiline = true;
			this.txtCalvinoProductFeed.Name = "txtCalvinoProductFeed";
			this.txtCalvinoProductFeed.ReadOnly = true;
			this.txtCalvinoProductFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtCalvinoProductFeed.Size = new System.Drawing.Size(1016, 429);
			this.txtCalvinoProductFeed.TabIndex = 13;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.textBox2);
			this.tabPage3.Location = new System.Drawing.Point(4, 29);
			this.tabPage3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabPage3.Size = new System.Drawing.Size(1040, 452);
			this.tabPage3.TabIndex = 1;
			this.tabPage3.Text = "Place Order";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(9, 9);
			this.textBox2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.textBox2.Multiline = true;
			this.textBox2.Name = "textBox2";
			this.textBox2.ReadOnly = true;
			this.textBox2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox2.Size = new System.Drawing.Size(1016, 429);
			this.textBox2.TabIndex = 14;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.textBox3);
			this.tabPage4.Location = new System.Drawing.Point(4, 29);
			this.tabPage4.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(1040, 452);
			this.tabPage4.TabIndex = 2;
			this.tabPage4.Text = "Order Updates";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(9, 9);
			this.textBox3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.textBox3.Multiline = true;
			this.textBox3.Name = "textBox3";
			this.textBox3.ReadOnly = true;
			this.textBox3.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox3.Size = new System.Drawing.Size(1016, 429);
			this.textBox3.TabIndex = 14;
			//
			// tabPage7
			// 
			this.tabPage7.Controls.Add(this.txtBlueStarPriceAvail);
			this.tabPage7.Location = new System.Drawing.Point(4, 22);
			this.tabPage7.Name = "tabPage7";
			this.tabPage7.Size = new System.Drawing.Size(691, 289);
			this.tabPage7.TabIndex = 2;
			this.tabPage7.Text = "Price Availability";
			this.tabPage7.UseVisualStyleBackColor = true;
			// 
			// txtBlueStarPriceAvail
			// 
			this.txtBlueStarPriceAvail.Location = new System.Drawing.Point(6, 6);
			this.txtBlueStarPriceAvail.Multiline = true;
			this.txtBlueStarPriceAvail.Name = "txtBlueStarPriceAvail";
			this.txtBlueStarPriceAvail.ReadOnly = true;
			this.txtBlueStarPriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtBlueStarPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtBlueStarPriceAvail.Size = new System.Drawing.Size(679, 280);
			this.txtBlueStarPriceAvail.TabIndex = 14;
			//
			// tabProcessor
			// 
			this.tabProcessor.Controls.Add(this.tabSyteFen);
			this.tabProcessor.Controls.Add(this.tabVendorProcessor);
			this.tabProcessor.Controls.Add(this.tabMarketplaceProcessor);
			this.tabProcessor.Location = new System.Drawing.Point(18, 214);
			this.tabProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabProcessor.Multiline = true;
			this.tabProcessor.Name = "tabProcessor";
			this.tabProcessor.SelectedIndex = 0;
			this.tabProcessor.Size = new System.Drawing.Size(1096, 615);
			this.tabProcessor.TabIndex = 20;
			// 
			// tabSyteFen
			// 
			this.tabSyteFen.Controls.Add(this.tabSyteFenTabs);
			this.tabSyteFen.Location = new System.Drawing.Point(4, 29);
			this.tabSyteFen.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabSyteFen.Name = "tabSyteFen";
			this.tabSyteFen.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabSyteFen.Size = new System.Drawing.Size(1088, 582);
			this.tabSyteFen.TabIndex = 0;
			this.tabSyteFen.Text = "SyteFen";
			this.tabSyteFen.UseVisualStyleBackColor = true;
			// 
			// tabSyteFenTabs
			// 
			this.tabSyteFenTabs.Controls.Add(this.tabEcommOrderTests);
			this.tabSyteFenTabs.Controls.Add(this.tabVendorOrderUpdates);
			this.tabSyteFenTabs.Controls.Add(this.tabVendorTrackingUpdates);
			this.tabSyteFenTabs.Controls.Add(this.tabProductCarrierShipWeightUpdate);
			this.tabSyteFenTabs.Controls.Add(this.tabFileUploadProcessorUpdates);
			this.tabSyteFenTabs.Controls.Add(this.tabAutomaticOrderProcessor);
			this.tabSyteFenTabs.Controls.Add(this.tabProductProcessor);
			this.tabSyteFenTabs.Controls.Add(this.tabCALVINOEmailProcessor);
			this.tabSyteFenTabs.Controls.Add(this.tabReturnsProcessor);
			this.tabSyteFenTabs.Controls.Add(this.tabZendeskTicketUpdates);
			this.tabSyteFenTabs.Controls.Add(this.tabSalesforceIntegration);
			this.tabSyteFenTabs.Location = new System.Drawing.Point(4, 9);
			this.tabSyteFenTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabSyteFenTabs.Multiline = true;
			this.tabSyteFenTabs.Name = "tabSyteFenTabs";
			this.tabSyteFenTabs.SelectedIndex = 0;
			this.tabSyteFenTabs.Size = new System.Drawing.Size(1071, 566);
			this.tabSyteFenTabs.TabIndex = 0;
			// 
			// tabEcommOrderTests
			// 
			this.tabEcommOrderTests.Controls.Add(this.txtEcommOrderTests);
			this.tabEcommOrderTests.Location = new System.Drawing.Point(4, 54);
			this.tabEcommOrderTests.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabEcommOrderTests.Name = "tabEcommOrderTests";
			this.tabEcommOrderTests.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabEcommOrderTests.Size = new System.Drawing.Size(1063, 508);
			this.tabEcommOrderTests.TabIndex = 0;
			this.tabEcommOrderTests.Text = "eComm Order Tests";
			this.tabEcommOrderTests.UseVisualStyleBackColor = true;
			// 
			// txtEcommOrderTests
			// 
			this.txtEcommOrderTests.Location = new System.Drawing.Point(4, 9);
			this.txtEcommOrderTests.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtEcommOrderTests.Multiline = true;
			this.txtEcommOrderTests.Name = "txtEcommOrderTests";
			this.txtEcommOrderTests.ReadOnly = true;
			this.txtEcommOrderTests.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtEcommOrderTests.Size = new System.Drawing.Size(1048, 506);
			this.txtEcommOrderTests.TabIndex = 14;
			// 
			// tabVendorOrderUpdates
			// 
			this.tabVendorOrderUpdates.Controls.Add(this.txtVendorOrderUpdates);
			this.tabVendorOrderUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabVendorOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabVendorOrderUpdates.Name = "tabVendorOrderUpdates";
			this.tabVendorOrderUpdates.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabVendorOrderUpdates.Size = new System.Drawing.Size(1063, 533);
			this.tabVendorOrderUpdates.TabIndex = 1;
			this.tabVendorOrderUpdates.Text = "Vendor Order Updates";
			this.tabVendorOrderUpdates.UseVisualStyleBackColor = true;
			// 
			// txtVendorOrderUpdates
			// 
			this.txtVendorOrderUpdates.Location = new System.Drawing.Point(4, 9);
			this.txtVendorOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtVendorOrderUpdates.Multiline = true;
			this.txtVendorOrderUpdates.Name = "txtVendorOrderUpdates";
			this.txtVendorOrderUpdates.ReadOnly = true;
			this.txtVendorOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtVendorOrderUpdates.Size = new System.Drawing.Size(1048, 506);
			this.txtVendorOrderUpdates.TabIndex = 15;
			// 
			// tabVendorTrackingUpdates
			// 
			this.tabVendorTrackingUpdates.Controls.Add(this.txtVendorTrackingUpdates);
			this.tabVendorTrackingUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabVendorTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabVendorTrackingUpdates.Name = "tabVendorTrackingUpdates";
			this.tabVendorTrackingUpdates.Size = new System.Drawing.Size(1063, 533);
			this.tabVendorTrackingUpdates.TabIndex = 2;
			this.tabVendorTrackingUpdates.Text = "Vendor Tracking Updates";
			this.tabVendorTrackingUpdates.UseVisualStyleBackColor = true;
			// 
			// txtVendorTrackingUpdates
			// 
			this.txtVendorTrackingUpdates.Location = new System.Drawing.Point(4, 9);
			this.txtVendorTrackingUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtVendorTrackingUpdates.Multiline = true;
			this.txtVendorTrackingUpdates.Name = "txtVendorTrackingUpdates";
			this.txtVendorTrackingUpdates.ReadOnly = true;
			this.txtVendorTrackingUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtVendorTrackingUpdates.Size = new System.Drawing.Size(1048, 506);
			this.txtVendorTrackingUpdates.TabIndex = 15;
			// 
			// tabProductCarrierShipWeightUpdate
			// 
			this.tabProductCarrierShipWeightUpdate.Controls.Add(this.txtProductCarrierShipWeightUpdate);
			this.tabProductCarrierShipWeightUpdate.Location = new System.Drawing.Point(4, 29);
			this.tabProductCarrierShipWeightUpdate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabProductCarrierShipWeightUpdate.Name = "tabProductCarrierShipWeightUpdate";
			this.tabProductCarrierShipWeightUpdate.Size = new System.Drawing.Size(1063, 533);
			this.tabProductCarrierShipWeightUpdate.TabIndex = 3;
			this.tabProductCarrierShipWeightUpdate.Text = "Product Carrier ShipWeight Update";
			this.tabProductCarrierShipWeightUpdate.UseVisualStyleBackColor = true;
			// 
			// txtProductCarrierShipWeightUpdate
			// 
			this.txtProductCarrierShipWeightUpdate.Location = new System.Drawing.Point(4, 9);
			this.txtProductCarrierShipWeightUpdate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtProductCarrierShipWeightUpdate.Multiline = true;
			this.txtProductCarrierShipWeightUpdate.Name = "txtProductCarrierShipWeightUpdate";
			this.txtProductCarrierShipWeightUpdate.ReadOnly = true;
			this.txtProductCarrierShipWeightUpdate.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtProductCarrierShipWeightUpdate.Size = new System.Drawing.Size(1048, 506);
			this.txtProductCarrierShipWeightUpdate.TabIndex = 16;
			// 
			// tabFileUploadProcessorUpdates
			// 
			this.tabFileUploadProcessorUpdates.Controls.Add(this.txtFileUploadProcessor);
			this.tabFileUploadProcessorUpdates.Location = new System.Drawing.Point(4, 29);
			this.tabFileUploadProcessorUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabFileUploadProcessorUpdates.Name = "tabFileUploadProcessorUpdates";
			this.tabFileUploadProcessorUpdates.Size = new System.Drawing.Size(1063, 533);
			this.tabFileUploadProcessorUpdates.TabIndex = 4;
			this.tabFileUploadProcessorUpdates.Text = "File Upload Processor";
			this.tabFileUploadProcessorUpdates.UseVisualStyleBackColor = true;
			// 
			// txtFileUploadProcessor
			// 
			this.txtFileUploadProcessor.Location = new System.Drawing.Point(4, 9);
			this.txtFileUploadProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtFileUploadProcessor.Multiline = true;
			this.txtFileUploadProcessor.Name = "txtFileUploadProcessor";
			this.txtFileUploadProcessor.ReadOnly = true;
			this.txtFileUploadProcessor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtFileUploadProcessor.Size = new System.Drawing.Size(1048, 506);
			this.txtFileUploadProcessor.TabIndex = 17;
			// 
			// tabAutomaticOrderProcessor
			// 
			this.tabAutomaticOrderProcessor.Controls.Add(this.txtAutomaticOrderProcessor);
			this.tabAutomaticOrderProcessor.Location = new System.Drawing.Point(4, 54);
			this.tabAutomaticOrderProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabAutomaticOrderProcessor.Name = "tabAutomaticOrderProcessor";
			this.tabAutomaticOrderProcessor.Size = new System.Drawing.Size(1063, 508);
			this.tabAutomaticOrderProcessor.TabIndex = 5;
			this.tabAutomaticOrderProcessor.Text = "Automatic Order Processor";
			this.tabAutomaticOrderProcessor.UseVisualStyleBackColor = true;
			// 
			// txtAutomaticOrderProcessor
			// 
			this.txtAutomaticOrderProcessor.Location = new System.Drawing.Point(4, 9);
			this.txtAutomaticOrderProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtAutomaticOrderProcessor.Multiline = true;
			this.txtAutomaticOrderProcessor.Name = "txtAutomaticOrderProcessor";
			this.txtAutomaticOrderProcessor.ReadOnly = true;
			this.txtAutomaticOrderProcessor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtAutomaticOrderProcessor.Size = new System.Drawing.Size(1048, 506);
			this.txtAutomaticOrderProcessor.TabIndex = 15;
			// 
			// tabProductProcessor
			// 
			this.tabProductProcessor.Controls.Add(this.txtProductProcessor);
			this.tabProductProcessor.Location = new System.Drawing.Point(4, 54);
			this.tabProductProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabProductProcessor.Name = "tabProductProcessor";
			this.tabProductProcessor.Size = new System.Drawing.Size(1063, 508);
			this.tabProductProcessor.TabIndex = 6;
			this.tabProductProcessor.Text = "Product Processor";
			this.tabProductProcessor.UseVisualStyleBackColor = true;
			// 
			// txtProductProcessor
			// 
			this.txtProductProcessor.Location = new System.Drawing.Point(8, 5);
			this.txtProductProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtProductProcessor.Multiline = true;
			this.txtProductProcessor.Name = "txtProductProcessor";
			this.txtProductProcessor.ReadOnly = true;
			this.txtProductProcessor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtProductProcessor.Size = new System.Drawing.Size(1048, 490);
			this.txtProductProcessor.TabIndex = 16;
			// 
			// tabCALVINOEmailProcessor
			// 
			this.tabCALVINOEmailProcessor.Controls.Add(this.txtCALVINOEmailProcessor);
			this.tabCALVINOEmailProcessor.Location = new System.Drawing.Point(4, 54);
			this.tabCALVINOEmailProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabCALVINOEmailProcessor.Name = "tabCALVINOEmailProcessor";
			this.tabCALVINOEmailProcessor.Size = new System.Drawing.Size(1063, 508);
			this.tabCALVINOEmailProcessor.TabIndex = 7;
			this.tabCALVINOEmailProcessor.Text = "CALVINO Email Processor";
			this.tabCALVINOEmailProcessor.UseVisualStyleBackColor = true;
			// 
			// txtCALVINOEmailProcessor
			// 
			this.txtCALVINOEmailProcessor.Location = new System.Drawing.Point(4, 3);
			this.txtCALVINOEmailProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtCALVINOEmailProcessor.Multiline = true;
			this.txtCALVINOEmailProcessor.Name = "txtCALVINOEmailProcessor";
			this.txtCALVINOEmailProcessor.ReadOnly = true;
			this.txtCALVINOEmailProcessor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtCALVINOEmailProcessor.Size = new System.Drawing.Size(1048, 490);
			this.txtCALVINOEmailProcessor.TabIndex = 17;
			// 
			// tabReturnsProcessor
			// 
			this.tabReturnsProcessor.Controls.Add(this.txtReturnsProcessor);
			this.tabReturnsProcessor.Location = new System.Drawing.Point(4, 54);
			this.tabReturnsProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabReturnsProcessor.Name = "tabReturnsProcessor";
			this.tabReturnsProcessor.Size = new System.Drawing.Size(1063, 508);
			this.tabReturnsProcessor.TabIndex = 8;
			this.tabReturnsProcessor.Text = "Returns Processor";
			this.tabReturnsProcessor.UseVisualStyleBackColor = true;
			// 
			// txtReturnsProcessor
			// 
			this.txtReturnsProcessor.Location = new System.Drawing.Point(4, 5);
			this.txtReturnsProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtReturnsProcessor.Multiline = true;
			this.txtReturnsProcessor.Name = "txtReturnsProcessor";
			this.txtReturnsProcessor.ReadOnly = true;
			this.txtReturnsProcessor.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtReturnsProcessor.Size = new System.Drawing.Size(1048, 487);
			this.txtReturnsProcessor.TabIndex = 16;
			// 
			// tabZendeskTicketUpdates
			// 
			this.tabZendeskTicketUpdates.Controls.Add(this.txtZendeskTicketUpdates);
			this.tabZendeskTicketUpdates.Location = new System.Drawing.Point(4, 54);
			this.tabZendeskTicketUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabZendeskTicketUpdates.Name = "tabZendeskTicketUpdates";
			this.tabZendeskTicketUpdates.Size = new System.Drawing.Size(1063, 508);
			this.tabZendeskTicketUpdates.TabIndex = 10;
			this.tabZendeskTicketUpdates.Text = "Zendesk Ticket Updates";
			this.tabZendeskTicketUpdates.UseVisualStyleBackColor = true;
			// 
			// txtZendeskTicketUpdates
			// 
			this.txtZendeskTicketUpdates.Location = new System.Drawing.Point(4, 5);
			this.txtZendeskTicketUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtZendeskTicketUpdates.Multiline = true;
			this.txtZendeskTicketUpdates.Name = "txtZendeskTicketUpdates";
			this.txtZendeskTicketUpdates.ReadOnly = true;
			this.txtZendeskTicketUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtZendeskTicketUpdates.Size = new System.Drawing.Size(1048, 487);
			this.txtZendeskTicketUpdates.TabIndex = 18;
			//
			// tabVendorProcessor
			// 
			this.tabVendorProcessor.Controls.Add(this.pnlVendorProcessor);
			this.tabVendorProcessor.Location = new System.Drawing.Point(4, 29);
			this.tabVendorProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabVendorProcessor.Name = "tabVendorProcessor";
			this.tabVendorProcessor.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabVendorProcessor.Size = new System.Drawing.Size(1088, 582);
			this.tabVendorProcessor.TabIndex = 1;
			this.tabVendorProcessor.Text = "Vendor Processor";
			this.tabVendorProcessor.UseVisualStyleBackColor = true;
			// 
			// tabMarketplaceProcessor
			// 
			this.tabMarketplaceProcessor.Controls.Add(this.pnlMarketplaceProcessor);
			this.tabMarketplaceProcessor.Location = new System.Drawing.Point(4, 29);
			this.tabMarketplaceProcessor.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.tabMarketplaceProcessor.Name = "tabMarketplaceProcessor";
			this.tabMarketplaceProcessor.Size = new System.Drawing.Size(1088, 582);
			this.tabMarketplaceProcessor.TabIndex = 2;
			this.tabMarketplaceProcessor.Text = "Marketplace Processor";
			this.tabMarketplaceProcessor.UseVisualStyleBackColor = true;
			//
			// textBox8
			// 
			this.textBox8.Location = new System.Drawing.Point(6, 6);
			this.textBox8.Multiline = true;
			this.textBox8.Name = "textBox8";
			this.textBox8.ReadOnly = true;
			this.textBox8.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox8.Size = new System.Drawing.Size(679, 280);
			this.textBox8.TabIndex = 15;
			//
			// tabSalesforceIntegration
			// 
			this.tabSalesforceIntegration.Controls.Add(this.txtSalesforceIntegration);
			this.tabSalesforceIntegration.Location = new System.Drawing.Point(4, 54);
			this.tabSalesforceIntegration.Name = "tabSalesforceIntegration";
			this.tabSalesforceIntegration.Size = new System.Drawing.Size(1063, 508);
			this.tabSalesforceIntegration.TabIndex = 11;
			this.tabSalesforceIntegration.Text = "Salesforce Integration";
			this.tabSalesforceIntegration.UseVisualStyleBackColor = true;
			// 
			// txtSalesforceIntegration
			// 
			this.txtSalesforceIntegration.Location = new System.Drawing.Point(7, 5);
			this.txtSalesforceIntegration.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.txtSalesforceIntegration.Multiline = true;
			this.txtSalesforceIntegration.Name = "txtSalesforceIntegration";
			this.txtSalesforceIntegration.ReadOnly = true;
			this.txtSalesforceIntegration.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtSalesforceIntegration.Size = new System.Drawing.Size(1052, 498);
			this.txtSalesforceIntegration.TabIndex = 16;
			//
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1476, 1005);
			this.Controls.Add(this.txtMsgLog);
			this.Controls.Add(this.tabProcessor);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lstCurrentlyRunning);
			this.Controls.Add(this.chkUseLocalFiles);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnRun);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbForceTask);
			this.Controls.Add(this.lblSetToProcess);
			this.Controls.Add(this.label2);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.Name = "MainForm";
			this.Text = "SyteFen";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.Load += new System.EventHandler(this.Main_Load);
			this.pnlMarketplaceProcessor.ResumeLayout(false);
			this.tabMarketplaceProcessorPages.ResumeLayout(false);
			this.tab3dCart.ResumeLayout(false);
			this.tab3dCartTabs.ResumeLayout(false);
			this.tab3dCartListingUpdates.ResumeLayout(false);
			this.tab3dCartListingUpdates.PerformLayout();
			this.tab3dCartGetOrders.ResumeLayout(false);
			this.tab3dCartGetOrders.PerformLayout();
			this.tab3dCartTrackingUpdates.ResumeLayout(false);
			this.tab3dCartTrackingUpdates.PerformLayout();
			this.tab3dCartDataMaintenance.ResumeLayout(false);
			this.tab3dCartDataMaintenance.PerformLayout();
			this.tab3dCartSignifydCaseUpdates.ResumeLayout(false);
			this.tab3dCartSignifydCaseUpdates.PerformLayout();
			this.tab3dCartCustomerUpdates.ResumeLayout(false);
			this.tab3dCartCustomerUpdates.PerformLayout();
			this.tabAmazonUpdates.ResumeLayout(false);
			this.tabMarketplaceAmazonUpdates.ResumeLayout(false);
			this.tabAmazonListingUpdates.ResumeLayout(false);
			this.tabAmazonListingUpdates.PerformLayout();
			this.tabAmazonRepricer.ResumeLayout(false);
			this.tabAmazonRepricer.PerformLayout();
			this.tabAmazonReportPickup.ResumeLayout(false);
			this.tabAmazonReportPickup.PerformLayout();
			this.tabAmazonProcessReports.ResumeLayout(false);
			this.tabAmazonProcessReports.PerformLayout();
			this.tabAmazonGetOrders.ResumeLayout(false);
			this.tabAmazonGetOrders.PerformLayout();
			this.tabAmazonTrackingUpdates.ResumeLayout(false);
			this.tabAmazonTrackingUpdates.PerformLayout();
			this.tabAmazonListingDataManagement.ResumeLayout(false);
			this.tabAmazonListingDataManagement.PerformLayout();
			this.tabChannelAdvisorUpdates.ResumeLayout(false);
			this.tabChannelAdvisorTabs.ResumeLayout(false);
			this.tabChannelAdvisorListingUpdates.ResumeLayout(false);
			this.tabChannelAdvisorListingUpdates.PerformLayout();
			this.tabChannelAdvisorGetOrders.ResumeLayout(false);
			this.tabChannelAdvisorGetOrders.PerformLayout();
			this.tabChannelAdvisorTrackingUpdates.ResumeLayout(false);
			this.tabChannelAdvisorTrackingUpdates.PerformLayout();
			this.tabChannelAdvisorGetReports.ResumeLayout(false);
			this.tabChannelAdvisorGetReports.PerformLayout();
			this.tabEbayAppEagle.ResumeLayout(false);
			this.tabEbayAppEagle.PerformLayout();
			this.tabEbayTransactionUpdates.ResumeLayout(false);
			this.tabEbayTransactionUpdates.PerformLayout();
			this.tabPayPalTransactionUpdates.ResumeLayout(false);
			this.tabPayPalTransactionUpdates.PerformLayout();
			this.tabCnetDataUpdates.ResumeLayout(false);
			this.tabCnetTabs.ResumeLayout(false);
			this.tabCnetTabDataUpdates.ResumeLayout(false);
			this.tabCnetTabDataUpdates.PerformLayout();
			this.tabCnetTabLeadUpdates.ResumeLayout(false);
			this.tabCnetTabLeadUpdates.PerformLayout();
			this.tabNeweggUpdates.ResumeLayout(false);
			this.tabNeweggTabs.ResumeLayout(false);
			this.tabNeweggListingUpdates.ResumeLayout(false);
			this.tabNeweggListingUpdates.PerformLayout();
			this.tabNeweggReportPickups.ResumeLayout(false);
			this.tabNeweggReportPickups.PerformLayout();
			this.tabNeweggReportProcessor.ResumeLayout(false);
			this.tabNeweggReportProcessor.PerformLayout();
			this.tabNeweggGetOrders.ResumeLayout(false);
			this.tabNeweggGetOrders.PerformLayout();
			this.tabNeweggTrackingUpdates.ResumeLayout(false);
			this.tabNeweggTrackingUpdates.PerformLayout();
			this.tabSearsUpdates.ResumeLayout(false);
			this.tabSearsTabs.ResumeLayout(false);
			this.tabSearsListingUpdates.ResumeLayout(false);
			this.tabSearsListingUpdates.PerformLayout();
			this.tabSearsGetOrders.ResumeLayout(false);
			this.tabSearsGetOrders.PerformLayout();
			this.tabSearsTrackingUpdates.ResumeLayout(false);
			this.tabSearsTrackingUpdates.PerformLayout();
			this.tabSearsProcessReports.ResumeLayout(false);
			this.tabSearsProcessReports.PerformLayout();
			this.tabRakutenUpdates.ResumeLayout(false);
			this.tabRakutenTabs.ResumeLayout(false);
			this.tabRakutenInventoryExport.ResumeLayout(false);
			this.tabRakutenInventoryExport.PerformLayout();
			this.tabRakutenTrackingUpdates.ResumeLayout(false);
			this.tabRakutenTrackingUpdates.PerformLayout();
			this.tabRakutenAppEagle.ResumeLayout(false);
			this.tabRakutenAppEagle.PerformLayout();
			this.tabRakutenGetOrders.ResumeLayout(false);
			this.tabRakutenGetOrders.PerformLayout();
			this.tabRakutenGetPayments.ResumeLayout(false);
			this.tabRakutenGetPayments.PerformLayout();
			this.tabRakutenProcessReports.ResumeLayout(false);
			this.tabRakutenProcessReports.PerformLayout();
			this.tabScheduledExports.ResumeLayout(false);
			this.tabScheduledExports.PerformLayout();
			this.tabFeedvisor.ResumeLayout(false);
			this.tabFeedvisor.PerformLayout();
			this.TabJet.ResumeLayout(false);
			this.tabJetTabs.ResumeLayout(false);
			this.tabJetListingUpdate.ResumeLayout(false);
			this.tabJetListingUpdate.PerformLayout();
			this.tabGetJetOrder.ResumeLayout(false);
			this.tabGetJetOrder.PerformLayout();
			this.tabJetProductSync.ResumeLayout(false);
			this.tabJetProductSync.PerformLayout();
			this.tabShipSync.ResumeLayout(false);
			this.tabShipSync.PerformLayout();
			this.tabJetReturn.ResumeLayout(false);
			this.tabJetReturn.PerformLayout();
			this.tabJetRefunds.ResumeLayout(false);
			this.tabJetRefunds.PerformLayout();
			this.tabWalmart.ResumeLayout(false);
			this.tabWalmartTabs.ResumeLayout(false);
			this.tabWalmartListingUpdates.ResumeLayout(false);
			this.tabWalmartListingUpdates.PerformLayout();
			this.tabWalmartGetOrders.ResumeLayout(false);
			this.tabWalmartGetOrders.PerformLayout();
			this.tabWalmartTrackingUpdates.ResumeLayout(false);
			this.tabWalmartTrackingUpdates.PerformLayout();
			this.tabWalmartFeedAndItemStatus.ResumeLayout(false);
			this.tabWalmartFeedAndItemStatus.PerformLayout();
			this.tabWalmartReportProcessing.ResumeLayout(false);
			this.tabWalmartReportProcessing.PerformLayout();
			this.tabFlxpoint.ResumeLayout(false);
			this.tabFlpointTab.ResumeLayout(false);
			this.tabFlxpointListingUpdates.ResumeLayout(false);
			this.tabFlxpointListingUpdates.PerformLayout();
			this.tabPage5.ResumeLayout(false);
			this.tabPage5.PerformLayout();
			this.tabPage9.ResumeLayout(false);
			this.tabPage9.PerformLayout();
			this.tabPage10.ResumeLayout(false);
			this.tabPage10.PerformLayout();
			this.tabPage11.ResumeLayout(false);
			this.tabPage11.PerformLayout();
			this.pnlVendorProcessor.ResumeLayout(false);
			this.tabVendorProcessorPages.ResumeLayout(false);
			this.tabACD.ResumeLayout(false);
			this.tabACDTabs.ResumeLayout(false);
			this.tabACDPriceAvail.ResumeLayout(false);
			this.tabACDPriceAvail.PerformLayout();
			this.tabACDPlaceOrder.ResumeLayout(false);
			this.tabACDPlaceOrder.PerformLayout();
			this.tabACDOrderUpdates.ResumeLayout(false);
			this.tabACDOrderUpdates.PerformLayout();
			this.tabAbritech.ResumeLayout(false);
			this.tabAbritechPriceAvail.ResumeLayout(false);
			this.tabPage6.ResumeLayout(false);
			this.tabPage6.PerformLayout();
			this.tabAsiPage.ResumeLayout(false);
			this.tabAsiTabs.ResumeLayout(false);
			this.tabAsiPriceAvailability.ResumeLayout(false);
			this.tabAsiPriceAvailability.PerformLayout();
			this.tabBlueStar.ResumeLayout(false);
			this.tabBlueStarTabs.ResumeLayout(false);
			this.tabBlueStarPriceAvail.ResumeLayout(false);
			this.tabBlueStarPriceAvail.PerformLayout();
			this.tabBlueStarPlaceOrder.ResumeLayout(false);
			this.tabBlueStarPlaceOrder.PerformLayout();
			this.tabBlueStarOrderUpdates.ResumeLayout(false);
			this.tabBlueStarOrderUpdates.PerformLayout();
			this.tabDAndH.ResumeLayout(false);
			this.tabDAndHTabs.ResumeLayout(false);
			this.tabDAndHPriceAvail.ResumeLayout(false);
			this.tabDAndHPriceAvail.PerformLayout();
			this.tabDAndHCategory.ResumeLayout(false);
			this.tabDAndHCategory.PerformLayout();
			this.tabDouglasStewart.ResumeLayout(false);
			this.tabDouglasStewartTabs.ResumeLayout(false);
			this.tabDouglasStewartPriceAvail.ResumeLayout(false);
			this.tabDouglasStewartPriceAvail.PerformLayout();
			this.tabEssendant.ResumeLayout(false);
			this.tabEssendantTabs.ResumeLayout(false);
			this.tabEssendantPlaceOrder.ResumeLayout(false);
			this.tabEssendantPlaceOrder.PerformLayout();
			this.tabEssendantPriceAvail.ResumeLayout(false);
			this.tabEssendantPriceAvail.PerformLayout();
			this.tabEssendantOrderUpdate.ResumeLayout(false);
			this.tabEssendantOrderUpdate.PerformLayout();
			this.tabIngramMicroTabs.ResumeLayout(false);
			this.tabVendorIngramMicroTabs.ResumeLayout(false);
			this.tabIngramMicroPrice.ResumeLayout(false);
			this.tabIngramMicroPrice.PerformLayout();
			this.tabIngramMicroCatAvail.ResumeLayout(false);
			this.tabIngramMicroCatAvail.PerformLayout();
			this.tabIngramMicroQtyAvail.ResumeLayout(false);
			this.tabIngramMicroQtyAvail.PerformLayout();
			this.tabKeystone.ResumeLayout(false);
			this.tabKeystoneCTRL.ResumeLayout(false);
			this.tabKeystonePriceAvail.ResumeLayout(false);
			this.tabKeystonePriceAvail.PerformLayout();
			this.tabNewWave.ResumeLayout(false);
			this.tabNewWaveTabs.ResumeLayout(false);
			this.tabNewWavePriceAvail.ResumeLayout(false);
			this.tabNewWavePriceAvail.PerformLayout();
			this.tabNotions.ResumeLayout(false);
			this.tabMyersCTRL.ResumeLayout(false);
			this.tabNotionsProduct.ResumeLayout(false);
			this.tabNotionsProduct.PerformLayout();
			this.tabNotionsPriceAvail.ResumeLayout(false);
			this.tabNotionsPriceAvail.PerformLayout();
			this.tabNotionsPlaceOrder.ResumeLayout(false);
			this.tabNotionsPlaceOrder.PerformLayout();
			this.tabNotionsOrderUpdates.ResumeLayout(false);
			this.tabNotionsOrderUpdates.PerformLayout();
			this.tabNotionsInvoices.ResumeLayout(false);
			this.tabNotionsInvoices.PerformLayout();
			this.tabScanSource.ResumeLayout(false);
			this.tabScanSourceCTRL.ResumeLayout(false);
			this.tabScanSourcePriceAvailFeed.ResumeLayout(false);
			this.tabScanSourcePriceAvailFeed.PerformLayout();
			this.tabSpRichards.ResumeLayout(false);
			this.tabSpRichardsTabs.ResumeLayout(false);
			this.tabSpRichardsAvail.ResumeLayout(false);
			this.tabSpRichardsAvail.PerformLayout();
			this.tabSpRichardsPlaceOrder.ResumeLayout(false);
			this.tabSpRichardsPlaceOrder.PerformLayout();
			this.tabSpRichardsOrderUpdates.ResumeLayout(false);
			this.tabSpRichardsOrderUpdates.PerformLayout();
			this.tabSpRichardsPrice.ResumeLayout(false);
			this.tabSpRichardsPrice.PerformLayout();
			this.tabSSI.ResumeLayout(false);
			this.tabSSITabs.ResumeLayout(false);
			this.tabSSIProduct.ResumeLayout(false);
			this.tabSSIProduct.PerformLayout();
			this.tabSSIAvailability.ResumeLayout(false);
			this.tabSSIAvailability.PerformLayout();
			this.tabSSIPrice.ResumeLayout(false);
			this.tabSSIPrice.PerformLayout();
			this.tabSSIPlaceOrder.ResumeLayout(false);
			this.tabSSIPlaceOrder.PerformLayout();
			this.tabSSIOrderUpdates.ResumeLayout(false);
			this.tabSSIOrderUpdates.PerformLayout();
			this.tabInvoice.ResumeLayout(false);
			this.tabInvoice.PerformLayout();
			this.tabSunriseTabs.ResumeLayout(false);
			this.tabSunrisePriceAvail.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabSuppliesNetwork.ResumeLayout(false);
			this.tabSuppliesNetworkPriceAvail.ResumeLayout(false);
			this.tabPage8.ResumeLayout(false);
			this.tabPage8.PerformLayout();
			this.tabSynnexTabs.ResumeLayout(false);
			this.tabControl3.ResumeLayout(false);
			this.tabSynnexPriceAvailFeed.ResumeLayout(false);
			this.tabSynnexPriceAvailFeed.PerformLayout();
			this.tabSynnexCat.ResumeLayout(false);
			this.tabSynnexCat.PerformLayout();
			this.tabSynnexInventory.ResumeLayout(false);
			this.tabSynnexInventory.PerformLayout();
			this.tabTechData.ResumeLayout(false);
			this.tabTechDataTabs.ResumeLayout(false);
			this.tabTechDataProduct.ResumeLayout(false);
			this.tabTechDataProduct.PerformLayout();
			this.tabTechDataAvailability.ResumeLayout(false);
			this.tabTechDataAvailability.PerformLayout();
			this.tabTechDataPrice.ResumeLayout(false);
			this.tabTechDataPrice.PerformLayout();
			this.tabTestFreaks.ResumeLayout(false);
			this.tabTestFreaksTabs.ResumeLayout(false);
			this.tabTestFreaksRatingFeed.ResumeLayout(false);
			this.tabTestFreaksRatingFeed.PerformLayout();
			this.tabTestFreaksReviewExport.ResumeLayout(false);
			this.tabTestFreaksReviewExport.PerformLayout();
			this.tabTransamerican.ResumeLayout(false);
			this.tabTransamericanCTRL.ResumeLayout(false);
			this.tabTransamericanProductFeed.ResumeLayout(false);
			this.tabTransamericanProductFeed.PerformLayout();
			this.tabTransamericanAvail.ResumeLayout(false);
			this.tabTransamericanAvail.PerformLayout();
			this.tabTransamericanDimesionsFeed.ResumeLayout(false);
			this.tabTransamericanDimesionsFeed.PerformLayout();
			this.tabWynit.ResumeLayout(false);
			this.tabWynitTabs.ResumeLayout(false);
			this.tabWynitPriceAvail.ResumeLayout(false);
			this.tabWynitPriceAvail.PerformLayout();
			this.tabWynitPlaceOrder.ResumeLayout(false);
			this.tabWynitPlaceOrder.PerformLayout();
			this.tabWynitOrderUpdates.ResumeLayout(false);
			this.tabWynitOrderUpdates.PerformLayout();
			this.tabCalvino.ResumeLayout(false);
			this.tabCalvinoCtrl.ResumeLayout(false);
			this.tabCalvinoProductFeed.ResumeLayout(false);
			this.tabCalvinoProductFeed.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.tabPage4.ResumeLayout(false);
			this.tabPage4.PerformLayout();
			this.tabPage7.ResumeLayout(false);
			this.tabPage7.PerformLayout();
			this.tabProcessor.ResumeLayout(false);
			this.tabSyteFen.ResumeLayout(false);
			this.tabSyteFenTabs.ResumeLayout(false);
			this.tabEcommOrderTests.ResumeLayout(false);
			this.tabEcommOrderTests.PerformLayout();
			this.tabVendorOrderUpdates.ResumeLayout(false);
			this.tabVendorOrderUpdates.PerformLayout();
			this.tabVendorTrackingUpdates.ResumeLayout(false);
			this.tabVendorTrackingUpdates.PerformLayout();
			this.tabProductCarrierShipWeightUpdate.ResumeLayout(false);
			this.tabProductCarrierShipWeightUpdate.PerformLayout();
			this.tabFileUploadProcessorUpdates.ResumeLayout(false);
			this.tabFileUploadProcessorUpdates.PerformLayout();
			this.tabAutomaticOrderProcessor.ResumeLayout(false);
			this.tabAutomaticOrderProcessor.PerformLayout();
			this.tabProductProcessor.ResumeLayout(false);
			this.tabProductProcessor.PerformLayout();
			this.tabCALVINOEmailProcessor.ResumeLayout(false);
			this.tabCALVINOEmailProcessor.PerformLayout();
			this.tabReturnsProcessor.ResumeLayout(false);
			this.tabReturnsProcessor.PerformLayout();
			this.tabZendeskTicketUpdates.ResumeLayout(false);
			this.tabZendeskTicketUpdates.PerformLayout();
			this.tabVendorProcessor.ResumeLayout(false);
			this.tabMarketplaceProcessor.ResumeLayout(false);
			this.tabSalesforceIntegration.ResumeLayout(false);
			this.tabSalesforceIntegration.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
