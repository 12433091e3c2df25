/*
 * Chat message between two users at two terminals. Every column except Message is non-nullable, so
 * EF expects a value in each of them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmChat
    {
        [Key]
        public int ChatID { get; set; }
        public string Message { get; set; }
        public int ReceiverTerminalID { get; set; }
        public int ReceiverUserID { get; set; }
        public DateTime SendDate { get; set; }
        public int SenderTerminalID { get; set; }
        public int SenderUserID { get; set; }
    }
}
