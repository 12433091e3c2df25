/*
 * Appointment row: a database-generated key and an integer CheckInTime.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmAppointment
    {
        [Key]
        public int AppointmentID { get; set; }
        public int CheckInTime { get; set; }
    }
}
