/*
 * One flash of a ticket call on a main display, and all of its IDs are required. The tests expect
 * a display's older flashes to be removed.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmMainDisplayFlash
    {
        [Key]
        public int MainDisplayFlashID { get; set; }
        public int? ArrowDirection { get; set; }
        public int MainDisplayID { get; set; }
        public int TerminalID { get; set; }
        public int TicketID { get; set; }
    }
}
