using System.Collections.Generic;
using System.Linq;
using VaultDbModel;

namespace VaultDataLayer.Repositories
{
    /// <summary>
    /// The vendors' invoices and credits.
    /// </summary>
    public class VendorInvoiceStatementRepository : RepositoryBase
    {
        /// <summary>
        /// The vendor's statements of the invoice number, purchase order number and type.
        /// </summary>
        public IEnumerable<VendorInvoiceStatement> FindByVendorInvoiceNoPoNo(int vendorId, string invoiceNo, string poNo, string invoiceType)
        {
            return Context.VendorInvoiceStatements.Where(s => s.VendorId == vendorId && s.InvoiceNo == invoiceNo && s.ReferencePoNo == poNo
                && s.InvoiceType == invoiceType).ToList();
        }

        public void InsertOrUpdate(VendorInvoiceStatement statement)
        {
            Save(statement, statement.ObjectState);
        }
    }
}
