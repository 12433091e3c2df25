/*
 * Ticket transfer to a segment, loaded by qmTicket through its qmTransferService collection by
 * TicketID. As in qmTransfer, every column except the key is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTransferService
    {
        [Key]
        public int TransferServiceID { get; set; }
        public int? CalledTerminalID { get; set; }
        public TimeSpan? FirstCallTime { get; set; }
        public int? TerminalID { get; set; }
        public int? TicketID { get; set; }
        public TimeSpan? TransferCallTime { get; set; }
        public bool? TransferCalled { get; set; }
        public int? TransferSegmentID { get; set; }
        public TimeSpan? TransferTime { get; set; }
    }
}
