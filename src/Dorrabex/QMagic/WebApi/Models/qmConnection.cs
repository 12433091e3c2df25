/*
 * Device connection token. The kiosk test expects a reconnect to leave one row that holds the
 * newer token.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmConnection
    {
        [Key]
        public int ConnectionID { get; set; }
        public int DeviceID { get; set; }
        public string DeviceType { get; set; }
        public string Token { get; set; }
    }
}
