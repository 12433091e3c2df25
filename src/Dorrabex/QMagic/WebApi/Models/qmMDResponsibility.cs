/*
 * Links a terminal to a main display. The arrow lookup returns this row's ArrowDirection, for
 * example 5 for terminal 1 on display 2.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmMDResponsibility
    {
        [Key]
        public int MDResponsibilityID { get; set; }
        public int? ArrowDirection { get; set; }
        public int? FakeID { get; set; }
        public int? InterfaceID { get; set; }
        public int MainDisplayID { get; set; }
        public int TerminalID { get; set; }
    }
}
