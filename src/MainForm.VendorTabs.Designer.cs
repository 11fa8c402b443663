namespace SyteFen
{
    public partial class MainForm
    {

        private void InitializeComponentPart3()
        {
            this.txtACDPriceAvail.TabIndex = 14;
            // 
            // tabACDPlaceOrder
            // 
            this.tabACDPlaceOrder.Controls.Add(this.txtACDPlaceOrder);
            this.tabACDPlaceOrder.Location = new System.Drawing.Point(4, 29);
            this.tabACDPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabACDPlaceOrder.Name = "tabACDPlaceOrder";
            this.tabACDPlaceOrder.Size = new System.Drawing.Size(1040, 456);
            this.tabACDPlaceOrder.TabIndex = 3;
            this.tabACDPlaceOrder.Text = "Place Order";
            this.tabACDPlaceOrder.UseVisualStyleBackColor = true;
            // 
            // txtACDPlaceOrder
            // 
            this.txtACDPlaceOrder.Location = new System.Drawing.Point(9, 9);
            this.txtACDPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtACDPlaceOrder.Multiline = true;
            this.txtACDPlaceOrder.Name = "txtACDPlaceOrder";
            this.txtACDPlaceOrder.ReadOnly = true;
            this.txtACDPlaceOrder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtACDPlaceOrder.Size = new System.Drawing.Size(1016, 429);
            this.txtACDPlaceOrder.TabIndex = 15;
            // 
            // tabACDOrderUpdates
            // 
            this.tabACDOrderUpdates.Controls.Add(this.txtACDOrderUpdates);
            this.tabACDOrderUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabACDOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabACDOrderUpdates.Name = "tabACDOrderUpdates";
            this.tabACDOrderUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabACDOrderUpdates.TabIndex = 4;
            this.tabACDOrderUpdates.Text = "Order Updates";
            this.tabACDOrderUpdates.UseVisualStyleBackColor = true;
            // 
            // txtACDOrderUpdates
            // 
            this.txtACDOrderUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtACDOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtACDOrderUpdates.Multiline = true;
            this.txtACDOrderUpdates.Name = "txtACDOrderUpdates";
            this.txtACDOrderUpdates.ReadOnly = true;
            this.txtACDOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtACDOrderUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtACDOrderUpdates.TabIndex = 16;
            // 
            // tabAbritech
            // 
            this.tabAbritech.Controls.Add(this.tabAbritechPriceAvail);
            this.tabAbritech.Location = new System.Drawing.Point(4, 79);
            this.tabAbritech.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabAbritech.Name = "tabAbritech";
            this.tabAbritech.Size = new System.Drawing.Size(1062, 475);
            this.tabAbritech.TabIndex = 12;
            this.tabAbritech.Text = "Arbitech";
            this.tabAbritech.UseVisualStyleBackColor = true;
            // 
            // tabAbritechPriceAvail
            // 
            this.tabAbritechPriceAvail.Controls.Add(this.tabPage6);
            this.tabAbritechPriceAvail.Location = new System.Drawing.Point(4, 2);
            this.tabAbritechPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabAbritechPriceAvail.Name = "tabAbritechPriceAvail";
            this.tabAbritechPriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tabAbritechPriceAvail.SelectedIndex = 0;
            this.tabAbritechPriceAvail.Size = new System.Drawing.Size(1048, 485);
            this.tabAbritechPriceAvail.TabIndex = 18;
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.txtArbitechPriceAvail);
            this.tabPage6.Location = new System.Drawing.Point(4, 29);
            this.tabPage6.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(1040, 452);
            this.tabPage6.TabIndex = 2;
            this.tabPage6.Text = "Price Availability";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // txtArbitechPriceAvail
            // 
            this.txtArbitechPriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtArbitechPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtArbitechPriceAvail.Multiline = true;
            this.txtArbitechPriceAvail.Name = "txtArbitechPriceAvail";
            this.txtArbitechPriceAvail.ReadOnly = true;
            this.txtArbitechPriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtArbitechPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtArbitechPriceAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtArbitechPriceAvail.TabIndex = 14;
            // 
            // tabAsiPage
            // 
            this.tabAsiPage.Controls.Add(this.tabAsiTabs);
            this.tabAsiPage.Location = new System.Drawing.Point(4, 79);
            this.tabAsiPage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabAsiPage.Name = "tabAsiPage";
            this.tabAsiPage.Size = new System.Drawing.Size(1062, 475);
            this.tabAsiPage.TabIndex = 4;
            this.tabAsiPage.Text = "ASI";
            this.tabAsiPage.UseVisualStyleBackColor = true;
            // 
            // tabAsiTabs
            // 
            this.tabAsiTabs.Controls.Add(this.tabAsiPriceAvailability);
            this.tabAsiTabs.Location = new System.Drawing.Point(4, 8);
            this.tabAsiTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabAsiTabs.Name = "tabAsiTabs";
            this.tabAsiTabs.SelectedIndex = 0;
            this.tabAsiTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabAsiTabs.TabIndex = 15;
            // 
            // tabAsiPriceAvailability
            // 
            this.tabAsiPriceAvailability.Controls.Add(this.txtAsiPriceAvailbilityFeed);
            this.tabAsiPriceAvailability.Location = new System.Drawing.Point(4, 29);
            this.tabAsiPriceAvailability.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabAsiPriceAvailability.Name = "tabAsiPriceAvailability";
            this.tabAsiPriceAvailability.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabAsiPriceAvailability.Size = new System.Drawing.Size(1040, 456);
            this.tabAsiPriceAvailability.TabIndex = 0;
            this.tabAsiPriceAvailability.Text = "Price Availablity";
            this.tabAsiPriceAvailability.UseVisualStyleBackColor = true;
            // 
            // txtAsiPriceAvailbilityFeed
            // 
            this.txtAsiPriceAvailbilityFeed.Location = new System.Drawing.Point(9, 9);
            this.txtAsiPriceAvailbilityFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtAsiPriceAvailbilityFeed.Multiline = true;
            this.txtAsiPriceAvailbilityFeed.Name = "txtAsiPriceAvailbilityFeed";
            this.txtAsiPriceAvailbilityFeed.ReadOnly = true;
            this.txtAsiPriceAvailbilityFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtAsiPriceAvailbilityFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtAsiPriceAvailbilityFeed.TabIndex = 13;
            // 
            // tabBlueStar
            // 
            this.tabBlueStar.Controls.Add(this.tabBlueStarTabs);
            this.tabBlueStar.Location = new System.Drawing.Point(4, 79);
            this.tabBlueStar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabBlueStar.Name = "tabBlueStar";
            this.tabBlueStar.Size = new System.Drawing.Size(1062, 475);
            this.tabBlueStar.TabIndex = 13;
            this.tabBlueStar.Text = "BlueStar";
            this.tabBlueStar.UseVisualStyleBackColor = true;
            // 
            // tabBlueStarTabs
            // 
            this.tabBlueStarTabs.Controls.Add(this.tabBlueStarPriceAvail);
            this.tabBlueStarTabs.Controls.Add(this.tabBlueStarPlaceOrder);
            this.tabBlueStarTabs.Controls.Add(this.tabBlueStarOrderUpdates);
            this.tabBlueStarTabs.Location = new System.Drawing.Point(4, 0);
            this.tabBlueStarTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabBlueStarTabs.Name = "tabBlueStarTabs";
            this.tabBlueStarTabs.SelectedIndex = 0;
            this.tabBlueStarTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabBlueStarTabs.TabIndex = 16;
            // 
            // tabBlueStarPriceAvail
            // 
            this.tabBlueStarPriceAvail.Controls.Add(this.txtBlueStarPriceAvailability);
            this.tabBlueStarPriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabBlueStarPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabBlueStarPriceAvail.Name = "tabBlueStarPriceAvail";
            this.tabBlueStarPriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabBlueStarPriceAvail.TabIndex = 2;
            this.tabBlueStarPriceAvail.Text = "Price Availability";
            this.tabBlueStarPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtBlueStarPriceAvailability
            // 
            this.txtBlueStarPriceAvailability.Location = new System.Drawing.Point(9, 9);
            this.txtBlueStarPriceAvailability.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtBlueStarPriceAvailability.Multiline = true;
            this.txtBlueStarPriceAvailability.Name = "txtBlueStarPriceAvailability";
            this.txtBlueStarPriceAvailability.ReadOnly = true;
            this.txtBlueStarPriceAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBlueStarPriceAvailability.Size = new System.Drawing.Size(1016, 429);
            this.txtBlueStarPriceAvailability.TabIndex = 14;
            // 
            // tabBlueStarPlaceOrder
            // 
            this.tabBlueStarPlaceOrder.Controls.Add(this.txtBlueStarPlaceOrder);
            this.tabBlueStarPlaceOrder.Location = new System.Drawing.Point(4, 29);
            this.tabBlueStarPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabBlueStarPlaceOrder.Name = "tabBlueStarPlaceOrder";
            this.tabBlueStarPlaceOrder.Size = new System.Drawing.Size(1040, 456);
            this.tabBlueStarPlaceOrder.TabIndex = 3;
            this.tabBlueStarPlaceOrder.Text = "Place Order";
            this.tabBlueStarPlaceOrder.UseVisualStyleBackColor = true;
            // 
            // txtBlueStarPlaceOrder
            // 
            this.txtBlueStarPlaceOrder.Location = new System.Drawing.Point(9, 9);
            this.txtBlueStarPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtBlueStarPlaceOrder.Multiline = true;
            this.txtBlueStarPlaceOrder.Name = "txtBlueStarPlaceOrder";
            this.txtBlueStarPlaceOrder.ReadOnly = true;
            this.txtBlueStarPlaceOrder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBlueStarPlaceOrder.Size = new System.Drawing.Size(1016, 429);
            this.txtBlueStarPlaceOrder.TabIndex = 15;
            // 
            // tabBlueStarOrderUpdates
            // 
            this.tabBlueStarOrderUpdates.Controls.Add(this.txtBlueStarOrderUpdates);
            this.tabBlueStarOrderUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabBlueStarOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabBlueStarOrderUpdates.Name = "tabBlueStarOrderUpdates";
            this.tabBlueStarOrderUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabBlueStarOrderUpdates.TabIndex = 4;
            this.tabBlueStarOrderUpdates.Text = "Order Updates";
            this.tabBlueStarOrderUpdates.UseVisualStyleBackColor = true;
            // 
            // txtBlueStarOrderUpdates
            // 
            this.txtBlueStarOrderUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtBlueStarOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtBlueStarOrderUpdates.Multiline = true;
            this.txtBlueStarOrderUpdates.Name = "txtBlueStarOrderUpdates";
            this.txtBlueStarOrderUpdates.ReadOnly = true;
            this.txtBlueStarOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBlueStarOrderUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtBlueStarOrderUpdates.TabIndex = 16;
            // 
            // tabDAndH
            // 
            this.tabDAndH.Controls.Add(this.tabDAndHTabs);
            this.tabDAndH.Location = new System.Drawing.Point(4, 79);
            this.tabDAndH.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDAndH.Name = "tabDAndH";
            this.tabDAndH.Size = new System.Drawing.Size(1062, 475);
            this.tabDAndH.TabIndex = 15;
            this.tabDAndH.Text = "D & H";
            this.tabDAndH.UseVisualStyleBackColor = true;
            // 
            // tabDAndHTabs
            // 
            this.tabDAndHTabs.Controls.Add(this.tabDAndHPriceAvail);
            this.tabDAndHTabs.Controls.Add(this.tabDAndHCategory);
            this.tabDAndHTabs.Location = new System.Drawing.Point(4, 0);
            this.tabDAndHTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDAndHTabs.Name = "tabDAndHTabs";
            this.tabDAndHTabs.SelectedIndex = 0;
            this.tabDAndHTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabDAndHTabs.TabIndex = 16;
            // 
            // tabDAndHPriceAvail
            // 
            this.tabDAndHPriceAvail.Controls.Add(this.txtDAndHPriceAvailFeed);
            this.tabDAndHPriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabDAndHPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDAndHPriceAvail.Name = "tabDAndHPriceAvail";
            this.tabDAndHPriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabDAndHPriceAvail.TabIndex = 2;
            this.tabDAndHPriceAvail.Text = "Price Availability";
            this.tabDAndHPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtDAndHPriceAvailFeed
            // 
            this.txtDAndHPriceAvailFeed.Location = new System.Drawing.Point(9, 9);
            this.txtDAndHPriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtDAndHPriceAvailFeed.Multiline = true;
            this.txtDAndHPriceAvailFeed.Name = "txtDAndHPriceAvailFeed";
            this.txtDAndHPriceAvailFeed.ReadOnly = true;
            this.txtDAndHPriceAvailFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDAndHPriceAvailFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtDAndHPriceAvailFeed.TabIndex = 14;
            // 
            // tabDAndHCategory
            // 
            this.tabDAndHCategory.Controls.Add(this.txtDAndHCat);
            this.tabDAndHCategory.Location = new System.Drawing.Point(4, 29);
            this.tabDAndHCategory.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDAndHCategory.Name = "tabDAndHCategory";
            this.tabDAndHCategory.Size = new System.Drawing.Size(1040, 456);
            this.tabDAndHCategory.TabIndex = 3;
            this.tabDAndHCategory.Text = "Category Feed";
            this.tabDAndHCategory.UseVisualStyleBackColor = true;
            // 
            // txtDAndHCat
            // 
            this.txtDAndHCat.Location = new System.Drawing.Point(9, 9);
            this.txtDAndHCat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtDAndHCat.Multiline = true;
            this.txtDAndHCat.Name = "txtDAndHCat";
            this.txtDAndHCat.ReadOnly = true;
            this.txtDAndHCat.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDAndHCat.Size = new System.Drawing.Size(1016, 429);
            this.txtDAndHCat.TabIndex = 15;
            // 
            // tabDouglasStewart
            // 
            this.tabDouglasStewart.Controls.Add(this.tabDouglasStewartTabs);
            this.tabDouglasStewart.Location = new System.Drawing.Point(4, 79);
            this.tabDouglasStewart.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDouglasStewart.Name = "tabDouglasStewart";
            this.tabDouglasStewart.Size = new System.Drawing.Size(1062, 475);
            this.tabDouglasStewart.TabIndex = 10;
            this.tabDouglasStewart.Text = "DouglasStewart";
            this.tabDouglasStewart.UseVisualStyleBackColor = true;
            // 
            // tabDouglasStewartTabs
            // 
            this.tabDouglasStewartTabs.Controls.Add(this.tabDouglasStewartPriceAvail);
            this.tabDouglasStewartTabs.Location = new System.Drawing.Point(4, 8);
            this.tabDouglasStewartTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDouglasStewartTabs.Name = "tabDouglasStewartTabs";
            this.tabDouglasStewartTabs.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tabDouglasStewartTabs.SelectedIndex = 0;
            this.tabDouglasStewartTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabDouglasStewartTabs.TabIndex = 17;
            // 
            // tabDouglasStewartPriceAvail
            // 
            this.tabDouglasStewartPriceAvail.Controls.Add(this.txtDouglasStewartPriceAvail);
            this.tabDouglasStewartPriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabDouglasStewartPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabDouglasStewartPriceAvail.Name = "tabDouglasStewartPriceAvail";
            this.tabDouglasStewartPriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabDouglasStewartPriceAvail.TabIndex = 2;
            this.tabDouglasStewartPriceAvail.Text = "Price Availability";
            this.tabDouglasStewartPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtDouglasStewartPriceAvail
            // 
            this.txtDouglasStewartPriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtDouglasStewartPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtDouglasStewartPriceAvail.Multiline = true;
            this.txtDouglasStewartPriceAvail.Name = "txtDouglasStewartPriceAvail";
            this.txtDouglasStewartPriceAvail.ReadOnly = true;
            this.txtDouglasStewartPriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtDouglasStewartPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDouglasStewartPriceAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtDouglasStewartPriceAvail.TabIndex = 14;
            // 
            // tabEssendant
            // 
            this.tabEssendant.Controls.Add(this.tabEssendantTabs);
            this.tabEssendant.Location = new System.Drawing.Point(4, 79);
            this.tabEssendant.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEssendant.Name = "tabEssendant";
            this.tabEssendant.Size = new System.Drawing.Size(1062, 475);
            this.tabEssendant.TabIndex = 5;
            this.tabEssendant.Text = "Essendant";
            this.tabEssendant.UseVisualStyleBackColor = true;
            // 
            // tabEssendantTabs
            // 
            this.tabEssendantTabs.Controls.Add(this.tabEssendantPlaceOrder);
            this.tabEssendantTabs.Controls.Add(this.tabEssendantPriceAvail);
            this.tabEssendantTabs.Controls.Add(this.tabEssendantOrderUpdate);
            this.tabEssendantTabs.Location = new System.Drawing.Point(4, 8);
            this.tabEssendantTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEssendantTabs.Name = "tabEssendantTabs";
            this.tabEssendantTabs.SelectedIndex = 0;
            this.tabEssendantTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabEssendantTabs.TabIndex = 15;
            // 
            // tabEssendantPlaceOrder
            // 
            this.tabEssendantPlaceOrder.Controls.Add(this.txtEssendantOrderPlacement);
            this.tabEssendantPlaceOrder.Location = new System.Drawing.Point(4, 29);
            this.tabEssendantPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEssendantPlaceOrder.Name = "tabEssendantPlaceOrder";
            this.tabEssendantPlaceOrder.Size = new System.Drawing.Size(1040, 456);
            this.tabEssendantPlaceOrder.TabIndex = 4;
            this.tabEssendantPlaceOrder.Text = "Place Orders";
            this.tabEssendantPlaceOrder.UseVisualStyleBackColor = true;
            // 
            // txtEssendantOrderPlacement
            // 
            this.txtEssendantOrderPlacement.Location = new System.Drawing.Point(9, 9);
            this.txtEssendantOrderPlacement.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtEssendantOrderPlacement.Multiline = true;
            this.txtEssendantOrderPlacement.Name = "txtEssendantOrderPlacement";
            this.txtEssendantOrderPlacement.ReadOnly = true;
            this.txtEssendantOrderPlacement.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEssendantOrderPlacement.Size = new System.Drawing.Size(1016, 429);
            this.txtEssendantOrderPlacement.TabIndex = 16;
            // 
            // tabEssendantPriceAvail
            // 
            this.tabEssendantPriceAvail.Controls.Add(this.txtEssendantPriceAvail);
            this.tabEssendantPriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabEssendantPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEssendantPriceAvail.Name = "tabEssendantPriceAvail";
            this.tabEssendantPriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabEssendantPriceAvail.TabIndex = 2;
            this.tabEssendantPriceAvail.Text = "Price Availability";
            this.tabEssendantPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtEssendantPriceAvail
            // 
            this.txtEssendantPriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtEssendantPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtEssendantPriceAvail.Multiline = true;
            this.txtEssendantPriceAvail.Name = "txtEssendantPriceAvail";
            this.txtEssendantPriceAvail.ReadOnly = true;
            this.txtEssendantPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEssendantPriceAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtEssendantPriceAvail.TabIndex = 14;
            // 
            // tabEssendantOrderUpdate
            // 
            this.tabEssendantOrderUpdate.Controls.Add(this.txtEssendantUpdateOrders);
            this.tabEssendantOrderUpdate.Location = new System.Drawing.Point(4, 29);
            this.tabEssendantOrderUpdate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabEssendantOrderUpdate.Name = "tabEssendantOrderUpdate";
            this.tabEssendantOrderUpdate.Size = new System.Drawing.Size(1040, 456);
            this.tabEssendantOrderUpdate.TabIndex = 3;
            this.tabEssendantOrderUpdate.Text = "Update Orders";
            this.tabEssendantOrderUpdate.UseVisualStyleBackColor = true;
            // 
            // txtEssendantUpdateOrders
            // 
            this.txtEssendantUpdateOrders.Location = new System.Drawing.Point(9, 9);
            this.txtEssendantUpdateOrders.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtEssendantUpdateOrders.Multiline = true;
            this.txtEssendantUpdateOrders.Name = "txtEssendantUpdateOrders";
            this.txtEssendantUpdateOrders.ReadOnly = true;
            this.txtEssendantUpdateOrders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEssendantUpdateOrders.Size = new System.Drawing.Size(1016, 429);
            this.txtEssendantUpdateOrders.TabIndex = 15;
            // 
            // tabIngramMicroTabs
            // 
            this.tabIngramMicroTabs.Controls.Add(this.tabVendorIngramMicroTabs);
            this.tabIngramMicroTabs.Location = new System.Drawing.Point(4, 79);
            this.tabIngramMicroTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabIngramMicroTabs.Name = "tabIngramMicroTabs";
            this.tabIngramMicroTabs.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabIngramMicroTabs.Size = new System.Drawing.Size(1062, 475);
            this.tabIngramMicroTabs.TabIndex = 0;
            this.tabIngramMicroTabs.Text = "IngramMicro";
            this.tabIngramMicroTabs.UseVisualStyleBackColor = true;
            // 
            // tabVendorIngramMicroTabs
            // 
            this.tabVendorIngramMicroTabs.Controls.Add(this.tabIngramMicroPrice);
            this.tabVendorIngramMicroTabs.Controls.Add(this.tabIngramMicroCatAvail);
            this.tabVendorIngramMicroTabs.Controls.Add(this.tabIngramMicroQtyAvail);
            this.tabVendorIngramMicroTabs.Location = new System.Drawing.Point(4, 6);
            this.tabVendorIngramMicroTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabVendorIngramMicroTabs.Name = "tabVendorIngramMicroTabs";
            this.tabVendorIngramMicroTabs.SelectedIndex = 0;
            this.tabVendorIngramMicroTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabVendorIngramMicroTabs.TabIndex = 15;
            // 
            // tabIngramMicroPrice
            // 
            this.tabIngramMicroPrice.Controls.Add(this.txtIngramProductPriceFeed);
            this.tabIngramMicroPrice.Location = new System.Drawing.Point(4, 29);
            this.tabIngramMicroPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabIngramMicroPrice.Name = "tabIngramMicroPrice";
            this.tabIngramMicroPrice.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabIngramMicroPrice.Size = new System.Drawing.Size(1040, 456);
            this.tabIngramMicroPrice.TabIndex = 1;
            this.tabIngramMicroPrice.Text = "Price Feed";
            this.tabIngramMicroPrice.UseVisualStyleBackColor = true;
            // 
            // txtIngramProductPriceFeed
            // 
            this.txtIngramProductPriceFeed.Location = new System.Drawing.Point(9, 9);
            this.txtIngramProductPriceFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtIngramProductPriceFeed.Multiline = true;
            this.txtIngramProductPriceFeed.Name = "txtIngramProductPriceFeed";
            this.txtIngramProductPriceFeed.ReadOnly = true;
            this.txtIngramProductPriceFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtIngramProductPriceFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtIngramProductPriceFeed.TabIndex = 14;
            // 
            // tabIngramMicroCatAvail
            // 
            this.tabIngramMicroCatAvail.Controls.Add(this.txtIngramCategoryFeed);
            this.tabIngramMicroCatAvail.Location = new System.Drawing.Point(4, 29);
            this.tabIngramMicroCatAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabIngramMicroCatAvail.Name = "tabIngramMicroCatAvail";
            this.tabIngramMicroCatAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabIngramMicroCatAvail.TabIndex = 2;
            this.tabIngramMicroCatAvail.Text = "Product Category Update";
            this.tabIngramMicroCatAvail.UseVisualStyleBackColor = true;
            // 
            // txtIngramCategoryFeed
            // 
            this.txtIngramCategoryFeed.Location = new System.Drawing.Point(9, 9);
            this.txtIngramCategoryFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtIngramCategoryFeed.Multiline = true;
            this.txtIngramCategoryFeed.Name = "txtIngramCategoryFeed";
            this.txtIngramCategoryFeed.ReadOnly = true;
            this.txtIngramCategoryFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtIngramCategoryFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtIngramCategoryFeed.TabIndex = 14;
            // 
            // tabIngramMicroQtyAvail
            // 
            this.tabIngramMicroQtyAvail.Controls.Add(this.txtIngramQtyFeed);
            this.tabIngramMicroQtyAvail.Location = new System.Drawing.Point(4, 29);
            this.tabIngramMicroQtyAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabIngramMicroQtyAvail.Name = "tabIngramMicroQtyAvail";
            this.tabIngramMicroQtyAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabIngramMicroQtyAvail.TabIndex = 3;
            this.tabIngramMicroQtyAvail.Text = "Availability";
            this.tabIngramMicroQtyAvail.UseVisualStyleBackColor = true;
            // 
            // txtIngramQtyFeed
            // 
            this.txtIngramQtyFeed.Location = new System.Drawing.Point(9, 9);
            this.txtIngramQtyFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtIngramQtyFeed.Multiline = true;
            this.txtIngramQtyFeed.Name = "txtIngramQtyFeed";
            this.txtIngramQtyFeed.ReadOnly = true;
            this.txtIngramQtyFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtIngramQtyFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtIngramQtyFeed.TabIndex = 15;
            // 
            // tabKeystone
            // 
            this.tabKeystone.Controls.Add(this.tabKeystoneCTRL);
            this.tabKeystone.Location = new System.Drawing.Point(4, 79);
            this.tabKeystone.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabKeystone.Name = "tabKeystone";
            this.tabKeystone.Size = new System.Drawing.Size(1062, 475);
            this.tabKeystone.TabIndex = 17;
            this.tabKeystone.Text = "Keystone";
            this.tabKeystone.UseVisualStyleBackColor = true;
            // 
            // tabKeystoneCTRL
            // 
            this.tabKeystoneCTRL.Controls.Add(this.tabKeystonePriceAvail);
            this.tabKeystoneCTRL.Location = new System.Drawing.Point(4, 0);
            this.tabKeystoneCTRL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabKeystoneCTRL.Name = "tabKeystoneCTRL";
            this.tabKeystoneCTRL.SelectedIndex = 0;
            this.tabKeystoneCTRL.Size = new System.Drawing.Size(1048, 489);
            this.tabKeystoneCTRL.TabIndex = 16;
            // 
            // tabKeystonePriceAvail
            // 
            this.tabKeystonePriceAvail.Controls.Add(this.txtKeystonePriceAvailFeed);
            this.tabKeystonePriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabKeystonePriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabKeystonePriceAvail.Name = "tabKeystonePriceAvail";
            this.tabKeystonePriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabKeystonePriceAvail.TabIndex = 2;
            this.tabKeystonePriceAvail.Text = "Price Availability";
            this.tabKeystonePriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtKeystonePriceAvailFeed
            // 
            this.txtKeystonePriceAvailFeed.Location = new System.Drawing.Point(9, 9);
            this.txtKeystonePriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtKeystonePriceAvailFeed.Multiline = true;
            this.txtKeystonePriceAvailFeed.Name = "txtKeystonePriceAvailFeed";
            this.txtKeystonePriceAvailFeed.ReadOnly = true;
            this.txtKeystonePriceAvailFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtKeystonePriceAvailFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtKeystonePriceAvailFeed.TabIndex = 14;
            // 
            // tabNewWave
            // 
            this.tabNewWave.Controls.Add(this.tabNewWaveTabs);
            this.tabNewWave.Location = new System.Drawing.Point(4, 79);
            this.tabNewWave.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNewWave.Name = "tabNewWave";
            this.tabNewWave.Size = new System.Drawing.Size(1062, 475);
            this.tabNewWave.TabIndex = 9;
            this.tabNewWave.Text = "NewWave";
            this.tabNewWave.UseVisualStyleBackColor = true;
            // 
            // tabNewWaveTabs
            // 
            this.tabNewWaveTabs.Controls.Add(this.tabNewWavePriceAvail);
            this.tabNewWaveTabs.Location = new System.Drawing.Point(4, 8);
            this.tabNewWaveTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNewWaveTabs.Name = "tabNewWaveTabs";
            this.tabNewWaveTabs.SelectedIndex = 0;
            this.tabNewWaveTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabNewWaveTabs.TabIndex = 16;
            // 
            // tabNewWavePriceAvail
            // 
            this.tabNewWavePriceAvail.Controls.Add(this.txtNewWavePriceAvail);
            this.tabNewWavePriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabNewWavePriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNewWavePriceAvail.Name = "tabNewWavePriceAvail";
            this.tabNewWavePriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabNewWavePriceAvail.TabIndex = 2;
            this.tabNewWavePriceAvail.Text = "Price Availability";
            this.tabNewWavePriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtNewWavePriceAvail
            // 
            this.txtNewWavePriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtNewWavePriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNewWavePriceAvail.Multiline = true;
            this.txtNewWavePriceAvail.Name = "txtNewWavePriceAvail";
            this.txtNewWavePriceAvail.ReadOnly = true;
            this.txtNewWavePriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNewWavePriceAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtNewWavePriceAvail.TabIndex = 14;
            // 
            // tabNotions
            // 
            this.tabNotions.Controls.Add(this.tabMyersCTRL);
            this.tabNotions.Location = new System.Drawing.Point(4, 79);
            this.tabNotions.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNotions.Name = "tabNotions";
            this.tabNotions.Size = new System.Drawing.Size(1062, 475);
            this.tabNotions.TabIndex = 16;
            this.tabNotions.Text = "Notions";
            this.tabNotions.UseVisualStyleBackColor = true;
            // 
            // tabMyersCTRL
            // 
            this.tabMyersCTRL.Controls.Add(this.tabNotionsProduct);
            this.tabMyersCTRL.Controls.Add(this.tabNotionsPriceAvail);
            this.tabMyersCTRL.Controls.Add(this.tabNotionsPlaceOrder);
            this.tabMyersCTRL.Controls.Add(this.tabNotionsOrderUpdates);
            this.tabMyersCTRL.Controls.Add(this.tabNotionsInvoices);
            this.tabMyersCTRL.Location = new System.Drawing.Point(4, 0);
            this.tabMyersCTRL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabMyersCTRL.Name = "tabMyersCTRL";
            this.tabMyersCTRL.SelectedIndex = 0;
            this.tabMyersCTRL.Size = new System.Drawing.Size(1048, 489);
            this.tabMyersCTRL.TabIndex = 17;
            // 
            // tabNotionsProduct
            // 
            this.tabNotionsProduct.Controls.Add(this.txtNotionsProductFeed);
            this.tabNotionsProduct.Location = new System.Drawing.Point(4, 29);
            this.tabNotionsProduct.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNotionsProduct.Name = "tabNotionsProduct";
            this.tabNotionsProduct.Size = new System.Drawing.Size(1040, 456);
            this.tabNotionsProduct.TabIndex = 2;
            this.tabNotionsProduct.Text = "Product";
            this.tabNotionsProduct.UseVisualStyleBackColor = true;
            // 
            // txtNotionsProductFeed
            // 
            this.txtNotionsProductFeed.Location = new System.Drawing.Point(9, 9);
            this.txtNotionsProductFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNotionsProductFeed.Multiline = true;
            this.txtNotionsProductFeed.Name = "txtNotionsProductFeed";
            this.txtNotionsProductFeed.ReadOnly = true;
            this.txtNotionsProductFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNotionsProductFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtNotionsProductFeed.TabIndex = 14;
            // 
            // tabNotionsPriceAvail
            // 
            this.tabNotionsPriceAvail.Controls.Add(this.txtNotionsPriceAvailFeed);
            this.tabNotionsPriceAvail.Location = new System.Drawing.Point(4, 29);
            this.tabNotionsPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNotionsPriceAvail.Name = "tabNotionsPriceAvail";
            this.tabNotionsPriceAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabNotionsPriceAvail.TabIndex = 3;
            this.tabNotionsPriceAvail.Text = "Price Availablity";
            this.tabNotionsPriceAvail.UseVisualStyleBackColor = true;
            // 
            // txtNotionsPriceAvailFeed
            // 
            this.txtNotionsPriceAvailFeed.Location = new System.Drawing.Point(9, 9);
            this.txtNotionsPriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNotionsPriceAvailFeed.Multiline = true;
            this.txtNotionsPriceAvailFeed.Name = "txtNotionsPriceAvailFeed";
            this.txtNotionsPriceAvailFeed.ReadOnly = true;
            this.txtNotionsPriceAvailFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNotionsPriceAvailFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtNotionsPriceAvailFeed.TabIndex = 15;
            // 
            // tabNotionsPlaceOrder
            // 
            this.tabNotionsPlaceOrder.Controls.Add(this.txtNotionsPlaceOrder);
            this.tabNotionsPlaceOrder.Location = new System.Drawing.Point(4, 29);
            this.tabNotionsPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNotionsPlaceOrder.Name = "tabNotionsPlaceOrder";
            this.tabNotionsPlaceOrder.Size = new System.Drawing.Size(1040, 456);
            this.tabNotionsPlaceOrder.TabIndex = 4;
            this.tabNotionsPlaceOrder.Text = "Place Order";
            this.tabNotionsPlaceOrder.UseVisualStyleBackColor = true;
            // 
            // txtNotionsPlaceOrder
            // 
            this.txtNotionsPlaceOrder.Location = new System.Drawing.Point(9, 9);
            this.txtNotionsPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNotionsPlaceOrder.Multiline = true;
            this.txtNotionsPlaceOrder.Name = "txtNotionsPlaceOrder";
            this.txtNotionsPlaceOrder.ReadOnly = true;
            this.txtNotionsPlaceOrder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNotionsPlaceOrder.Size = new System.Drawing.Size(1016, 429);
            this.txtNotionsPlaceOrder.TabIndex = 16;
            // 
            // tabNotionsOrderUpdates
            // 
            this.tabNotionsOrderUpdates.Controls.Add(this.txtNotionsOrderUpdates);
            this.tabNotionsOrderUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabNotionsOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNotionsOrderUpdates.Name = "tabNotionsOrderUpdates";
            this.tabNotionsOrderUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabNotionsOrderUpdates.TabIndex = 5;
            this.tabNotionsOrderUpdates.Text = "Order Updates";
            this.tabNotionsOrderUpdates.UseVisualStyleBackColor = true;
            // 
            // txtNotionsOrderUpdates
            // 
            this.txtNotionsOrderUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtNotionsOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNotionsOrderUpdates.Multiline = true;
            this.txtNotionsOrderUpdates.Name = "txtNotionsOrderUpdates";
            this.txtNotionsOrderUpdates.ReadOnly = true;
            this.txtNotionsOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNotionsOrderUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtNotionsOrderUpdates.TabIndex = 17;
            // 
            // tabNotionsInvoices
            // 
            this.tabNotionsInvoices.Controls.Add(this.txtNotionsInvoices);
            this.tabNotionsInvoices.Location = new System.Drawing.Point(4, 29);
            this.tabNotionsInvoices.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabNotionsInvoices.Name = "tabNotionsInvoices";
            this.tabNotionsInvoices.Size = new System.Drawing.Size(1040, 456);
            this.tabNotionsInvoices.TabIndex = 6;
            this.tabNotionsInvoices.Text = "Invoices";
            this.tabNotionsInvoices.UseVisualStyleBackColor = true;
            // 
            // txtNotionsInvoices
            // 
            this.txtNotionsInvoices.Location = new System.Drawing.Point(9, 9);
            this.txtNotionsInvoices.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtNotionsInvoices.Multiline = true;
            this.txtNotionsInvoices.Name = "txtNotionsInvoices";
            this.txtNotionsInvoices.ReadOnly = true;
            this.txtNotionsInvoices.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNotionsInvoices.Size = new System.Drawing.Size(1016, 429);
            this.txtNotionsInvoices.TabIndex = 17;
            // 
            // tabScanSource
            // 
            this.tabScanSource.Controls.Add(this.tabScanSourceCTRL);
            this.tabScanSource.Location = new System.Drawing.Point(4, 79);
            this.tabScanSource.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabScanSource.Name = "tabScanSource";
            this.tabScanSource.Size = new System.Drawing.Size(1062, 475);
            this.tabScanSource.TabIndex = 19;
            this.tabScanSource.Text = "ScanSource";
            this.tabScanSource.UseVisualStyleBackColor = true;
            // 
            // tabScanSourceCTRL
            // 
            this.tabScanSourceCTRL.Controls.Add(this.tabScanSourcePriceAvailFeed);
            this.tabScanSourceCTRL.Location = new System.Drawing.Point(4, 0);
            this.tabScanSourceCTRL.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabScanSourceCTRL.Name = "tabScanSourceCTRL";
            this.tabScanSourceCTRL.SelectedIndex = 0;
            this.tabScanSourceCTRL.Size = new System.Drawing.Size(1048, 489);
            this.tabScanSourceCTRL.TabIndex = 17;
            // 
            // tabScanSourcePriceAvailFeed
            // 
            this.tabScanSourcePriceAvailFeed.Controls.Add(this.txtScanSourcePriceAvailFeed);
            this.tabScanSourcePriceAvailFeed.Location = new System.Drawing.Point(4, 29);
            this.tabScanSourcePriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabScanSourcePriceAvailFeed.Name = "tabScanSourcePriceAvailFeed";
            this.tabScanSourcePriceAvailFeed.Size = new System.Drawing.Size(1040, 456);
            this.tabScanSourcePriceAvailFeed.TabIndex = 2;
            this.tabScanSourcePriceAvailFeed.Text = "Price Availability";
            this.tabScanSourcePriceAvailFeed.UseVisualStyleBackColor = true;
            // 
            // txtScanSourcePriceAvailFeed
            // 
            this.txtScanSourcePriceAvailFeed.Location = new System.Drawing.Point(9, 9);
            this.txtScanSourcePriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtScanSourcePriceAvailFeed.Multiline = true;
            this.txtScanSourcePriceAvailFeed.Name = "txtScanSourcePriceAvailFeed";
            this.txtScanSourcePriceAvailFeed.ReadOnly = true;
            this.txtScanSourcePriceAvailFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtScanSourcePriceAvailFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtScanSourcePriceAvailFeed.TabIndex = 14;
            // 
            // tabSpRichards
            // 
            this.tabSpRichards.Controls.Add(this.tabSpRichardsTabs);
            this.tabSpRichards.Location = new System.Drawing.Point(4, 79);
            this.tabSpRichards.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichards.Name = "tabSpRichards";
            this.tabSpRichards.Size = new System.Drawing.Size(1062, 475);
            this.tabSpRichards.TabIndex = 7;
            this.tabSpRichards.Text = "SPRichards";
            this.tabSpRichards.UseVisualStyleBackColor = true;
            // 
            // tabSpRichardsTabs
            // 
            this.tabSpRichardsTabs.Controls.Add(this.tabSpRichardsAvail);
            this.tabSpRichardsTabs.Controls.Add(this.tabSpRichardsPlaceOrder);
            this.tabSpRichardsTabs.Controls.Add(this.tabSpRichardsOrderUpdates);
            this.tabSpRichardsTabs.Controls.Add(this.tabSpRichardsPrice);
            this.tabSpRichardsTabs.Location = new System.Drawing.Point(4, 11);
            this.tabSpRichardsTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsTabs.Name = "tabSpRichardsTabs";
            this.tabSpRichardsTabs.SelectedIndex = 0;
            this.tabSpRichardsTabs.Size = new System.Drawing.Size(1048, 489);
            this.tabSpRichardsTabs.TabIndex = 15;
            // 
            // tabSpRichardsAvail
            // 
            this.tabSpRichardsAvail.Controls.Add(this.txtSpRichardsAvail);
            this.tabSpRichardsAvail.Location = new System.Drawing.Point(4, 29);
            this.tabSpRichardsAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsAvail.Name = "tabSpRichardsAvail";
            this.tabSpRichardsAvail.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsAvail.Size = new System.Drawing.Size(1040, 456);
            this.tabSpRichardsAvail.TabIndex = 0;
            this.tabSpRichardsAvail.Text = "Availability Feed";
            this.tabSpRichardsAvail.UseVisualStyleBackColor = true;
            // 
            // txtSpRichardsAvail
            // 
            this.txtSpRichardsAvail.Location = new System.Drawing.Point(9, 9);
            this.txtSpRichardsAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSpRichardsAvail.Multiline = true;
            this.txtSpRichardsAvail.Name = "txtSpRichardsAvail";
            this.txtSpRichardsAvail.ReadOnly = true;
            this.txtSpRichardsAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSpRichardsAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtSpRichardsAvail.TabIndex = 13;
            // 
            // tabSpRichardsPlaceOrder
            // 
            this.tabSpRichardsPlaceOrder.Controls.Add(this.txtSpRichardsPlaceOrder);
            this.tabSpRichardsPlaceOrder.Location = new System.Drawing.Point(4, 29);
            this.tabSpRichardsPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsPlaceOrder.Name = "tabSpRichardsPlaceOrder";
            this.tabSpRichardsPlaceOrder.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsPlaceOrder.Size = new System.Drawing.Size(1040, 456);
            this.tabSpRichardsPlaceOrder.TabIndex = 1;
            this.tabSpRichardsPlaceOrder.Text = "Place Order";
            this.tabSpRichardsPlaceOrder.UseVisualStyleBackColor = true;
            // 
            // txtSpRichardsPlaceOrder
            // 
            this.txtSpRichardsPlaceOrder.Location = new System.Drawing.Point(9, 9);
            this.txtSpRichardsPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSpRichardsPlaceOrder.Multiline = true;
            this.txtSpRichardsPlaceOrder.Name = "txtSpRichardsPlaceOrder";
            this.txtSpRichardsPlaceOrder.ReadOnly = true;
            this.txtSpRichardsPlaceOrder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSpRichardsPlaceOrder.Size = new System.Drawing.Size(1016, 429);
            this.txtSpRichardsPlaceOrder.TabIndex = 14;
            // 
            // tabSpRichardsOrderUpdates
            // 
            this.tabSpRichardsOrderUpdates.Controls.Add(this.txtSpRichardsOrderUpdates);
            this.tabSpRichardsOrderUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabSpRichardsOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsOrderUpdates.Name = "tabSpRichardsOrderUpdates";
            this.tabSpRichardsOrderUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabSpRichardsOrderUpdates.TabIndex = 2;
            this.tabSpRichardsOrderUpdates.Text = "Order Updates";
            this.tabSpRichardsOrderUpdates.UseVisualStyleBackColor = true;
            // 
            // txtSpRichardsOrderUpdates
            // 
            this.txtSpRichardsOrderUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtSpRichardsOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSpRichardsOrderUpdates.Multiline = true;
            this.txtSpRichardsOrderUpdates.Name = "txtSpRichardsOrderUpdates";
            this.txtSpRichardsOrderUpdates.ReadOnly = true;
            this.txtSpRichardsOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSpRichardsOrderUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtSpRichardsOrderUpdates.TabIndex = 14;
            // 
            // tabSpRichardsPrice
            // 
            this.tabSpRichardsPrice.Controls.Add(this.txtSpRichardsPrice);
            this.tabSpRichardsPrice.Location = new System.Drawing.Point(4, 29);
            this.tabSpRichardsPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSpRichardsPrice.Name = "tabSpRichardsPrice";
            this.tabSpRichardsPrice.Size = new System.Drawing.Size(1040, 456);
            this.tabSpRichardsPrice.TabIndex = 3;
            this.tabSpRichardsPrice.Text = "Price Feed";
            this.tabSpRichardsPrice.UseVisualStyleBackColor = true;
            // 
            // txtSpRichardsPrice
            // 
            this.txtSpRichardsPrice.Location = new System.Drawing.Point(9, 9);
            this.txtSpRichardsPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSpRichardsPrice.Multiline = true;
            this.txtSpRichardsPrice.Name = "txtSpRichardsPrice";
            this.txtSpRichardsPrice.ReadOnly = true;
            this.txtSpRichardsPrice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSpRichardsPrice.Size = new System.Drawing.Size(1016, 429);
            this.txtSpRichardsPrice.TabIndex = 15;
            // 
            // tabSSI
            // 
            this.tabSSI.Controls.Add(this.tabSSITabs);
            this.tabSSI.Location = new System.Drawing.Point(4, 79);
            this.tabSSI.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSI.Name = "tabSSI";
            this.tabSSI.Size = new System.Drawing.Size(1062, 475);
            this.tabSSI.TabIndex = 20;
            this.tabSSI.Text = "SSI";
            this.tabSSI.UseVisualStyleBackColor = true;
            // 
            // tabSSITabs
            // 
            this.tabSSITabs.Controls.Add(this.tabSSIProduct);
            this.tabSSITabs.Controls.Add(this.tabSSIAvailability);
            this.tabSSITabs.Controls.Add(this.tabSSIPrice);
            this.tabSSITabs.Controls.Add(this.tabSSIPlaceOrder);
            this.tabSSITabs.Controls.Add(this.tabSSIOrderUpdates);
            this.tabSSITabs.Controls.Add(this.tabInvoice);
            this.tabSSITabs.Location = new System.Drawing.Point(4, 0);
            this.tabSSITabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSITabs.Name = "tabSSITabs";
            this.tabSSITabs.SelectedIndex = 0;
            this.tabSSITabs.Size = new System.Drawing.Size(1048, 489);
            this.tabSSITabs.TabIndex = 16;
            // 
            // tabSSIProduct
            // 
            this.tabSSIProduct.Controls.Add(this.txtSSIProduct);
            this.tabSSIProduct.Location = new System.Drawing.Point(4, 29);
            this.tabSSIProduct.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSIProduct.Name = "tabSSIProduct";
            this.tabSSIProduct.Size = new System.Drawing.Size(1040, 456);
            this.tabSSIProduct.TabIndex = 5;
            this.tabSSIProduct.Text = "Product";
            this.tabSSIProduct.UseVisualStyleBackColor = true;
            // 
            // txtSSIProduct
            // 
            this.txtSSIProduct.Location = new System.Drawing.Point(9, 9);
            this.txtSSIProduct.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSSIProduct.Multiline = true;
            this.txtSSIProduct.Name = "txtSSIProduct";
            this.txtSSIProduct.ReadOnly = true;
            this.txtSSIProduct.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSSIProduct.Size = new System.Drawing.Size(1016, 429);
            this.txtSSIProduct.TabIndex = 15;
            // 
            // tabSSIAvailability
            // 
            this.tabSSIAvailability.Controls.Add(this.txtSSIAvailability);
            this.tabSSIAvailability.Location = new System.Drawing.Point(4, 29);
            this.tabSSIAvailability.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSIAvailability.Name = "tabSSIAvailability";
            this.tabSSIAvailability.Size = new System.Drawing.Size(1040, 456);
            this.tabSSIAvailability.TabIndex = 2;
            this.tabSSIAvailability.Text = "Availability";
            this.tabSSIAvailability.UseVisualStyleBackColor = true;
            // 
            // txtSSIAvailability
            // 
            this.txtSSIAvailability.Location = new System.Drawing.Point(9, 9);
            this.txtSSIAvailability.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSSIAvailability.Multiline = true;
            this.txtSSIAvailability.Name = "txtSSIAvailability";
            this.txtSSIAvailability.ReadOnly = true;
            this.txtSSIAvailability.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSSIAvailability.Size = new System.Drawing.Size(1016, 429);
            this.txtSSIAvailability.TabIndex = 14;
            // 
            // tabSSIPrice
            // 
            this.tabSSIPrice.Controls.Add(this.txtSSIPrice);
            this.tabSSIPrice.Location = new System.Drawing.Point(4, 29);
            this.tabSSIPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSIPrice.Name = "tabSSIPrice";
            this.tabSSIPrice.Size = new System.Drawing.Size(1040, 456);
            this.tabSSIPrice.TabIndex = 6;
            this.tabSSIPrice.Text = "Price";
            this.tabSSIPrice.UseVisualStyleBackColor = true;
            // 
            // txtSSIPrice
            // 
            this.txtSSIPrice.Location = new System.Drawing.Point(9, 9);
            this.txtSSIPrice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSSIPrice.Multiline = true;
            this.txtSSIPrice.Name = "txtSSIPrice";
            this.txtSSIPrice.ReadOnly = true;
            this.txtSSIPrice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSSIPrice.Size = new System.Drawing.Size(1016, 429);
            this.txtSSIPrice.TabIndex = 15;
            // 
            // tabSSIPlaceOrder
            // 
            this.tabSSIPlaceOrder.Controls.Add(this.txtSSIPlaceOrder);
            this.tabSSIPlaceOrder.Location = new System.Drawing.Point(4, 29);
            this.tabSSIPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSIPlaceOrder.Name = "tabSSIPlaceOrder";
            this.tabSSIPlaceOrder.Size = new System.Drawing.Size(1040, 456);
            this.tabSSIPlaceOrder.TabIndex = 3;
            this.tabSSIPlaceOrder.Text = "Place Order";
            this.tabSSIPlaceOrder.UseVisualStyleBackColor = true;
            // 
            // txtSSIPlaceOrder
            // 
            this.txtSSIPlaceOrder.Location = new System.Drawing.Point(9, 9);
            this.txtSSIPlaceOrder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSSIPlaceOrder.Multiline = true;
            this.txtSSIPlaceOrder.Name = "txtSSIPlaceOrder";
            this.txtSSIPlaceOrder.ReadOnly = true;
            this.txtSSIPlaceOrder.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSSIPlaceOrder.Size = new System.Drawing.Size(1016, 429);
            this.txtSSIPlaceOrder.TabIndex = 15;
            // 
            // tabSSIOrderUpdates
            // 
            this.tabSSIOrderUpdates.Controls.Add(this.txtSSIOrderUpdates);
            this.tabSSIOrderUpdates.Location = new System.Drawing.Point(4, 29);
            this.tabSSIOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSSIOrderUpdates.Name = "tabSSIOrderUpdates";
            this.tabSSIOrderUpdates.Size = new System.Drawing.Size(1040, 456);
            this.tabSSIOrderUpdates.TabIndex = 4;
            this.tabSSIOrderUpdates.Text = "Order Updates";
            this.tabSSIOrderUpdates.UseVisualStyleBackColor = true;
            // 
            // txtSSIOrderUpdates
            // 
            this.txtSSIOrderUpdates.Location = new System.Drawing.Point(9, 9);
            this.txtSSIOrderUpdates.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSSIOrderUpdates.Multiline = true;
            this.txtSSIOrderUpdates.Name = "txtSSIOrderUpdates";
            this.txtSSIOrderUpdates.ReadOnly = true;
            this.txtSSIOrderUpdates.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSSIOrderUpdates.Size = new System.Drawing.Size(1016, 429);
            this.txtSSIOrderUpdates.TabIndex = 16;
            // 
            // tabInvoice
            // 
            this.tabInvoice.Controls.Add(this.txtSSIInvoice);
            this.tabInvoice.Location = new System.Drawing.Point(4, 29);
            this.tabInvoice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabInvoice.Name = "tabInvoice";
            this.tabInvoice.Size = new System.Drawing.Size(1040, 456);
            this.tabInvoice.TabIndex = 7;
            this.tabInvoice.Text = "Invoice";
            this.tabInvoice.UseVisualStyleBackColor = true;
            // 
            // txtSSIInvoice
            // 
            this.txtSSIInvoice.Location = new System.Drawing.Point(9, 9);
            this.txtSSIInvoice.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSSIInvoice.Multiline = true;
            this.txtSSIInvoice.Name = "txtSSIInvoice";
            this.txtSSIInvoice.ReadOnly = true;
            this.txtSSIInvoice.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSSIInvoice.Size = new System.Drawing.Size(1016, 429);
            this.txtSSIInvoice.TabIndex = 17;
            // 
            // tabSunriseTabs
            // 
            this.tabSunriseTabs.Controls.Add(this.tabSunrisePriceAvail);
            this.tabSunriseTabs.Location = new System.Drawing.Point(4, 79);
            this.tabSunriseTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSunriseTabs.Name = "tabSunriseTabs";
            this.tabSunriseTabs.Size = new System.Drawing.Size(1062, 475);
            this.tabSunriseTabs.TabIndex = 11;
            this.tabSunriseTabs.Text = "Sunrise";
            this.tabSunriseTabs.UseVisualStyleBackColor = true;
            // 
            // tabSunrisePriceAvail
            // 
            this.tabSunrisePriceAvail.Controls.Add(this.tabPage1);
            this.tabSunrisePriceAvail.Location = new System.Drawing.Point(4, 8);
            this.tabSunrisePriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSunrisePriceAvail.Name = "tabSunrisePriceAvail";
            this.tabSunrisePriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tabSunrisePriceAvail.SelectedIndex = 0;
            this.tabSunrisePriceAvail.Size = new System.Drawing.Size(1048, 489);
            this.tabSunrisePriceAvail.TabIndex = 18;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtSunrisePriceAvail);
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(1040, 456);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Price Availability";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txtSunrisePriceAvail
            // 
            this.txtSunrisePriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtSunrisePriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSunrisePriceAvail.Multiline = true;
            this.txtSunrisePriceAvail.Name = "txtSunrisePriceAvail";
            this.txtSunrisePriceAvail.ReadOnly = true;
            this.txtSunrisePriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtSunrisePriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSunrisePriceAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtSunrisePriceAvail.TabIndex = 14;
            // 
            // tabSuppliesNetwork
            // 
            this.tabSuppliesNetwork.Controls.Add(this.tabSuppliesNetworkPriceAvail);
            this.tabSuppliesNetwork.Location = new System.Drawing.Point(4, 79);
            this.tabSuppliesNetwork.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSuppliesNetwork.Name = "tabSuppliesNetwork";
            this.tabSuppliesNetwork.Size = new System.Drawing.Size(1062, 475);
            this.tabSuppliesNetwork.TabIndex = 14;
            this.tabSuppliesNetwork.Text = "SuppliesNetwork";
            this.tabSuppliesNetwork.UseVisualStyleBackColor = true;
            // 
            // tabSuppliesNetworkPriceAvail
            // 
            this.tabSuppliesNetworkPriceAvail.Controls.Add(this.tabPage8);
            this.tabSuppliesNetworkPriceAvail.Location = new System.Drawing.Point(4, 3);
            this.tabSuppliesNetworkPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSuppliesNetworkPriceAvail.Name = "tabSuppliesNetworkPriceAvail";
            this.tabSuppliesNetworkPriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tabSuppliesNetworkPriceAvail.SelectedIndex = 0;
            this.tabSuppliesNetworkPriceAvail.Size = new System.Drawing.Size(1048, 485);
            this.tabSuppliesNetworkPriceAvail.TabIndex = 19;
            // 
            // tabPage8
            // 
            this.tabPage8.Controls.Add(this.txtSuppliesNetworkPriceAvail);
            this.tabPage8.Location = new System.Drawing.Point(4, 29);
            this.tabPage8.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPage8.Name = "tabPage8";
            this.tabPage8.Size = new System.Drawing.Size(1040, 452);
            this.tabPage8.TabIndex = 2;
            this.tabPage8.Text = "Price Availability";
            this.tabPage8.UseVisualStyleBackColor = true;
            // 
            // txtSuppliesNetworkPriceAvail
            // 
            this.txtSuppliesNetworkPriceAvail.Location = new System.Drawing.Point(9, 9);
            this.txtSuppliesNetworkPriceAvail.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSuppliesNetworkPriceAvail.Multiline = true;
            this.txtSuppliesNetworkPriceAvail.Name = "txtSuppliesNetworkPriceAvail";
            this.txtSuppliesNetworkPriceAvail.ReadOnly = true;
            this.txtSuppliesNetworkPriceAvail.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtSuppliesNetworkPriceAvail.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSuppliesNetworkPriceAvail.Size = new System.Drawing.Size(1016, 429);
            this.txtSuppliesNetworkPriceAvail.TabIndex = 14;
            // 
            // tabSynnexTabs
            // 
            this.tabSynnexTabs.Controls.Add(this.tabControl3);
            this.tabSynnexTabs.Location = new System.Drawing.Point(4, 79);
            this.tabSynnexTabs.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSynnexTabs.Name = "tabSynnexTabs";
            this.tabSynnexTabs.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSynnexTabs.Size = new System.Drawing.Size(1062, 475);
            this.tabSynnexTabs.TabIndex = 1;
            this.tabSynnexTabs.Text = "Synnex";
            this.tabSynnexTabs.UseVisualStyleBackColor = true;
            // 
            // tabControl3
            // 
            this.tabControl3.Controls.Add(this.tabSynnexPriceAvailFeed);
            this.tabControl3.Controls.Add(this.tabSynnexCat);
            this.tabControl3.Controls.Add(this.tabSynnexInventory);
            this.tabControl3.Location = new System.Drawing.Point(4, 11);
            this.tabControl3.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabControl3.Name = "tabControl3";
            this.tabControl3.SelectedIndex = 0;
            this.tabControl3.Size = new System.Drawing.Size(1048, 489);
            this.tabControl3.TabIndex = 13;
            // 
            // tabSynnexPriceAvailFeed
            // 
            this.tabSynnexPriceAvailFeed.Controls.Add(this.txtSynnexPriceAvailFeed);
            this.tabSynnexPriceAvailFeed.Location = new System.Drawing.Point(4, 29);
            this.tabSynnexPriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSynnexPriceAvailFeed.Name = "tabSynnexPriceAvailFeed";
            this.tabSynnexPriceAvailFeed.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSynnexPriceAvailFeed.Size = new System.Drawing.Size(1040, 456);
            this.tabSynnexPriceAvailFeed.TabIndex = 0;
            this.tabSynnexPriceAvailFeed.Text = "Price Availability Feed";
            this.tabSynnexPriceAvailFeed.UseVisualStyleBackColor = true;
            // 
            // txtSynnexPriceAvailFeed
            // 
            this.txtSynnexPriceAvailFeed.Location = new System.Drawing.Point(9, 9);
            this.txtSynnexPriceAvailFeed.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSynnexPriceAvailFeed.Multiline = true;
            this.txtSynnexPriceAvailFeed.Name = "txtSynnexPriceAvailFeed";
            this.txtSynnexPriceAvailFeed.ReadOnly = true;
            this.txtSynnexPriceAvailFeed.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSynnexPriceAvailFeed.Size = new System.Drawing.Size(1016, 429);
            this.txtSynnexPriceAvailFeed.TabIndex = 13;
            // 
            // tabSynnexCat
            // 
            this.tabSynnexCat.Controls.Add(this.txtSynnexCat);
            this.tabSynnexCat.Location = new System.Drawing.Point(4, 29);
            this.tabSynnexCat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabSynnexCat.Name = "tabSynnexCat";
            this.tabSynnexCat.Size = new System.Drawing.Size(1040, 456);
            this.tabSynnexCat.TabIndex = 4;
            this.tabSynnexCat.Text = "Category Feed";
            this.tabSynnexCat.UseVisualStyleBackColor = true;
            // 
            // txtSynnexCat
            // 
            this.txtSynnexCat.Location = new System.Drawing.Point(9, 9);
            this.txtSynnexCat.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSynnexCat.Multiline = true;
            this.txtSynnexCat.Name = "txtSynnexCat";
            this.txtSynnexCat.ReadOnly = true;
            this.txtSynnexCat.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSynnexCat.Size = new System.Drawing.Size(1016, 429);
            this.txtSynnexCat.TabIndex = 14;
        }
    }
}
