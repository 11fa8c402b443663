/*
 * Turns one parsed row of the vendor price and availability CSV into typed values, then writes
 * them back out as a single comma-delimited line for the bulk import. The row constructor reads
 * fixed column positions. It converts prices, weight and on-hand counts to numbers and splits the
 * dimensions text into three capped measures. Any parse exception marks the whole row as failed
 * instead of stopping the caller. ToCsv then writes either the full 23-column line or nothing,
 * depending on that flag. CsvField strips separators from each text value on the way out.
 */
using System;
using System.Linq;
using System.Text;
using Calvino.EnterpriseLibrary.ReadWriteCsv;

namespace SyteFen
{
    /// <summary>
    /// Holds one vendor row; processingError is the string "false" only when every parse in the row
    /// constructor succeeded, and ToCsv writes data only in that case.
    /// </summary>
    class CsvSuppliesNetworkPriceAvailabilityFile
    {
        /// <summary>
        /// Leaves every property at its default, including processingError as null; ToCsv calls
        /// ToLower on that property, so it must be set before ToCsv is called on an instance built
        /// this way.
        /// </summary>
        public CsvSuppliesNetworkPriceAvailabilityFile()
        {
        }

        public CsvSuppliesNetworkPriceAvailabilityFile(CsvRow CR)
        {
            // A null or empty row reads no fields at all and only sets processingError to "true",
            // so ToCsv later returns an empty builder for it.
            if (CR != null && CR.Count > 0)
            {
                try
                {
                    // productName is read from index 20, so a row needs at least 21 fields; a
                    // shorter row throws on this first read and lands in the catch with every
                    // other property still at its default.
                    productName = CR[20];                       //ProductName
                    referenceNumber = CR[0];                    //referenceNumber
                    oemNumber = CR[1];                          //oemNumber
                    // decimal.Parse and int.Parse use the current culture and throw on blank or
                    // non-numeric text, so an empty cost cell sends the row to the catch;
                    // properties assigned before the failing field keep their values, but
                    // processingError becomes "true".
                    retail = decimal.Parse(CR[2]);              //retail
                    cost = decimal.Parse(CR[3]);                //cost
                    consumerCopy = CR[4];                       //consumerCopy
                    productTypeNew = CR[5];                     //productTypeNew
                    productLongDescription = CR[6];             //productLongDescription
                    manufacturer = CR[7];                       //manufacturer
                    mac = CR[8];                                //mac
                    uom = CR[9];                                //uom

                    dimensions = CR[10];                        //dimensions
                    //  Must convert the dimensions to Length, Width and Height
                    //  Format is 39.900x22.500x20.000
                    if (dimensions.Contains("x"))
                    {
                        // "39.900x22.500x20.000" splits into three parts; a value such as "10x20"
                        // gives only two, so reading dims[2] throws and the whole row fails rather
                        // than getting a height of 0.
                        string[] dims = dimensions.Split('x');

                        decimal result;

                        if (decimal.TryParse(dims[0], out result))
                        {
                            // Each measure is capped at 160 and unparsable text gives 0 without
                            // failing the row, e.g. "200x22.5xabc" yields length 160, width 22.5,
                            // height 0.
                            length = result < 160 ? result : 160;
                        }
                        else
                        {
                            length = 0;
                        }

                        if (decimal.TryParse(dims[1], out result))
                        {
                            width = result < 160 ? result : 160;
                        }
                        else
                        {
                            width = 0;
                        }

                        if (decimal.TryParse(dims[2], out result))
                        {
                            height = result < 160 ? result : 160;
                        }
                        else
                        {
                            height = 0;
                        }
                    }
                    else
                    {
                        // Without an "x" the raw text is still kept in dimensions, but all three
                        // measures are 0.
                        length = 0; 
                        width = 0;
                        height = 0;
                    }

                    sellWeight = decimal.Parse(CR[11]);         //sellWeight
                    productCategory = CR[12];                   //productCategory
                    productType = CR[13];                       //productType
                    qohStl = int.Parse(CR[14]);                 //qohStl
                    qohCar = int.Parse(CR[15]);                 //qohCar
                    qohDal = int.Parse(CR[16]);                 //qohDal
                    qohFrn = int.Parse(CR[17]);                 //qohFrn
                    upc = CR[18];                               //upc
                    countryOfOrigin = CR[19];                   //countryOfOrigin

                    // Set only after the last parse, so an exception anywhere above leaves this at
                    // "true" through the catch.
                    processingError = "false";

                    //  Leave some room for error as there are several fields we are parsing... No need to trap each one, just the parse
                }
                catch(Exception)
                {
                    processingError = "true";
                }
            }
            else
            {
                processingError = "true";
            }
        }

