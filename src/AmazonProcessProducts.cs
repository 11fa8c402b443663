/*
 * Runs a feed task that fills brand attributes on existing marketplace listings and then searches
 * the marketplace by UPC to create or verify listing cross-references. DoWork sets up the web
 * service configuration and an integration client first, because both passes call through that
 * client. Each pass loads rows from a repository, groups them by marketplace plus one key field,
 * and sends them to the client in batches of five. The search pass decides for each returned
 * product whether it matches the local record, then updates the record's own cross-reference row
 * or builds a product listing, sales channel entry and cross-reference. Repositories are opened
 * and disposed around each call, and failures inside a pass are collected with AddError instead of
 * stopping the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calvino.EnterpriseLibrary;
using VaultDataLayer.Repositories;
using VaultDbModel;
using SyteFen.BLL;
using System.Security.Cryptography;
using MarketplaceWebServiceProducts;
using MarketplaceWebServiceProducts.Model;
using Calvino.IntegrationLibrary.AmazonMarketplace;
using Product = MarketplaceWebServiceProducts.Model.Product;

namespace SyteFen
{
	/// <summary>
	/// Feed task driven only through DoWork; ProcessFeedFile has no body.
	/// </summary>
	public class AmazonProcessProducts : BaseFeed
	{
		#region Constants

		private const String PARAM_REPORT_FILE_PATH = "ReportFilePath";
		private const String PARAM_AWS_ACCESS_KEY_ID = "AccessKeyId";
		private const String PARAM_AWS_MARKETPLACE_ID = "MarketplaceId";
		private const String PARAM_AWS_MERCHANT_ID = "MerchantId";
		private const String PARAM_AWS_SECRET_ACCESS_KEY = "SecretAccessKey";
		private const String PARAM_AWS_SERVICE_URL = "ServiceUrl";
		private const int MAX_SAVE_RETRY_COUNT = 5;

		/// <summary>
		/// Guards the one-time build of config and service for this instance, while
		/// azIntegrationClient is rebuilt on each DoWork because DoWork clears it in its finally
		/// block.
		/// </summary>
		private Boolean _webServiceSetup = false;
		private MarketplaceWebServiceProductsConfig config;
		private MarketplaceWebServiceProducts.MarketplaceWebServiceProducts service;
		private AmazonMarketplaceWebServiceClient azIntegrationClient;

		/// <summary>
		/// These values are what SetupTaskAndWebService passes to the
		/// MarketplaceWebServiceProductsClient constructor and the service URL setting.
		/// </summary>
		private String accessKeyId = "YOUR_ACCESS_KEY_ID";
		private String secretAccessKey = "YOUR_SECRET_ACCESS_KEY";
		private String merchantId = "YOUR_MERCHANT_ID";
		/// <summary>
		/// Method locals named marketplaceId hide this string field; both passes use the integer id
		/// taken from each record group instead.
		/// </summary>
		private String marketplaceId = "ATVPDKIKX0DER";
		private String applicationName = "SyteFen";
		private String applicationVersion = "1.0";
		private String amazonServicesUrl = "https://mws.amazonservices.com";
		private String reportFilePath = "C:/ImportFiles/Amazon/Reports/";

		private int internalMarketplaceId = 1;
		/// <summary>
		/// The verified and unverified status ids are chosen by the match result in the search
		/// pass, and the source id tags every cross-reference that the UPC search writes or
		/// updates.
		/// </summary>
		private int verifiedProductListingStatusId = 3;
		private int unverifiedProductListingStatusId = 2;
		private int productListingSourceIdForUpcSearch = 4;

		#endregion

		public AmazonProcessProducts()
			: base()
		{
		}

		#region Override methods

		/// <summary>
		/// Setup must run before either pass, since both dereference azIntegrationClient; the
		/// attribute pass runs before the search pass.
		/// </summary>
		public override void DoWork()
		{
			// Only exceptions from setup or status reporting reach the caller, because each pass
			// catches its own exceptions and records them as errors.
			try
			{
				SetupTaskAndWebService();
				ReportStatus(0, "Processing " + TaskName);

				ProcessAmazonListingsNeedingAttributes();
				SearchForNewListings();
			}
			catch (Exception ex)
			{
				throw;
			}
			finally
			{
				// Clearing the client makes the next DoWork create a fresh one, while config and
				// service stay built.
				azIntegrationClient = null;
			}
		}

		#endregion

		#region Main methodss

		/// <summary>
		/// Looks up marketplace listings needing a SKU search, queries the marketplace by UPC in
		/// batches of five, and writes a verified or unverified cross-reference for each returned
		/// product, logging a search history row per result.
		/// </summary>
		private void SearchForNewListings()
		{
			ReportStatus(0, "Fetching Listings for SKU Search");

			try
			{
				List<spGetMarketplaceListingsForSearch_Result> records = null;
				using (MarketplaceRepository mr = new MarketplaceRepository())
				{
					records = mr.GetMarketplaceListingsForSkuSearch();
				}

				if (records != null)
				{
					ReportStatus(0, String.Concat("Processing ",
						records.Count.ToString(), " records"));

                    // StatusName is part of the key because later steps branch on it: in ERROR
                    // groups the first write updates the record's own cross-reference row, and in
                    // UNVERIFIED groups an existing matching row is promoted to verified.
                    var combinedRecords = records.GroupBy(a => new
                    {
                        a.MarketplaceId,
                        a.MarketplaceName,
                        a.StatusName
                    })
                    .Select(g =>
                            new
                            {
                                MarketplaceId = g.Key.MarketplaceId,
                                MarketplaceName = g.Key.MarketplaceName,
                                StatusName = g.Key.StatusName,
                                Records = g.ToList()
                            });

					foreach (var marketplaceGroup in combinedRecords)
					{
						int marketplaceId = marketplaceGroup.MarketplaceId;

						// Batches start at 0, 5, 10, 15 and so on, and progress is reported only
						// when the start is a multiple of ten, so it fires on every other batch.
						for (int i = 0; i < marketplaceGroup.Records.Count; i += 5)
						{
							if (i % 10 == 0)
							{
								ReportStatus(0, String.Concat(i.ToString(), " Records processed"));
							}

							String error = null;

							IEnumerable<spGetMarketplaceListingsForSearch_Result> searchRecord = marketplaceGroup.Records.Skip(i).Take(5);

							Dictionary<int, String> searchParams = new Dictionary<int, String>();
							foreach (var record in searchRecord)
							{
								// The UPC is used when it has at least 12 characters; otherwise
								// the identifier value is tried, so a 10-character UPC falls back
								// to the identifier.
								String upcSearchValue = (String.IsNullOrEmpty(record.ProductUpc) || record.ProductUpc.Length < 12)
									? record.ProductIdentifierValue : record.ProductUpc;

								if (!String.IsNullOrEmpty(upcSearchValue))
								{
									String upc12Digit = null;
									if (upcSearchValue.Length == 12)
									{
										upc12Digit = upcSearchValue;
									}
									else
									{
										// Longer values keep their last 12 characters, so a
										// 14-character value 00012345678905 becomes 012345678905;
										// values shorter than 12 are dropped and produce no
										// search.
										if (upcSearchValue.Length > 12)
										{
											upc12Digit = upcSearchValue.Substring(upcSearchValue.Length - 12);
										}
									}

									if (!String.IsNullOrEmpty(upc12Digit))
									{
										// Keyed by cross-reference id, so a repeated id within one
										// batch makes Add throw, which the outer catch records as
										// one error and the whole pass stops.
										searchParams.Add(record.MarketplaceProductListingXrefId, upc12Digit);
									}
								}
							}

							if (searchParams.Any())
							{
								// Only the UPC strings are sent; each result is later tied back to
								// its record through its Id.
								GetMatchingProductForIdResponse productResponse
									= azIntegrationClient.GetMatchingProductsForUpcCodes(
										searchParams.Select(p => p.Value).ToList(), out error);

								if (productResponse == null)
								{
									this.AddError(String.Concat("Error searching UPC codes: ", error));
								}

								if (productResponse != null)
								{
									foreach (GetMatchingProductForIdResult result in productResponse.GetMatchingProductForIdResult)
									{
										try
										{
											String xmlProductResponse = result.ToXML();
											String responseError = result.Error != null ? result.Error.Message : null;

											int numberOfProducts = 0;
											int numberOfProductBundles = 0;
											int numberOfProductsMatched = 0;
											int numberOfInactiveMatches = 0;
											bool processSearchRecord = true;

											spGetMarketplaceListingsForSearch_Result searchRecordForResult = null;
											try
											{
												// Finds the first parameter whose UPC equals the
												// result Id and then the record with that
												// cross-reference id. When two records in a batch
												// share a UPC, both results resolve to the first
												// one. When nothing matches, the default key of 0 is
												// used, and an exception from SingleOrDefault leaves
												// the record null so the result is skipped.
												searchRecordForResult = marketplaceGroup.Records
														.Where(r => r.MarketplaceProductListingXrefId == searchParams.Where(p => p.Value == result.Id).FirstOrDefault().Key)
														.SingleOrDefault();
											}
											catch (Exception ex)
											{
												String exMessage = ex.Message;
											}

											if (searchRecordForResult == null)
											{
												this.AddError(String.Concat("No search record found for result Id ", result.Id));
												continue;
											}

											if (result.Products != null)
											{
												numberOfProducts = result.Products.Product.Count;

												foreach (Product product in result.Products.Product)
												{
													CalvinoAmazonProduct calvinoAzProduct = new CalvinoAmazonProduct(result.Id, result.IdType, product);

													bool productIsAmazonMatch = false;

													// A product counts as a match only if it is not a
													// bundle, its part number reduced to letters and
													// digits equals MfgPartNoStripped ignoring case,
													// item count and package quantity are null or 1, the
													// vendor is neither of the two excluded names, the
													// unit is EACH, and the brand equals the
													// manufacturer name or one of its references.
													if (!calvinoAzProduct.IsProductBundle)
													{
														if (!String.IsNullOrEmpty(calvinoAzProduct.PartNumber)
															&& searchRecordForResult.MfgPartNoStripped.ToUpper() ==
															calvinoAzProduct.PartNumber.ToUpper().ToStringAlphaNumericOnly())
														{
															if (calvinoAzProduct.NumberOfItems == null || calvinoAzProduct.NumberOfItems == 1)
															{
																if (calvinoAzProduct.PackageQuantity == null || calvinoAzProduct.PackageQuantity == 1)
																{
																	if (searchRecordForResult.SourceProductVendor != "Essendant" &&
																		searchRecordForResult.SourceProductVendor != "SP Richards" &&
																		searchRecordForResult.UnitOfMeasure.ToUpper() == "EACH")
																	{
																		if (!String.IsNullOrEmpty(calvinoAzProduct.Brand)
																			&& searchRecordForResult.ProductMfgName.ToUpper() ==
																			calvinoAzProduct.Brand.ToUpper())
																		{
																			productIsAmazonMatch = true;
																		}
																		else
																		{
																			// Runs whenever the brand differs from the
																			// manufacturer name, including an empty brand, and
																			// matches if any reference returned for this
																			// marketplace and brand has the record's
																			// manufacturer name, ignoring case.
																			using (MarketplaceRepository mr = new MarketplaceRepository())
																			{
																				IQueryable<fnGetMarketplaceMfgNameReferences_Result> refrences
																					= mr.GetMarketplaceMfgNameReferences(marketplaceId, calvinoAzProduct.Brand);
																				if (refrences.Any())
																				{
																					productIsAmazonMatch = refrences
																						.Where(m => m.MfgName.ToUpper() ==
																								searchRecordForResult.ProductMfgName.ToUpper())
																						.Any();
																				}
																			}
																		}
																	}
																}
															}
														}

														// A listing already exists when a cross-reference
														// for the same parent product, marketplace and ASIN
														// is found; then nothing new is written for this
														// product.
														bool mplProductListingAlreadyExists = false;
														List<vMarketplaceProductListingXref> mplProductListings = new List<vMarketplaceProductListingXref>();

														using (MarketplaceProductListingRepository mplPlRepo = new MarketplaceProductListingRepository())
														{
															mplProductListings = mplPlRepo
																	.GetAllvMarketplaceProductListingXrefs()
																	.Where(x => x.ProductParentId == searchRecordForResult.ProductParentId.Value
																		&& x.MarketplaceId == marketplaceId
																		&& x.MarketplaceSku == calvinoAzProduct.ASIN)
																	.ToList();

															mplProductListingAlreadyExists = mplProductListings.Any();
														}

														bool insertSuccess = false;

														if (!mplProductListingAlreadyExists)
														{
															if (productIsAmazonMatch)
															{
																// In an ERROR group the first successful write for a
																// result repairs the record's own cross-reference in
																// place with the ASIN. Any later product gets a new
																// listing, so three unmatched new ASINs give one
																// update and two inserts.
																if (numberOfProductsMatched == 0 && marketplaceGroup.StatusName == "ERROR")
																{
																	// Only commit the first ASIN that matches.
																	using (MarketplaceProductListingRepository mplPlRepo = new MarketplaceProductListingRepository())
																	{
																		insertSuccess = mplPlRepo.UpdateMarketplaceProductListingXref(
																			searchRecordForResult.MarketplaceProductListingXrefId, productListingSourceIdForUpcSearch,
																			calvinoAzProduct.ASIN, null, verifiedProductListingStatusId, null, null,
																			General.ProcessorUserId, out error);
																	}
																}
																else
																{
																	insertSuccess = InsertMarketplaceProductListing(marketplaceId,
																		searchRecordForResult.ProductParentId.Value, searchRecordForResult.MfgPartNo,
																		calvinoAzProduct.ASIN, productListingSourceIdForUpcSearch,
																		verifiedProductListingStatusId, out error);
																}
															}
															else
															{
																if (numberOfProductsMatched == 0 && marketplaceGroup.StatusName == "ERROR")
																{
																	// Only commit the first ASIN that doesn't match so it stays in the list.
																	using (MarketplaceProductListingRepository mplPlRepo = new MarketplaceProductListingRepository())
																	{
																		insertSuccess = mplPlRepo.UpdateMarketplaceProductListingXref(
																			searchRecordForResult.MarketplaceProductListingXrefId, productListingSourceIdForUpcSearch,
																			calvinoAzProduct.ASIN, null, unverifiedProductListingStatusId, null, null,
																			General.ProcessorUserId, out error);
																	}
																}
																else
																{
																	insertSuccess = InsertMarketplaceProductListing(marketplaceId,
																		searchRecordForResult.ProductParentId.Value, searchRecordForResult.MfgPartNo,
																		calvinoAzProduct.ASIN, productListingSourceIdForUpcSearch,
																		unverifiedProductListingStatusId, out error);
																}
															}

															// Counts successful writes whether or not the
															// product matched, which is what the ERROR-group
															// check above relies on.
															if (insertSuccess)
															{
																numberOfProductsMatched++;
															}

															if (!String.IsNullOrEmpty(error))
															{
																this.AddError(String.Concat("Error processing listing for XrefId ", searchRecordForResult.MarketplaceProductListingXrefId.ToString(), ": ", error));
															}

															// Holds the outcome of the last write for this
															// result, so a failing final write keeps the search
															// history row from being logged.
															processSearchRecord = insertSuccess;
														}
														else
														{
															numberOfInactiveMatches++;

															// Only in UNVERIFIED groups, and only when the
															// existing row is the record's own cross-reference,
															// is it set to verified; the source id is passed as
															// null here.
															if (marketplaceGroup.StatusName == "UNVERIFIED" && productIsAmazonMatch)
															{
																if (mplProductListings
																		.Where(l => l.MarketplaceProductListingXrefId == searchRecordForResult.MarketplaceProductListingXrefId)
																		.Any())
																{
																	bool updateListingSuccess = false;
																	using (MarketplaceProductListingRepository mplPlRepo = new MarketplaceProductListingRepository())
																	{
																		updateListingSuccess = mplPlRepo.UpdateMarketplaceProductListingXref(
																			searchRecordForResult.MarketplaceProductListingXrefId,
																			null, calvinoAzProduct.ASIN, null, verifiedProductListingStatusId, null, null,
																			General.ProcessorUserId, out error);
																	}

																	if (!String.IsNullOrEmpty(error))
																	{
																		this.AddError(String.Concat("Error processing listing for XrefId ", searchRecordForResult.MarketplaceProductListingXrefId.ToString(), ": ", error));
																	}

																	processSearchRecord = updateListingSuccess;
																}
															}
														}
													}
													else
													{
														// Bundles are counted for the history log but never
														// written as listings.
														numberOfProductBundles++;
													}
												}
											}

											// A result with no products leaves this true, so the
											// search is still logged with zero counts.
											if (processSearchRecord)
											{
												try
												{
													using (MarketplaceRepository mr = new MarketplaceRepository())
													{
														mr.LogMarketplaceProductListingSearch((int)searchRecordForResult.ProductParentId, 4, DateTime.Now, result.status,
															responseError, numberOfProducts, numberOfProductBundles, numberOfProductsMatched);
													}
												}
												catch (Exception ex)
												{
													this.AddError("Error occurred attempting to save search history");
												}
											}
										}
										catch (Exception ex)
										{
											// A failure on one result is recorded and the loop
											// moves on to the next result in the batch.
											string exMessage = ex.Message;
											this.AddError(String.Concat("Error processing search result: ", exMessage));
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures outside the per-result handling, such as loading the records or calling
				// the integration client, end the whole pass with one error.
				AddError("Caught Exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Creates the chain a new marketplace SKU needs: it resolves the sales channel, finds or
		/// creates the ProductListing for the parent product, adds an inactive
		/// ProductListingSalesChannel with a generated seller SKU, then inserts the
		/// cross-reference. Any failing step returns false with a message in error.
		/// </summary>
		private bool InsertMarketplaceProductListing(Int32 marketplaceId, Int32 productParentId, String mfgPartNo,
			String marketplaceSku, Int32 sourceId, Int32 statusId, out String error)
		{
			error = null;
			bool success = false;

			try
			{
				String marketplaceName = null;
				using (MarketplaceRepository mr = new MarketplaceRepository())
				{
					marketplaceName = mr.FindById(marketplaceId).Name;
				}

				Nullable<int> salesChannelId = null;
				using (SalesChannelRespository scr = new SalesChannelRespository())
				{
					// The marketplace named Amazon uses the active channel with the specific name
					// below, and other marketplaces need exactly one active channel. No channel or
					// several channels throws, and the outer catch reports it as a SKU mapping
					// error.
					if (marketplaceName == "Amazon")
					{
						salesChannelId = scr.All.Where(
							s => s.MarketplaceId == marketplaceId && s.Active == true
							&& s.Name == "Amazon RenroTix").SingleOrDefault().SalesChannelId;
					}
					else
					{
						salesChannelId = scr.All.Where(
							s => s.MarketplaceId == marketplaceId && s.Active == true).SingleOrDefault().SalesChannelId;
					}
				}

				Nullable<int> listingId;
				Nullable<int> productListingSalesChannelId = null;

				try
				{
					ProductListing productListing = null;
					using (ProductListingRepository plr = new ProductListingRepository())
					{
						productListing = plr.FindByProductParentId(productParentId);
					}

					// A parent product without a listing gets a new one; the id returned by
					// InsertOrUpdate is used for the seller SKU and the channel row.
					if (productListing == null)
					{
						productListing = new ProductListing
						{
							ObjectState = ObjectState.Added,
							CreateDate = DateTime.Now,
							CreateUser = General.ProcessorUserId,
							ModifyDate = DateTime.Now,
							ModifyUser = General.ProcessorUserId,
							StatusModifyDate = DateTime.Now,
							ProductParentId = productParentId,
							ProductListingStatusId = 1,
							MfgPartNo = mfgPartNo
						};

						try
						{
							using (ProductListingRepository plr = new ProductListingRepository())
							{
								listingId = plr.InsertOrUpdate(productListing);
							}
						}
						catch (Exception ex)
						{
							error = "Error occurred creating ProductListing";
							return false;
						}
					}
					else
					{
						listingId = productListing.ProductListingId;
					}
				}
				catch (Exception ex)
				{
					error = "Error occurred finding ProductListingId";
					return false;
				}

				try
				{
					int existingSalesChannelListingsCount = 0;
					int? productListingStatusId;
					using (ProductListingRepository plr = new ProductListingRepository())
					{
						// Looks up the status described as NEW, ignoring case; it must exist once,
						// or the Value access and the catch below return false.
						productListingStatusId = plr.AllActiveProductListingStatuses.Where(s => s.Description.ToUpper() == "NEW")
							.SingleOrDefault().ProductListingStatusId;

						if (plr.AllvProductListingsForProductParentId(productParentId).Where(l => l.SalesChannelId == salesChannelId).Any())
						{
							existingSalesChannelListingsCount = plr.AllvProductListingsForProductParentId(productParentId)
								.Where(l => l.SalesChannelId == salesChannelId).Count();
						}
					}

					// The seller SKU is a fixed prefix plus the listing id, with a suffix one past
					// the count of existing listings on this channel, so listing 1234 with two
					// existing entries gets the suffix -3.
					String sellerSku = (existingSalesChannelListingsCount == 0) ?
						String.Concat("CALVINO", listingId.ToString()) :
						String.Concat("CALVINO", listingId.ToString(), "-", (existingSalesChannelListingsCount + 1).ToString());

					// The channel entry starts inactive with zero quantity and price.
					ProductListingSalesChannel productListingSalesChannel = new ProductListingSalesChannel
					{
						ObjectState = ObjectState.Added,
						CreateDate = DateTime.Now,
						CreateUser = General.ProcessorUserId,
						ModifyDate = DateTime.Now,
						ModifyUser = General.ProcessorUserId,
						ProductListingId = listingId.Value,
						SalesChannelId = salesChannelId.Value,
						SellerSku = sellerSku,
						Quantity = 0,
						ListPrice = 0,
						StatusModifyDate = DateTime.Now,
						Active = false,
						ManualListing = false,
						AllowBackOrders = false,
						ProductListingStatusId = productListingStatusId.Value
					};

					using (ProductListingSalesChannelRepository psr = new ProductListingSalesChannelRepository())
					{
						productListingSalesChannelId = psr.InsertOrUpdate(productListingSalesChannel);
					}
				}
				catch (Exception ex)
				{
					error = "Error occurred creating ProductListingSalesChannel";
					return false;
				}

				// Without a channel entry id the cross-reference is not inserted and the method
				// returns false with error left null.
				if (productListingSalesChannelId.HasValue)
				{
					using (MarketplaceProductListingRepository mplPlRepo = new MarketplaceProductListingRepository())
					{
						success = mplPlRepo.InsertMarketplaceProductListingXref(marketplaceId, marketplaceSku, null, sourceId,
							productListingSalesChannelId.Value, statusId, General.ProcessorUserId, out error);
					}
				}
			}
			catch (Exception ex)
			{
				error = String.Concat("Error occurred creating Marketplace SKU Mapping: ", ex.Message);
				return false;
			}

			return success;
		}

		/// <summary>
		/// Loads listings needing attributes, groups them by marketplace and attribute name,
		/// fetches product data for their ASINs in batches of five, and stores each non-empty brand
		/// as that group's attribute value.
		/// </summary>
		private void ProcessAmazonListingsNeedingAttributes()
		{
			ReportStatus(0, "Fetching Amazon Listings needing Attributes");

			try
			{
				List<spGetMarketplaceListingsNeedingAttributes_Result> records = null;
				using (MarketplaceRepository mr = new MarketplaceRepository())
				{
					records = mr.GetMarketplaceListingsNeedingAttributes();
				}

				if (records != null)
				{
					ReportStatus(0, String.Concat("Processing ",
						records.Count.ToString(), " records"));

					var combinedRecords = records.GroupBy(a => new
					{
						a.MarketplaceId,
						a.MarketplaceName,
						a.AttributeName
					})
					.Select(g =>
							new
							{
								MarketplaceId = g.Key.MarketplaceId,
								MarketplaceName = g.Key.MarketplaceName,
								AttributeName = g.Key.AttributeName,
								Records = g.ToList()
							});

					foreach (var attributeGroup in combinedRecords)
					{
						int marketplaceId = attributeGroup.MarketplaceId;
						String attributeName = attributeGroup.AttributeName;

						for (int i = 0; i < attributeGroup.Records.Count; i += 5)
						{
							if (i % 10 == 0)
							{
								ReportStatus(0, String.Concat(i.ToString(), " Listing processed"));
							}

							String error = null;

							IEnumerable<spGetMarketplaceListingsNeedingAttributes_Result> searchRecords
										= attributeGroup.Records.Skip(i).Take(5);

							// A null list means the request failed; the error is recorded and this
							// batch writes nothing, while later batches still run.
							List<CalvinoAmazonProduct> calvinoAzProducts
								= azIntegrationClient.GetCalvinoAmazonProductsForAsins(
									searchRecords.Select(r => r.MarketplaceSku).ToList(), out error);

							if (calvinoAzProducts == null)
							{
								AddError(String.Concat("Error retrieving products for ASINs: ", error));
							}

							if (calvinoAzProducts != null)
							{
								foreach (CalvinoAmazonProduct calvinoAzProduct in calvinoAzProducts)
								{
									String marketplaceSku = calvinoAzProduct.ASIN;
									String productManufacturer = calvinoAzProduct.Manufacturer;
									String productBrand = calvinoAzProduct.Brand;

									// The brand is written whatever attribute name the group
									// carries.
									if (!String.IsNullOrEmpty(productBrand))
									{
										using (MarketplaceRepository mr = new MarketplaceRepository())
										{
											mr.UpdateMarketplaceListingAttribute(marketplaceId, marketplaceSku,
												attributeName, productBrand, null, General.ProcessorUserId);
										}
									}
								}
							}
						}
					}
				}
			}
			catch (MarketplaceWebServiceProductsException ex)
			{
				// Service exceptions are reported with their status, error code, request id and
				// raw XML; any exception ends the whole pass.
				AddError("Caught Exception Retrieving Products: " + ex.Message + 
					" Response Status Code: " + ex.StatusCode + 
					" Error Code: " + ex.ErrorCode + "Error Type: " + ex.ErrorType + 
					" Request ID: " + ex.RequestId + "\nXML: " + ex.XML + 
					"\nResponseHeaderMetadata: " + ex.ResponseHeaderMetadata);
			}
			catch (Exception exception)
			{
				AddError("Caught Exception: " + exception.Message);
			}
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Builds the service configuration and client only once per instance, but recreates the
		/// integration client whenever it has been cleared.
		/// </summary>
		private void SetupTaskAndWebService()
		{
			if (!_webServiceSetup)
			{
				config = new MarketplaceWebServiceProductsConfig();
				config.ServiceURL = amazonServicesUrl;
				config.SetUserAgentHeader(applicationName, applicationVersion, "C#", "<Parameter 1>", "<Parameter 2>");

				service = new MarketplaceWebServiceProductsClient(accessKeyId, secretAccessKey, config);
				_webServiceSetup = true;
			}

			if (azIntegrationClient == null)
			{
				azIntegrationClient = new AmazonMarketplaceWebServiceClient();
			}
		}

		#endregion


		#region Stub methods

		/// <summary>
		/// Has no body; all of this feed's work runs through DoWork.
		/// </summary>
		public override void ProcessFeedFile()
		{
		}

		#endregion
	}
}
