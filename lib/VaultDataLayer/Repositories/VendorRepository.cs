/*
 * Gives access to vendors and their unit-of-measure rules, and decides in SQL whether a vendor can
 * take an order at a given moment, returning the reason when it cannot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MySql.Data.MySqlClient;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    public class VendorRepository : RepositoryBase
    {
        public IQueryable<Vendor> All
        {
            get { return Context.Vendors; }
        }

        /// <summary>
        /// Whether the vendor is active and its system is up at the time (outside its daily down time); else why not.
        /// </summary>
        public bool VendorIsAvailable(int vendorId, DateTime at, out string errorResponse)
        {
            // Only the time of day of at is compared. The down window may wrap past midnight: with
            // From 22:00 and To 02:00, 23:30 and 01:00 are down; with From 01:00 and To 03:00,
            // only times from 01:00 up to but not including 03:00 are. An unknown vendor returns
            // no row, so FirstOrDefault gives null.
            errorResponse = Context.Database.SqlQuery<string>(
                "SELECT CASE WHEN Active = 0 THEN 'The vendor is not active.' " +
                "WHEN UnavailableFrom <= UnavailableTo AND TIME(@at) >= UnavailableFrom AND TIME(@at) < UnavailableTo " +
                "OR UnavailableFrom > UnavailableTo AND (TIME(@at) >= UnavailableFrom OR TIME(@at) < UnavailableTo) " +
                "THEN CONCAT('The vendor''s system is down from ', UnavailableFrom, ' to ', UnavailableTo, '.') ELSE '' END FROM Vendor WHERE VendorId = @vendorId",
                new MySqlParameter("@at", at), new MySqlParameter("@vendorId", vendorId)).FirstOrDefault() ?? "The vendor is unknown.";
            // Available only when the CASE reached its empty ELSE; a null From or To makes both
            // window tests unknown, so the vendor counts as up.
            return errorResponse == "";
        }

        public IEnumerable<vVendorUnitOfMeasureRule> AllVendorUnitOfMeasureRules()
        {
            return Context.Database.SqlQuery<vVendorUnitOfMeasureRule>(
                "SELECT VendorId, VendorUnitOfMeasure, ProductUnitOfMeasureId, ManualReview FROM VendorUnitOfMeasureRule").ToList();
        }
    }
}
