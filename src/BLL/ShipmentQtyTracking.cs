/*
 * Plain data holders: a shipment record with a tracking number, carrier, ship date, part number
 * and quantities shipped and used, plus a thread status with three strings.
 */
using System;

namespace SyteFen.BLL
{
    public class ShipmentQtyTracking
    {
        public string TrackingNo;
        public string CarrierCode;
        public DateTime ShipDate;
        public string MfgPartNo;
        public int QtyShipped;
        public int QtyUsed;

        public ShipmentQtyTracking()
        {
        }

        public ShipmentQtyTracking(string trackingNo, string carrierCode, DateTime shipDate, string mfgPartNo, int qtyShipped, int qtyUsed)
        {
            TrackingNo = trackingNo;
            CarrierCode = carrierCode;
            ShipDate = shipDate;
            MfgPartNo = mfgPartNo;
            QtyShipped = qtyShipped;
            QtyUsed = qtyUsed;
        }
    }

	/// <summary>
	/// Each string starts empty rather than null, so it can be read or concatenated before being
	/// assigned.
	/// </summary>
	internal class ThreadStatus
	{
		public string WorkerDescription = string.Empty;
		public string WorkerName = string.Empty;
		public string Message = string.Empty;

		public ThreadStatus()
		{

		}
	}
}
