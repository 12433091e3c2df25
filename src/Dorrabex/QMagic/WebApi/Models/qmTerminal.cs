/*
 * Terminal of a branch, looked up in the tests by TerminalID, IPAddress or BranchID. An unknown ID
 * or address gives back a terminal whose ID is 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTerminal
    {
        [Key]
        public int TerminalID { get; set; }
        public int? AutoTransferTerminalID { get; set; }
        public int BranchID { get; set; }
        /// <summary>
        /// These nullable StatusID columns hold qmStatus keys as plain values. No navigation
        /// property ties them to qmStatus, so EF knows no relationship for them.
        /// </summary>
        public int? BreakStatusID { get; set; }
        public int? CloseStatusID { get; set; }
        public int? ExitStatusID { get; set; }
        public int? Floor { get; set; }
        public string IPAddress { get; set; }
        public int? MacroID { get; set; }
        public int? NextCallStatusID { get; set; }
        public int? NoShowStatusID { get; set; }
        public int? ParkStatusID { get; set; }
        public int? ReadyStatusID { get; set; }
        public int? RecallStatusID { get; set; }
        public string TerminalLocation { get; set; }
        public string TerminalName { get; set; }
        public int? TerminalNumber { get; set; }
        public int? TransferRuleGroupID { get; set; }
        public int? TransferStatusID { get; set; }
    }
}
