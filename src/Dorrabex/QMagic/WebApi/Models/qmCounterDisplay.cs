/*
 * Settings for one counter display, tied to a terminal and an interface line by the two required
 * IDs. All display options are nullable.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmCounterDisplay
    {
        [Key]
        public int CounterDisplayID { get; set; }
        public bool? ArabicTime { get; set; }
        public int? ArrowDirection { get; set; }
        public int? Contrast { get; set; }
        public int? DimmingTime { get; set; }
        /// <summary>
        /// DisplayID is separate from the key. The tests list displays by it: 21 and 22 for
        /// interface 1, and 23 for terminal 1 on interface 2.
        /// </summary>
        public int? DisplayID { get; set; }
        public int? FakeID { get; set; }
        public int? FlashCount { get; set; }
        public int? ImageMethod { get; set; }
        public int InterfaceID { get; set; }
        public string LogoIMG { get; set; }
        public string Model { get; set; }
        public string Protocol { get; set; }
        public bool? RightToLeft { get; set; }
        public string ScrollMessage { get; set; }
        public int? ScrollMessageTime { get; set; }
        public bool? ShowServiceCode { get; set; }
        public bool? ShowTerminalNo { get; set; }
        public string StandartFont { get; set; }
        public int TerminalID { get; set; }
    }
}
