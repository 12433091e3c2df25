/*
 * One action taken on a ticket at a terminal, with a required start time and an optional end time.
 * TakedAction holds the action as text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTicketHistory
    {
        [Key]
        public int TicketHistoryID { get; set; }
        public DateTime? ActionEndTime { get; set; }
        public DateTime ActionTime { get; set; }
        public bool? IsCalled { get; set; }
        public string TakedAction { get; set; }
        public int TerminalID { get; set; }
        public int TicketID { get; set; }
    }
}
