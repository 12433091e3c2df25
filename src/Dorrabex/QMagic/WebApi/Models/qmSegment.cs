/*
 * Segment within a service, with its own prefix and ticket number range. Both ends of the range
 * are required here, while qmService allows null for both.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmSegment
    {
        [Key]
        public int SegmentID { get; set; }
        public TimeSpan? AvgWaitingTime { get; set; }
        public string SegmentName { get; set; }
        public string SegmentPrefix { get; set; }
        public int? SegmentPriority { get; set; }
        public int ServiceID { get; set; }
        public int TicketFinishNumber { get; set; }
        public int TicketStartNumber { get; set; }
    }
}
