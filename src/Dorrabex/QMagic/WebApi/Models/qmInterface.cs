/*
 * Interface row of a branch. Counter displays and main display responsibilities refer to it
 * through InterfaceID.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmInterface
    {
        [Key]
        public int InterfaceID { get; set; }
        public int? BranchID { get; set; }
        public string IPAddress { get; set; }
        public string InterfaceName { get; set; }
        public int? LineNumber { get; set; }
        public string Protocol { get; set; }
    }
}
