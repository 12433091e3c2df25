/*
 * A user's open connection at a terminal. The tests expect a new ConnectionID to replace that
 * terminal's earlier ones.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmTerminalConnection
    {
        [Key]
        public int TerminalConnectionID { get; set; }
        public string ConnectionID { get; set; }
        public int TerminalID { get; set; }
        public int UserID { get; set; }
    }
}
