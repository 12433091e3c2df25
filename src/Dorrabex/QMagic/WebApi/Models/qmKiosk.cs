/*
 * Kiosk of a branch, found by IPAddress. A null ScreenDesignID makes the kiosk-design lookup
 * answer with a design named "404 Not Found".
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmKiosk
    {
        [Key]
        public int KioskID { get; set; }
        public int BranchID { get; set; }
        public string IPAddress { get; set; }
        public string KioskLocation { get; set; }
        public string KioskName { get; set; }
        public int? PortNumber { get; set; }
        public string QoSLock { get; set; }
        public int? ScreenDesignID { get; set; }
    }
}
