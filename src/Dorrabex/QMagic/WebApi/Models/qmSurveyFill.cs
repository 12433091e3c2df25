/*
 * Survey fill of a ticket, collected by qmTicket through TicketID.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmSurveyFill
    {
        [Key]
        public int SurveyFillID { get; set; }
        public int TicketID { get; set; }
    }
}
