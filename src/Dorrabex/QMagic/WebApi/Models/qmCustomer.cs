/*
 * Customer record whose contact, device-token and login fields are all nullable strings. The tests
 * look customers up by CustomerID, UniqueID or HCID.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmCustomer
    {
        [Key]
        public int CustomerID { get; set; }
        public string Address { get; set; }
        public string Country { get; set; }
        public string DeviceToken { get; set; }
        public string DeviceToken2 { get; set; }
        public string EMail { get; set; }
        public string GeneralNote { get; set; }
        public string HCID { get; set; }
        public string Name { get; set; }
        public string OTPCode { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public string Surname { get; set; }
        public string UniqueID { get; set; }
    }
}
