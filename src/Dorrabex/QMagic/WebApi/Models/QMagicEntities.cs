/*
 * Opens the QMagic database through Entity Framework, with one queryable, savable set per entity
 * class, and takes table names unchanged from the class names.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Dorrabex.QMagic.WebApi.Models
{
    public class QMagicEntities : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF require that connection string in configuration and throw if
        /// it is absent, instead of building a database by convention.
        /// </summary>
        public QMagicEntities()
            : base("name=QMagicEntities")
        {
        }

        /// <summary>
        /// Without this removal EF would look for pluralized tables such as qmBranches.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Table names equal the entity class names.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }

        /// <summary>
        /// qmSurveyFill has no set here, but it enters the model through qmTicket's collection and
        /// so also maps to a table named after its class.
        /// </summary>
        public DbSet<qmAppointment> qmAppointment { get; set; }
        public DbSet<qmBranch> qmBranch { get; set; }
        public DbSet<qmChat> qmChat { get; set; }
        public DbSet<qmConfig> qmConfig { get; set; }
        public DbSet<qmConnection> qmConnection { get; set; }
        public DbSet<qmCounterDisplay> qmCounterDisplay { get; set; }
        public DbSet<qmCustomer> qmCustomer { get; set; }
        public DbSet<qmDigitalSignage> qmDigitalSignage { get; set; }
        public DbSet<qmInterface> qmInterface { get; set; }
        public DbSet<qmKiosk> qmKiosk { get; set; }
        public DbSet<qmMacro> qmMacro { get; set; }
        public DbSet<qmMainDisplay> qmMainDisplay { get; set; }
        public DbSet<qmMainDisplayFlash> qmMainDisplayFlash { get; set; }
        public DbSet<qmMDResponsibility> qmMDResponsibility { get; set; }
        public DbSet<qmScreenDesign> qmScreenDesign { get; set; }
        public DbSet<qmSegment> qmSegment { get; set; }
        public DbSet<qmService> qmService { get; set; }
        public DbSet<qmStatus> qmStatus { get; set; }
        public DbSet<qmTerminal> qmTerminal { get; set; }
        public DbSet<qmTerminalConnection> qmTerminalConnection { get; set; }
        public DbSet<qmTicket> qmTicket { get; set; }
        public DbSet<qmTicketHistory> qmTicketHistory { get; set; }
        public DbSet<qmTransfer> qmTransfer { get; set; }
        public DbSet<qmTransferRule> qmTransferRule { get; set; }
        public DbSet<qmTransferService> qmTransferService { get; set; }
        public DbSet<qmUser> qmUser { get; set; }
    }
}
