/*
 * Ticket row that carries its branch, service and calling terminal as references, and its surveys,
 * history and service transfers as collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTicket
    {
        [Key]
        public int TicketID { get; set; }
        public int? AppointmentID { get; set; }
        public int? AutoTransferRuleID { get; set; }
        public int BranchID { get; set; }
        public int? CalledTerminalID { get; set; }
        public int? CalledUserID { get; set; }
        public DateTime? CallingTime { get; set; }
        public int? CustomerID { get; set; }
        public DateTime? EndTime { get; set; }
        public bool? IsPrinted { get; set; }
        public bool? NoShow { get; set; }
        public DateTime PrintTime { get; set; }
        public int? SegmentID { get; set; }
        public int? ServiceID { get; set; }
        public string TicketNote { get; set; }
        public int? TicketNumber { get; set; }
        public string TicketPrefix { get; set; }
        /// <summary>
        /// ForeignKey names the scalar column EF uses for each reference. Without it EF would
        /// invent its own column name instead of using CalledTerminalID.
        /// </summary>
        [ForeignKey("BranchID")]
        public qmBranch qmBranch { get; set; }
        [ForeignKey("ServiceID")]
        public qmService qmService { get; set; }
        [ForeignKey("CalledTerminalID")]
        public qmTerminal qmTerminal { get; set; }
        /// <summary>
        /// These collections pair with each child type's TicketID property by EF's naming
        /// convention, because no attribute names the key.
        /// </summary>
        public ICollection<qmSurveyFill> qmSurveyFill { get; set; }
        public ICollection<qmTicketHistory> qmTicketHistory { get; set; }
        public ICollection<qmTransferService> qmTransferService { get; set; }
    }
}
