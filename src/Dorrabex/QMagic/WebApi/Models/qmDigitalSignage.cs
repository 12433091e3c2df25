/*
 * Digital signage device of a branch, found by IP address. A null ScreenDesignID means it names no
 * qmScreenDesign row.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmDigitalSignage
    {
        [Key]
        public int DigitalSignageID { get; set; }
        public int BranchID { get; set; }
        public string DigitalSignageLocation { get; set; }
        public string DigitalSignageName { get; set; }
        public string IPAddress { get; set; }
        public int? PortNumber { get; set; }
        public string QoSLock { get; set; }
        public int? ScreenDesignID { get; set; }
    }
}
