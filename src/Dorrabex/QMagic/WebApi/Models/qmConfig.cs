/*
 * Row of nullable settings. MobileFeedbackOn is a three-state flag, so a null value is distinct
 * from false.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmConfig
    {
        [Key]
        public int ConfigID { get; set; }
        public string HQIP { get; set; }
        public string MobileDescription { get; set; }
        public bool? MobileFeedbackOn { get; set; }
        public string MobileSenderID { get; set; }
        public string MobileServerKey { get; set; }
        public string MobileTitle { get; set; }
    }
}
