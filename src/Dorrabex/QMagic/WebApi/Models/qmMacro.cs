/*
 * Named macro whose content is stored as a string in XMLField.
 */
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmMacro
    {
        [Key]
        public int MacroID { get; set; }
        public string MacroName { get; set; }
        public string XMLField { get; set; }
    }
}
