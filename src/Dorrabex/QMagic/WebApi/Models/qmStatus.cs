/*
 * Status name and color. GetStatus answers 404 for an unknown StatusID.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmStatus
    {
        [Key]
        public int StatusID { get; set; }
        public string StatusColor { get; set; }
        public string StatusName { get; set; }
    }
}
