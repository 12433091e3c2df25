/*
 * Member of a transfer rule group with a required IsTerminal flag. Terminals carry the group key
 * in TransferRuleGroupID.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTransferRule
    {
        [Key]
        public int TransferRuleID { get; set; }
        public bool IsTerminal { get; set; }
        public int TransferID { get; set; }
        public int TransferRuleGroupID { get; set; }
    }
}
