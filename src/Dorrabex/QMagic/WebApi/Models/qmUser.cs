/*
 * Staff account. LoginUser takes Username and Password, and a failed login comes back as a user
 * with UserID 0, which the Basic handler depends on.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmUser
    {
        [Key]
        public int UserID { get; set; }
        public string CorporateNumber { get; set; }
        public int? CreatedUserID { get; set; }
        public DateTime? CreationDate { get; set; }
        public string FullName { get; set; }
        public string Gender { get; set; }
        public string Password { get; set; }
        public string ProfilePicture { get; set; }
        public int? UserRoleID { get; set; }
        public string Username { get; set; }
    }
}
