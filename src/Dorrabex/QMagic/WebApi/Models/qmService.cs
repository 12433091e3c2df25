/*
 * Service with a prefix, an optional ticket number range and nullable time settings. Is24Hours is
 * the only required flag, and the seed data sets it for each service.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class qmService
    {
        [Key]
        public int ServiceID { get; set; }
        /// <summary>
        /// Each TimeSpan here maps to a SQL time column, so reading one back needs the provider to
        /// return a TimeSpan rather than a DateTime.
        /// </summary>
        public TimeSpan? AvgWaitingTime { get; set; }
        public bool Is24Hours { get; set; }
        public TimeSpan? PauseEnd { get; set; }
        public TimeSpan? PauseStart { get; set; }
        public bool? Repeatable { get; set; }
        public TimeSpan? Reset2Time { get; set; }
        public TimeSpan? ResetTime { get; set; }
        public int? ScreenDesignID { get; set; }
        public string ServiceCode { get; set; }
        public string ServiceName { get; set; }
        public string ServicePrefix { get; set; }
        public int? TicketFinishNumber { get; set; }
        public int? TicketStartNumber { get; set; }
        public TimeSpan? WorkTimeFinish { get; set; }
        public TimeSpan? WorkTimeStart { get; set; }
    }
}
