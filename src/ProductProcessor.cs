/*
 * Assigns each product still parked under a reserved "unassigned" parent record to a product
 * parent, either an existing match, a reserved manual-review parent, or a newly created parent.
 * The constructor looks up the reserved parent ids, the archived status id and the processor's own
 * vendor id, and every later query and assignment relies on those fields. DoWork first fills in
 * cross-references, then loads the unassigned products and runs each one through an ordered chain
 * of matching steps. A step that returns anything other than Unassigned ends the chain for that
 * product, and a new parent is created only when every step declines. Problems are collected
 * through AddError and sent as one HTML error email when the run ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VaultDataLayer.Repositories;
using VaultDbModel;
using Calvino.EnterpriseLibrary;
using SyteFen.BLL;
using Email = Calvino.EnterpriseLibrary.Email;

namespace SyteFen
{
    class ProductProcessor : BaseWorker
    {
        /// <summary>
        /// Id of the reserved parent that marks a product as not yet assigned; null when the lookup
        /// at construction finds no such record, which makes DoWork stop with an error.
        /// </summary>
        private int? CalvinoUnassignedProductParentId;
        /// <summary>
        /// Id of the reserved parent used to flag a product for manual review; AssignProductParent
        /// compares against it to report FlaggedForManualReview instead of ProductParentAssigned.
        /// </summary>
        private int? CalvinoManualReviewProductParentId;
        /// <summary>
        /// Status id treated as archived; the parent queries skip parents carrying it, while
        /// parents with no status at all stay eligible.
        /// </summary>
        private int? ProductParentArchivedStatusId;
        /// <summary>
        /// Id of the processor's own vendor; parents created by this vendor are left out of every
        /// candidate query.
        /// </summary>
        private int? CalvinoVendorId;
        /// <summary>
        /// Vendor unit-of-measure rules, loaded at the start of each DoWork and cleared in its
        /// finally block, so they are only populated during a run.
        /// </summary>
        private List<vVendorUnitOfMeasureRule> VendorUomRules;

        /// <summary>
        /// Outcome of one matching step. DoWork treats every value except Unassigned as final, so
        /// Error and FlaggedForManualReview also stop the chain for that product.
        /// </summary>
        enum AssignProductResult
        {
            Unknown = 0,
            Unassigned = 1,
            ProductParentAssigned = 2,
            Error = 3,
            FlaggedForManualReview = 4
        }

        /// <summary>
        /// Captured once per run so that the pause-window check and both last-run stamps in the
        /// finally block use the same instant.
        /// </summary>
        DateTime CurrentTaskRunDate;

        /// <summary>
        /// Runs the database lookups for the reserved ids at construction, so they are fixed for
        /// the lifetime of the instance and are not refreshed between runs.
        /// </summary>
        public ProductProcessor()
        {
            PopulateProperties();
        }

        /// <summary>
        /// Runs one pass over all unassigned products. The finally block also runs on the early
        /// returns, so a run skipped by the pause window or stopped by a missing reserved id still
        /// stamps the last-run dates.
        /// </summary>
        public override void DoWork()
        {
            CurrentTaskRunDate = DateTime.Now;
            List<Product> listOfUnassignedProducts = new List<Product>();
            try
            {
                // The run is skipped when the local time falls strictly between 08:15 and 11:00; a
                // run started at exactly 08:15:00 or 11:00:00 still proceeds.
                TimeSpan startPauseTime = new TimeSpan(8, 15, 0);
                TimeSpan endPauseTime = new TimeSpan(11, 0, 0);

                if(CurrentTaskRunDate.TimeOfDay > startPauseTime && CurrentTaskRunDate.TimeOfDay < endPauseTime)
                {
                    ReportStatus(0, "Suspending run due to timing with marketplace exports.");
                    return;
                }

                // Rules are loaded before the reserved-id check because
                // AssignFromProductParentMpnStrippedAndIdentifierValue filters this list for every
                // product.
                using (VendorRepository repo = new VendorRepository())
                {
                    this.VendorUomRules = repo.AllVendorUnitOfMeasureRules().ToList();
                }

                // Both reserved parents must exist, since the matching steps call .Value on the
                // manual-review id and the product query on the unassigned id.
                if (CalvinoUnassignedProductParentId.HasValue && CalvinoManualReviewProductParentId.HasValue)
                {
                    //First thing is to make sure all EtilizeIds are populated for the Unassigned Products.
                    AssignEtilizeXrefs();

					// Products come back oldest first, so older records are matched first and can
					// become the parents that later products in the same run match against.
					listOfUnassignedProducts = GetListOfUnassignedProducts();
					ReportStatus(0, string.Format("Assigning ProductParentIds for {0} Products", listOfUnassignedProducts.Count()));

					// An empty list does nothing further, and the status is set to Completed in
					// the finally block.
					if (listOfUnassignedProducts.Any())
					{
						// The reporting interval is chosen from the list size, for example 150
						// products gives an interval of 25, so progress is reported at 25, 50, 75,
						// 100, 125 and 150.
						int counter = 0;
						//Create a counter mod for reporting the status.
						//Report status for an overall product count <= 100 will occur every 10 products processed.
						//Report status for an overall product count > 100 will occur every 25 products processed.
						int statusMod = listOfUnassignedProducts.Count() <= 100 ? 10 : 25;

                        // Each product gets its own try/catch, so one failing product is recorded
                        // as an error and the loop moves on to the next.
                        foreach (Product unassignedProduct in listOfUnassignedProducts)
						{
							try
							{

								counter++;
								// Cancellation is checked before each product; breaking out sets
								// the Cancelled status, which the finally block then leaves
								// unchanged because it only overwrites Unkown.
								if (Worker.CancellationPending)
								{
									ReportStatus(0, "Task cancelled.  Only " + counter.ToString() + " Products were processed");
									TaskStatus = TaskStatusEnum.Cancelled;
									break;
								}

								// The counter has already been incremented, so the first report
								// comes after the tenth or twenty-fifth product, not at the first
								// one.
								if (counter % statusMod == 0)
								{
									ReportStatus(0, counter.ToString() + " Product Records processed");
								}

								//Begin the cycle of matching attempts.
								//All Product Parent records will get checked for key matches.
								if (AssignFromAllProductParentKeyData(unassignedProduct) != AssignProductResult.Unassigned)
								{
									continue;
								}

								// Runs even when the first step declined because key data was
								// incomplete; it needs only an identifier value and a matching
								// vendor unit-of-measure rule.
								if (AssignFromProductParentMpnStrippedAndIdentifierValue(unassignedProduct) != AssignProductResult.Unassigned)
								{
									continue;
								}

								//At this point, the product has not been matched.  Go back and check individual Product items.
								if (AssignFromAllProductKeyData(unassignedProduct) != AssignProductResult.Unassigned)
								{
									continue;
								}

								// From here on, candidate products that match only on stripped
								// part number, manufacturer name or UOM are never assigned
								// directly; each step either flags for manual review or declines.
								if (AssignFromAllProductMpnStrippedMfgNameAndUom(unassignedProduct) != AssignProductResult.Unassigned)
								{
									continue;
								}

								// Runs only after the exact manufacturer-name step declined, and
								// compares just one word of the manufacturer name.
								if (AssignFromAllProductMpnStrippedFuzzyMfgNameAndUom(unassignedProduct) != AssignProductResult.Unassigned)
								{
									continue;
								}

                                // Last matching attempt before a new parent is created; it may
                                // itself create a new parent when every candidate already carries
                                // an identifier.
                                if (AssignFromAllProductParentMpnStrippedAndUom(unassignedProduct) != AssignProductResult.Unassigned)
								{
									continue;
								}

								//If this point is reached, create a new Product Parent for assignment to the product.
								CreateNewProductParentAndAssign(unassignedProduct);

							}
							catch (Exception ex)
							{
								// The full exception text, stack trace included, goes into the
								// error list and ends up in the error email.
								AddError("An issue occured while attempting to assign ProductParent for ProductId: " + unassignedProduct.ProductId.ToString() + ". Message: " + ex.ToString());
								continue;
							}
						}
					}
                }
                else
                {
                    // No products are processed when either reserved parent is missing, because
                    // every matching step depends on both ids.
                    AddError("Unable to find CALVINO Unassigned or CALVINO Manual Review ProductParentId");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Only the message, without the stack trace, is kept for failures outside the
                // per-product loop, such as loading the rules or the product list.
                AddError("An error occured while DoWork.<br />Error: " + ex.Message);
                return;
            }
            finally
            {
                // The collected errors become one HTML list, for example two errors produce a ul
                // element with two li entries under the task name.
                if (TaskErrors.Any())
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Errors while performing " + TaskName + "<br />");
                    sb.Append("<ul>");
                    foreach (string taskError in TaskErrors)
                    {
                        sb.Append("<li>" + taskError + "</li>");
                    }
                    sb.Append("</ul>");

                    Email.SendErrorEmail(General.ProcessorName, TaskName, sb.ToString());

                    // The status is only filled in when nothing set it earlier, so a Cancelled or
                    // Failed status set during the run is kept.
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = TaskStatusEnum.CompletedWithErrors;
                    }
                }
                else
                {
                    if (this.TaskStatus == TaskStatusEnum.Unkown)
                    {
                        this.TaskStatus = TaskStatusEnum.Completed;
                    }
                }
                //Just in case.
                if (TaskStatus != TaskStatusEnum.Failed)
                {
                    // The file date advances unless the task is marked Failed, so a run with
                    // errors or a cancelled run still moves it forward.
                    TaskLastRunFileDate = CurrentTaskRunDate;
                }
                // Set on every run, including skipped and failed ones.
                TaskLastRunDate = CurrentTaskRunDate;
                listOfUnassignedProducts = null;

                VendorUomRules = null;
            }
        }

        /// <summary>
        /// Falls back to Unassigned when the insert returns no id; CreateProductParent has already
        /// recorded the insert message as an error in that case.
        /// </summary>
        AssignProductResult CreateNewProductParentAndAssign(Product product)
        {
            AssignProductResult retVal = AssignProductResult.Unassigned;

            int? newProductParentId = CreateProductParent(product);

            if (newProductParentId.HasValue)
            {
                retVal = AssignProductParent(product.ProductId, newProductParentId.Value);
            }

            return retVal;
        }

        /// <summary>
        /// Looks for parents with the same stripped part number and UOM. Depending on the
        /// identifier value and on which vendors' products sit under those parents, it creates a
        /// new parent, flags for manual review, or declines. When no parent matches, it retries
        /// against parents that have no UOM.
        /// </summary>
        AssignProductResult AssignFromAllProductParentMpnStrippedAndUom(Product product)
        {
            AssignProductResult retVal = AssignProductResult.Unassigned;
            List<ProductParent> potentialMatches = new List<ProductParent>();


            // The query excludes archived parents and parents created by the processor's own
            // vendor, and it keeps only the product's locale.
            potentialMatches = GetAllProductParentsForMpnStrippedAndUom(product);


			if (potentialMatches.Any())
			{
				// With an identifier value present, a candidate that carries its own identifier is
				// treated as a different item, because an equal identifier would have been matched
				// by the earlier key-data steps.
				if (!string.IsNullOrEmpty(product.ProductIdentifierValue))
				{
					// When every candidate has an identifier, none of them can be the same item,
					// so a new parent is created for this product.
					if (potentialMatches.Where(p => !string.IsNullOrEmpty(p.ProductIdentifierValue)).Count() == potentialMatches.Count())
					{
						retVal = CreateNewProductParentAndAssign(product);
					}
					else
					{
						// Parent ids are gathered into two lists: the first is filled only for
						// products of the two named vendors, the second only for products of other
						// vendors.
						var keystonePtMatches = new List<string>();
						var autoPtMatches = new List<string>();

						// Only candidates without an identifier are examined; those with one are
						// treated as different items.
						foreach (ProductParent pp in potentialMatches.Where(p => string.IsNullOrEmpty(p.ProductIdentifierValue)))
						{
							// Candidate products are restricted to valid ones in the same locale
							// and leave out the two excluded retail vendors, so a parent holding
							// only such products adds nothing.
							var productsByProductParent = GetAllProductsByProductParent(pp.ProductParentId, product.LocaleId.Value);
							if (productsByProductParent != null && productsByProductParent.Any())
							{
								//Match attempts in order of priority.
								//Keystone
								if (product.Vendor.Name.ToUpper() == "KEYSTONEAUTO" || product.Vendor.Name.ToUpper() == "TRANSAMERICANWHOLESALE")
								{
									//If there are no Keystone or Transamerican matches, go to the next Product Parent.
									if (!productsByProductParent.Any(p => p.Vendor.Name.ToUpper() == "KEYSTONEAUTO")
										&& !productsByProductParent.Any(p => p.Vendor.Name.ToUpper() == "TRANSAMERICANWHOLESALE"))
										continue;
									else
									{
										keystonePtMatches.Add(pp.ProductParentId.ToString());
									}

								}
								//Automotive
								else
								{
									//If there are other matches, go to manual review.
									if (productsByProductParent.Any(p => p.Vendor.Name.ToUpper() != "KEYSTONEAUTO"
										&& p.Vendor.Name.ToUpper() != "TRANSAMERICANWHOLESALE"))
									{
										autoPtMatches.Add(pp.ProductParentId.ToString());
									}
								}

							}
						}

						// The named-vendor list is checked first; either list being non-empty
						// sends the product to manual review with a note listing the candidate
						// parent ids. If both are empty, the step declines.
						if (keystonePtMatches.Any())
						{
							StringBuilder sb = new StringBuilder();
							sb.Append("No exact match found. Potential match based on Parent MpnStripped, UOM and Auto Vendor products: " + string.Join(", ", keystonePtMatches.ToArray()));
							LogProductNote(product.ProductId, sb.ToString());
							retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
						}
						else if (autoPtMatches.Any())
						{
							StringBuilder sb = new StringBuilder();
							sb.Append("No exact match found. Potential matches based on Parent MpnStripped & UOM: " + string.Join(", ", autoPtMatches.ToArray()));
							LogProductNote(product.ProductId, sb.ToString());
							retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
						}

						keystonePtMatches = null;
						autoPtMatches = null;
					}
				}
				else
				{
					// Without an identifier value there is nothing to separate the candidates by,
					// so any UOM match goes straight to manual review.
					StringBuilder sb = new StringBuilder();
					sb.Append("No exact match found. Potential matches based on Parent MpnStripped & UOM: " + string.Join(", ", potentialMatches.Select(p => p.ProductParentId).Distinct().ToArray()));
					LogProductNote(product.ProductId, sb.ToString());
					retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
				}
			}
			else
			{
				// Last try: check for blank uoms
				potentialMatches = GetAllProductParentsForMpnStrippedAndBlankUom(product);

				// Parents with a blank UOM are only considered when the UOM query found nothing.
				if (potentialMatches.Any())
				{
					// Stops at the first candidate that still has valid, non-excluded products in
					// the locale; the note, however, lists every blank-UOM candidate id and not
					// just that one.
					foreach (ProductParent pp in potentialMatches)
					{
						var productsByProductParent = GetAllProductsByProductParent(pp.ProductParentId, product.LocaleId.Value);
						if (productsByProductParent != null && productsByProductParent.Any())
						{
							StringBuilder sb = new StringBuilder();
							sb.Append("No exact match found. Potential matches based on Parent MpnStripped & Blank UOM: " + string.Join(", ", potentialMatches.Select(p => p.ProductParentId).Distinct().ToArray()));
							LogProductNote(product.ProductId, sb.ToString());
							retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
							break;
						}
					}
				}

			}

			potentialMatches = null;
			return retVal;
		}

		/// <summary>
		/// Matches products by stripped part number and UOM, then keeps those whose manufacturer
		/// name contains one key word of this product's manufacturer name. It assigns directly only
		/// when a single parent remains and the identifiers do not conflict.
		/// </summary>
		AssignProductResult AssignFromAllProductMpnStrippedFuzzyMfgNameAndUom(Product product)
		{
			AssignProductResult retVal = AssignProductResult.Unassigned;
			List<Product> potentialMatches = new List<Product>();
			Dictionary<string, int> manufacturerNameMatches = new Dictionary<string, int>();

			// The query leaves out products under either reserved parent; the ": 0" fallback keeps
			// the comparison valid when a reserved id was not found.
			potentialMatches = GetAllProductsByMpnStrippedAndUom(product);

			// The name is upper-cased and split on single spaces, so the comparison is by whole
			// words and ignores case.
			var mfgNameToTest = product.MfgName.ToUpper().Split(' ');

			if (potentialMatches.Any())
			{
				// The first word is used, unless it is THE and there is a second word. For
				// example, THE ACME COMPANY gives ACME, while ACME alone gives ACME.
				string mfgName = mfgNameToTest.Length > 1 ? (mfgNameToTest[0] == "THE" ? mfgNameToTest[1] : mfgNameToTest[0]) : mfgNameToTest[0];
                // Grouping by upper-cased name and parent id gives one entry per distinct pair.
                // For example, candidate ACME TOOLS under parent 7 contains the word ACME and adds
                // key ACME TOOLS7 with value 7.
                foreach (var potentialMatch in potentialMatches.GroupBy(m => new Tuple<string, int>(m.MfgName.ToUpper(), m.ProductParentId)))
				{
					var potentialMfgNames = potentialMatch.Key.Item1.Split(' ');
					if (Array.IndexOf(potentialMfgNames, mfgName) > -1)
					{
						manufacturerNameMatches.Add(potentialMatch.Key.Item1 + potentialMatch.Key.Item2.ToString(), potentialMatch.Key.Item2);
					}
				}

				if (manufacturerNameMatches.Any())
				{
					// All matching names point to one parent, so that parent is the only
					// candidate.
					if (manufacturerNameMatches.Select(m => m.Value).Distinct().Count() == 1)
					{
						// An identifier value on the product is checked against the parent's
						// before assigning; a product without one is assigned directly.
						if (!string.IsNullOrEmpty(product.ProductIdentifierValue))
						{
							//Check the key data for the ProductParent and see if it matches what we have.
							int productParentId = manufacturerNameMatches.FirstOrDefault().Value;
							ProductParent productParent = null;
                            using (ProductParentRepository repo = new ProductParentRepository())
                            {
                                productParent = repo.FindById(productParentId);
                            }
                            // If the parent cannot be loaded, the step declines and the next step
                            // runs.
                            if (productParent != null)
							{
								if (!string.IsNullOrEmpty(productParent.ProductIdentifierValue))
								{
									if (product.ProductIdentifierValue != productParent.ProductIdentifierValue)
									{
										// For products of the named vendor, a conflicting
										// identifier makes the step decline instead of flagging
										// for review, so the chain continues with the parent-level
										// UOM step.
										if (product.Vendor.Name.ToLower() != "essendant")
										{
											StringBuilder sb = new StringBuilder();
											sb.Append("No exact match found. Potential matches based on Parent MpnStripped & Partial MfgName: " + string.Join(", ", manufacturerNameMatches.Select(m => m.Value).Distinct().ToArray()));
											LogProductNote(product.ProductId, sb.ToString());
											retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
										}
									}
									else
									{
										// Identifiers agree, so the product joins that parent.
										retVal = AssignProductParent(product.ProductId, manufacturerNameMatches.FirstOrDefault().Value);
									}
								}
								else
								{
									// The parent has no identifier of its own, so there is nothing
									// to conflict with and the product is assigned.
									retVal = AssignProductParent(product.ProductId, manufacturerNameMatches.FirstOrDefault().Value);
								}
							}

						}
						else
						{
							retVal = AssignProductParent(product.ProductId, manufacturerNameMatches.FirstOrDefault().Value);
						}

					}
					else
					{
						// Several parents matched: this goes to manual review only when the
						// product has no identifier value; otherwise the step declines and the
						// parent-level UOM step decides.
						if (string.IsNullOrEmpty(product.ProductIdentifierValue))
						{
							StringBuilder sb = new StringBuilder();
							sb.Append("No exact match found. Potential matches based on Parent MpnStripped & Partial MfgName: " + string.Join(", ", manufacturerNameMatches.Select(m => m.Value).Distinct().ToArray()));
							LogProductNote(product.ProductId, sb.ToString());
							retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// Any product matching on stripped part number, exact manufacturer name (ignoring case)
		/// and UOM sends this product to manual review; this step never assigns a real parent.
		/// </summary>
		AssignProductResult AssignFromAllProductMpnStrippedMfgNameAndUom(Product product)
		{
			AssignProductResult retVal = AssignProductResult.Unassigned;
			List<Product> potentialMatches = new List<Product>();

			potentialMatches = GetAllProductsByMpnStrippedMfgNameAndUom(product);

			// Only products of the named vendor that carry an identifier value skip this step;
			// they decline here and move on to the fuzzy-name step.
			if (potentialMatches.Any())
			{
				//If the Essendant identifier is present, do not match Essendant products in this step.
				if (product.Vendor.Name.ToLower() != "essendant" || string.IsNullOrEmpty(product.ProductIdentifierValue))
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("No exact match found. Potential matches based on Product MpnStripped, MfgName & UOM: " + string.Join(", ", potentialMatches.Select(p => p.ProductParentId).Distinct().ToArray()));
					LogProductNote(product.ProductId, sb.ToString());
					retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Matches against existing products with identical key data. One distinct parent among
		/// them means a direct assignment, and several mean manual review.
		/// </summary>
		AssignProductResult AssignFromAllProductKeyData(Product product)
		{
			AssignProductResult retVal = AssignProductResult.Unassigned;
			List<Product> potentialMatches = new List<Product>();

			// The query runs before the completeness check, but its result is ignored when any key
			// field is missing.
			potentialMatches = GetAllProductsThatMatchKeyData(product);

			if (AllKeyDataPopulated(product) && potentialMatches.Any())
			{
				// Several products under the same parent count as one match, for example three
				// products all under parent 12 give an assignment to 12.
				if (potentialMatches.Select(p => p.ProductParentId).Distinct().Count() == 1)
				{
					retVal = AssignProductParent(product.ProductId, potentialMatches.FirstOrDefault().ProductParentId);
				}
				else
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("No exact match found. Potential matches based on MpnStripped, Uom & ProductIdentifier : " + string.Join(", ", potentialMatches.Select(p => p.ProductParentId).Distinct().ToArray()));
					LogProductNote(product.ProductId, sb.ToString());
					retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
				}

			}

			potentialMatches = null;
			return retVal;
		}

		/// <summary>
		/// Only acts when the product has an identifier value. A missing vendor UOM rule is an
		/// error that stops the chain; matching parents whose UOM falls under a manual-review rule
		/// send the product to review, and anything else declines.
		/// </summary>
		AssignProductResult AssignFromProductParentMpnStrippedAndIdentifierValue(Product product)
		{
			AssignProductResult retVal = AssignProductResult.Unassigned;
			List<ProductParent> potentialMatches = new List<ProductParent>();
            // Rules are chosen by the product's vendor and the raw unit-of-measure text from its
            // description, so the same text from another vendor uses that vendor's rules.
            List<vVendorUnitOfMeasureRule> uomRules = this.VendorUomRules.Where(v => v.VendorId == product.VendorId && v.VendorUnitOfMeasure == product.ProductDescription.UnitOfMeasure).ToList();

            if (!string.IsNullOrEmpty(product.ProductIdentifierValue))
            {
                // With no rule the result is Error, so DoWork moves on without assigning, and the
                // product stays under the unassigned parent.
                if (uomRules.Any())
                {
                    //Get all product parents with this mpn stripped, and identifier value match only, regardless of description.
                    potentialMatches = GetAllProductParentsForMpnStrippedAndIdentifierValue(product);

                    // Parents found here are never assigned directly; the step only chooses
                    // between manual review and declining.
                    if (potentialMatches.Any())
                    {
                        var ProductUomMatches = new List<int>();

                        foreach (ProductParent productParent in potentialMatches)
                        {
                            // A parent counts only if a rule maps its UOM id to ManualReview true;
                            // rules with ManualReview false let the chain continue.
                            if (uomRules.Where(r => r.ProductUnitOfMeasureId == productParent.ProductUnitOfMeasureId && r.ManualReview == true).SingleOrDefault() != null)
                            {
                                ProductUomMatches.Add(productParent.ProductParentId);
                            }
                        }

                        //If any match falls under a manual review rule, move the record to manual review.
                        if (ProductUomMatches.Any())
                        {
                            // The note lists only the parents that triggered a review rule, not
                            // every parent matched on part number and identifier.
                            StringBuilder sb = new StringBuilder();
                            sb.Append("No single exact match found. Potential matches based on MpnStripped & Identifier : " + string.Join(", ", ProductUomMatches.ToArray()));
                            LogProductNote(product.ProductId, sb.ToString());
                            retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);
                        }
                    }
                }
                else
                {
                    LogProductNote(product.ProductId, "Vendor Unit of Measure rule does not exist for VendorId " + product.VendorId.ToString() + " and UOM = " + product.ProductDescription.UnitOfMeasure);
                    AddError("ProductId " + product.ProductId.ToString() + ": Vendor Unit of Measure rule does not exist for VendorId " + product.VendorId.ToString() + " and UOM " + product.ProductDescription.UnitOfMeasure);
                    retVal = AssignProductResult.Error;
                }
            }
            potentialMatches = null;
            uomRules = null;
			return retVal;
		}

		/// <summary>
		/// First step of the chain. It requires complete key data and assigns directly when exactly
		/// one non-archived parent matches on part number, identifier type and value, UOM and
		/// locale.
		/// </summary>
		AssignProductResult AssignFromAllProductParentKeyData(Product product)
		{
			AssignProductResult retVal = AssignProductResult.Unassigned;
			List<ProductParent> potentialMatches = new List<ProductParent>();

			//Check to see if all KeyData is populated.
			if (AllKeyDataPopulated(product))
			{
				potentialMatches = GetAllProductParentsThatMatchKeyData(product);

				if (potentialMatches.Any())
				{
					// Unlike AssignFromAllProductKeyData, this counts parent rows, and the query
					// excludes both reserved parents.
					if (potentialMatches.Count == 1)
					{
						retVal = AssignProductParent(product.ProductId, potentialMatches.SingleOrDefault().ProductParentId);
					}
					else
					{
						//Log the matches for later review
						LogProductNote(product.ProductId, "More than 1 ProductParent was found with matching key data. ProductParentIds: " + string.Join(", ", potentialMatches.Select(p => p.ProductParentId).ToArray()));

						//Move the product to the Manual Review Product Parent.
						retVal = AssignProductParent(product.ProductId, CalvinoManualReviewProductParentId.Value);

					}
				}
			}

			potentialMatches = null;
			return retVal;
		}

		/// <summary>
		/// Runs as a single repository call before the product list is loaded, so the products
		/// processed in this run see its results.
		/// </summary>
		void AssignEtilizeXrefs()
        {
            this.ReportStatus(0, "Assigning Product Etilize Xrefs");
            using (ProductRepository repo = new ProductRepository())
            {
                repo.AssignProductEtilizeXrefs();
            }
        }

        /// <summary>
        /// Loads the product description and vendor along with each product, because the matching
        /// steps read the UOM text and vendor name.
        /// </summary>
        List<Product> GetListOfUnassignedProducts()
        {
            this.ReportStatus(0, "Retrieving list of Unassigned Products");
            var retVal = new List<Product>();

            using (ProductRepository repo = new ProductRepository())
            {
                // Products of vendor ids 5 and 6 are never picked up, and results are ordered by
                // creation date, oldest first.
                retVal = repo.AllIncluding(p => p.ProductDescription, p => p.Vendor)
                    .Where(p => p.ProductParentId == CalvinoUnassignedProductParentId.Value
                        && p.VendorId != 5
                        && p.VendorId != 6)
                    .OrderBy(p => p.CreateDate).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Writes the assignment and turns the outcome into a result. A failed write or a missing
        /// id gives Error, and assigning the manual-review id gives FlaggedForManualReview.
        /// </summary>
        AssignProductResult AssignProductParent(int productId, int? productParentId)
        {
            AssignProductResult result = AssignProductResult.Unknown;
            if (productParentId.HasValue)
            {
                bool success;
                using (ProductRepository repo = new ProductRepository())
                {
                    // Each call opens its own repository, so every assignment is written
                    // separately and is not rolled back if a later product fails.
                    success = repo.AssignProductParentId(productId, productParentId.Value);
                }
                // A failure leaves a note on the product and an entry in the error email.
                if (!success)
                {
					result = AssignProductResult.Error;
					LogProductNote(productId, "Product Parent Assignment failed. ProductParentId = " + productParentId.Value.ToString());
                    AddError("ProductId " + productId.ToString() + ": Product Parent Assignment failed.");
                }
                else
                {
                    // The int is lifted to compare with the nullable field; a missing
                    // manual-review id never equals it, although DoWork does not get this far
                    // without one.
                    if (productParentId.Value == CalvinoManualReviewProductParentId)
                    {
                        result = AssignProductResult.FlaggedForManualReview;
                    }
                    else
                    {
                        result = AssignProductResult.ProductParentAssigned;
                    }
                }
            }
            else
            {
				result = AssignProductResult.Error;
				LogProductNote(productId, "Product Parent Creation failed.");
				AddError("ProductId " + productId.ToString() + ": Product Parent Creation record failed.");                
            }
            return result;
        }

        /// <summary>
        /// Inserts a parent built from the product's own part numbers, UOM, identifier and locale.
        /// It returns the new id, or null when the insert produced none.
        /// </summary>
        int? CreateProductParent(Product product)
        {
            int? productParentId = null;
            string insertMessage = null;

            using (ProductParentRepository repo = new ProductParentRepository())
            {
                // The product's vendor becomes the parent's creating vendor, and the processor's
                // user id is recorded as the creator.
                productParentId = repo.Insert(product.VendorId,
                     product.MfgPartNo,
                     product.MfgPartNoStripped,
                     product.ProductUnitOfMeasureId,
                     product.ProductIdentifierTypeId,
                     product.ProductIdentifierValue,
                     product.LocaleId.Value,
                     General.ProcessorUserId,
                     out insertMessage);
            }

            // A non-empty insert message is recorded as an error even when an id was returned.
            if (!String.IsNullOrEmpty(insertMessage))
            {
                AddError("ProductId " + product.ProductId.ToString() + ": " + insertMessage);
            }

            return productParentId;
        }

        /// <summary>
        /// Candidates for the UOM step. Unlike the blank-UOM query, this one does not require the
        /// parent to have any products.
        /// </summary>
        List<ProductParent> GetAllProductParentsForMpnStrippedAndUom(Product product)
        {
            var retVal = new List<ProductParent>();
            using (ProductParentRepository repo = new ProductParentRepository())
            {
                retVal = repo.All
                    .Where(p => p.MfgPartNoStripped == product.MfgPartNoStripped
                        && p.ProductUnitOfMeasureId == product.ProductUnitOfMeasureId
                        && (!p.ProductStatusId.HasValue || p.ProductStatusId.Value != ProductParentArchivedStatusId)
                        && p.CreateVendorId != CalvinoVendorId
                        && p.LocaleId == product.LocaleId).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Same filters with the UOM required to be null, and only parents with at least one
        /// product are returned, so an empty parent never triggers a review.
        /// </summary>
        List<ProductParent> GetAllProductParentsForMpnStrippedAndBlankUom(Product product)
        {
            var retVal = new List<ProductParent>();
            using (ProductParentRepository repo = new ProductParentRepository())
            {
                retVal = repo.All
                    .Where(p => p.MfgPartNoStripped == product.MfgPartNoStripped
                        && p.ProductUnitOfMeasureId == null
                        && (!p.ProductStatusId.HasValue || p.ProductStatusId.Value != ProductParentArchivedStatusId)
                        && p.LocaleId == product.LocaleId
                        && p.CreateVendorId != CalvinoVendorId
                        && p.Products.Any()).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Matches the identifier type and value but not the UOM; the caller checks UOM through the
        /// vendor rules.
        /// </summary>
        List<ProductParent> GetAllProductParentsForMpnStrippedAndIdentifierValue(Product product)
        {
            var retVal = new List<ProductParent>();
            using (ProductParentRepository repo = new ProductParentRepository())
            {
                retVal = repo.All
                    .Where(p => p.MfgPartNoStripped == product.MfgPartNoStripped
                            && p.ProductIdentifierTypeId == product.ProductIdentifierTypeId
                            && p.ProductIdentifierValue == product.ProductIdentifierValue
                            && (!p.ProductStatusId.HasValue || p.ProductStatusId.Value != ProductParentArchivedStatusId)
                            && p.CreateVendorId != CalvinoVendorId
                            && p.LocaleId == product.LocaleId).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Requires all five key fields to match, the product's vendor to be active, and the
        /// matching product's parent not to be created by the processor's own vendor.
        /// </summary>
        List<Product> GetAllProductsThatMatchKeyData(Product product)
        {
            var retVal = new List<Product>();
            using (ProductRepository repo = new ProductRepository())
            {
                retVal = repo.All.Where(p => p.ProductParentId != (CalvinoManualReviewProductParentId.HasValue ? CalvinoManualReviewProductParentId.Value : 0)
                        && p.ProductParentId != (CalvinoUnassignedProductParentId.HasValue ? CalvinoUnassignedProductParentId.Value : 0)
                        && p.MfgPartNoStripped == product.MfgPartNoStripped
                        && p.ProductIdentifierTypeId == product.ProductIdentifierTypeId
                        && p.ProductIdentifierValue == product.ProductIdentifierValue
                        && p.ProductUnitOfMeasureId == product.ProductUnitOfMeasureId
                        && p.LocaleId == product.LocaleId
                        && p.ProductParent.CreateVendorId != CalvinoVendorId
                        && p.Vendor.Active).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Candidates must be valid and not from the two excluded retail vendors; manufacturer
        /// names are compared after upper-casing both sides.
        /// </summary>
        List<Product> GetAllProductsByMpnStrippedMfgNameAndUom(Product product)
        {
            var retVal = new List<Product>();
            using (ProductRepository repo = new ProductRepository())
            {
                retVal = repo.All.Where(p => p.ProductParentId != (CalvinoManualReviewProductParentId.HasValue ? CalvinoManualReviewProductParentId.Value : 0)
                        && p.ProductParentId != (CalvinoUnassignedProductParentId.HasValue ? CalvinoUnassignedProductParentId.Value : 0)
                        && p.MfgPartNoStripped == product.MfgPartNoStripped
                        && p.MfgName.ToUpper() == product.MfgName.ToUpper()
                        && p.ProductUnitOfMeasureId == product.ProductUnitOfMeasureId
                        && p.LocaleId == product.LocaleId
                        && p.Valid.HasValue && p.Valid.Value == true
                        && p.ProductParent.CreateVendorId != CalvinoVendorId
                        && p.Vendor.Name.ToUpper() != "CDW"
                        && p.Vendor.Name.ToUpper() != "TIGERDIRECT").ToList();
            }
            return retVal;
        }

        /// <summary>
        /// Used to inspect which vendors' products sit under a parent; Vendor is included because
        /// callers read the vendor name of each result.
        /// </summary>
        List<Product> GetAllProductsByProductParent(int productParentId, int localeId)
        {
            var retVal = new List<Product>();
            using (ProductRepository repo = new ProductRepository())
            {
                retVal = repo.AllIncluding(p => p.Vendor).Where(p => p.ProductParentId == productParentId
                    && p.LocaleId == localeId
                    && p.Valid.HasValue && p.Valid.Value == true
                    && p.ProductParent.CreateVendorId != CalvinoVendorId
                    && p.Vendor.Name.ToUpper() != "CDW"
                    && p.Vendor.Name.ToUpper() != "TIGERDIRECT").ToList();
            }
            return retVal;
        }

		/// <summary>
		/// Same as GetAllProductsByMpnStrippedMfgNameAndUom without the manufacturer-name
		/// condition; the fuzzy step filters names in memory afterwards.
		/// </summary>
		List<Product> GetAllProductsByMpnStrippedAndUom(Product product)
		{
			var retVal = new List<Product>();
			using (ProductRepository repo = new ProductRepository())
			{
				retVal = repo.All
                    .Where(p => p.ProductParentId != (CalvinoManualReviewProductParentId.HasValue ? CalvinoManualReviewProductParentId.Value : 0)
                        && p.ProductParentId != (CalvinoUnassignedProductParentId.HasValue ? CalvinoUnassignedProductParentId.Value : 0)
                        && p.MfgPartNoStripped == product.MfgPartNoStripped
                        && p.ProductUnitOfMeasureId == product.ProductUnitOfMeasureId
                        && p.LocaleId == product.LocaleId
                        && p.Valid.HasValue && p.Valid.Value == true
                        && p.ProductParent.CreateVendorId != CalvinoVendorId
                        && p.Vendor.Name.ToUpper() != "CDW"
                        && p.Vendor.Name.ToUpper() != "TIGERDIRECT").ToList();
			}
			return retVal;
		}

		/// <summary>
		/// Each note uses the same fixed note type, so every explanation this processor writes can
		/// be looked up under one key.
		/// </summary>
		void LogProductNote(int productId, string noteText)
		{
			using (ProductRepository repo = new ProductRepository())
			{
				repo.AddProductNote(productId, "AssignProductParentFailedReason", noteText, General.ProcessorUserId);
			}
		}

		/// <summary>
		/// Unlike the product queries, this calls .Value on both reserved ids directly; DoWork only
		/// reaches it after checking that both exist.
		/// </summary>
		List<ProductParent> GetAllProductParentsThatMatchKeyData(Product product)
        {
            var retVal = new List<ProductParent>();
            using (ProductParentRepository repo = new ProductParentRepository())
            {
                retVal = repo.All.Where(p => p.ProductParentId != CalvinoUnassignedProductParentId.Value
                        && p.ProductParentId != CalvinoManualReviewProductParentId.Value
                        && p.MfgPartNoStripped == product.MfgPartNoStripped
                        && p.ProductIdentifierTypeId == product.ProductIdentifierTypeId
                        && p.ProductIdentifierValue == product.ProductIdentifierValue
                        && p.ProductUnitOfMeasureId == product.ProductUnitOfMeasureId
                        && (!p.ProductStatusId.HasValue || p.ProductStatusId.Value != ProductParentArchivedStatusId)
                        && p.CreateVendorId != CalvinoVendorId
                        && p.LocaleId == product.LocaleId).ToList();
            }
            return retVal;
        }

        /// <summary>
        /// All five fields must be present, and empty strings count as missing; for example, a
        /// product with no identifier value returns false, and both key-data steps then decline.
        /// </summary>
        bool AllKeyDataPopulated(Product product)
        {
            if (!string.IsNullOrEmpty(product.MfgPartNoStripped)
                        && product.ProductIdentifierTypeId.HasValue
                        && !string.IsNullOrEmpty(product.ProductIdentifierValue)
                        && product.ProductUnitOfMeasureId.HasValue
                        && product.LocaleId.HasValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the reserved ids and the vendor id from the database. SingleOrDefault returns null
        /// when no record matches, which leaves the field null.
        /// </summary>
        void PopulateProperties()
        {
            using (ProductParentRepository repo = new ProductParentRepository())
            {
                // The reserved parents are found by fixed part-number strings.
                ProductParent calvinoUnassignedProductParent = repo.FindByMfgpartNo("CALVINO-UNASSIGNED").SingleOrDefault();
                if (calvinoUnassignedProductParent != null)
                {
                    CalvinoUnassignedProductParentId = calvinoUnassignedProductParent.ProductParentId;
                }
                calvinoUnassignedProductParent = null;

                ProductParent calvinoManualReviewProductParent = repo.FindByMfgpartNo("CALVINO-MANUALREVIEW").SingleOrDefault();
                if (calvinoManualReviewProductParent != null)
                {
                    CalvinoManualReviewProductParentId = calvinoManualReviewProductParent.ProductParentId;
                }
                calvinoManualReviewProductParent = null;

                //Get the ProductStatusId for Archived
                ProductStatus archivedProductParentStatus = repo.AllProductStatuses.Where(s => s.Description == "Archived").SingleOrDefault();

                // If no status is named Archived, the field stays null and no parent is excluded
                // as archived.
                if (archivedProductParentStatus != null)
                {
                    ProductParentArchivedStatusId = archivedProductParentStatus.ProductStatusId;
                }
            }

            using (VendorRepository repo = new VendorRepository())
            {
                // The processor's own vendor is looked up by exact name.
                CalvinoVendorId = repo.All.Where(v => v.Name == "CALVINO").SingleOrDefault().VendorId;
            }
        }


    }
}
