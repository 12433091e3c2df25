/*
 * Ticket transfer between terminals, with its times held as TimeSpan values. Every column except
 * the key is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTransfer
    {
        [Key]
        public int TransferID { get; set; }
        public TimeSpan? FirstCallTime { get; set; }
        public int? TerminalID { get; set; }
        public int? TicketID { get; set; }
        public TimeSpan? TransferCallTime { get; set; }
        public bool? TransferCalled { get; set; }
        public int? TransferTerminalID { get; set; }
        public TimeSpan? TransferTime { get; set; }
    }
}