        public string referenceNumber { get; set; }
        public string oemNumber { get; set; }
        public decimal retail { get; set; }
        public decimal cost { get; set; }
        public string consumerCopy { get; set; }
        public string productTypeNew { get; set; }
        public string productLongDescription { get; set; }
        public string manufacturer { get; set; }
        public string mac { get; set; }
        public string uom { get; set; }
        public string dimensions { get; set; }
        public decimal height { get; set; }
        public decimal length { get; set; }
        public decimal width { get; set; }
        public decimal sellWeight { get; set; }
        public string productCategory { get; set; }
        public string productType { get; set; }
        public int qohStl { get; set; }
        public int qohCar { get; set; }
        public int qohDal { get; set; }
        public int qohFrn { get; set; }
        public string upc { get; set; }
        public string countryOfOrigin { get; set; }
        public string productName { get; set; }
        public string processingError { get; set; }

        // the bulk import splits each row at every comma and reads one row a line, so a field keeps none
        private static string CsvField(string value)
        {
            // A null value stays null and adds nothing between the commas; e.g. "Box, 12\r\nct"
            // becomes "Box  12  ct", each removed character turning into one space.
            return value == null ? null : value.Replace(",", " ").Replace("\r", " ").Replace("\n", " ");
        }

        public StringBuilder ToCsv()
        {
            string HD = ",";
            StringBuilder sbHeader = new StringBuilder();

            // A failed row returns an empty builder, and the caller still writes it as a row with
            // no text.
            if(processingError.ToLower() == "false")
            {
                sbHeader.Append(CsvField(referenceNumber) + HD);
                sbHeader.Append(CsvField(oemNumber) + HD);
                // Numbers are not passed through CsvField; decimal keeps its parsed scale, so a
                // cost read as "39.900" is written as 39.900.
                sbHeader.Append(retail + HD);
                sbHeader.Append(cost + HD);
                sbHeader.Append(CsvField(consumerCopy) + HD);
                // productName goes in the sixth output column, which CreateExportFile's header
                // names EShortDescription; the output order follows that header, not the input
                // column order.
                sbHeader.Append(CsvField(productName) + HD);
                sbHeader.Append(CsvField(productLongDescription) + HD);
                sbHeader.Append(CsvField(manufacturer) + HD);
                sbHeader.Append(CsvField(mac) + HD);
                sbHeader.Append(CsvField(uom) + HD);
                sbHeader.Append(CsvField(dimensions) + HD);
                sbHeader.Append(length + HD);
                sbHeader.Append(width + HD);
                sbHeader.Append(height + HD);
                sbHeader.Append(sellWeight + HD);
                sbHeader.Append(CsvField(productCategory) + HD);
                sbHeader.Append(CsvField(productType) + HD);
                sbHeader.Append(qohStl + HD);
                sbHeader.Append(qohCar + HD);
                sbHeader.Append(qohDal + HD);
                sbHeader.Append(qohFrn + HD);
                sbHeader.Append(CsvField(upc) + HD);
                // The last value has no trailing comma, so a full line has 23 fields, the same
                // count as the header names.
                sbHeader.Append(CsvField(countryOfOrigin));
            }

            return sbHeader;
        }
    }
}
