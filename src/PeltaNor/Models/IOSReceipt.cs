/*
 * Holds an iOS store receipt: its store, transaction id and raw payload.
 */
using System;
using Segment.Serialization;

namespace PeltaNor.Models
{
    [Serializable]
    public class IOSReceipt
    {
        public string Store { get; set; }
        public string TransactionID { get; set; }
        public string Payload { get; set; }
    }
}
