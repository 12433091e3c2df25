/*
 * Screen or ticket design. GetTicketBMPAddress returns its DesignSource, and the ticket-design
 * list holds the rows with DesignType 3.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmScreenDesign
    {
        [Key]
        public int ScreenDesignID { get; set; }
        public DateTime? CreationDate { get; set; }
        public string DesignName { get; set; }
        public string DesignSource { get; set; }
        public int? DesignType { get; set; }
        public DateTime? LastEditDate { get; set; }
    }
}
