/*
 * Branch row that qmTicket references by BranchID. Only the key is required, and every other
 * column may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmBranch
    {
        [Key]
        public int BranchID { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public int? CentralBranchID { get; set; }
        public DateTime? CreationDate { get; set; }
        public string IPAddress { get; set; }
        public int? PortNumber { get; set; }
    }
}
