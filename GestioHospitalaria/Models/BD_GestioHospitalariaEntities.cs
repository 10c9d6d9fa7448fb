/*
 * Exposes the hospital database to Entity Framework as one DbSet per table, so other code queries
 * and saves entities through an instance of this context. The model is not built from these
 * classes in code. The constructor takes its connection and model from the named entry in the
 * application config, and OnModelCreating refuses Code First model building. Each set is kept in a
 * private field behind a public get/set property, which EF fills in when the context is created.
 */
namespace GestioHospitalaria.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class BD_GestioHospitalariaEntities : DbContext
    {
        /// <summary>
        /// These backing fields start as null. The DbContext base constructor assigns each one
        /// through the matching public setter, so a setter that stopped writing its field would
        /// leave that set null.
        /// </summary>
        private DbSet<AdministrarFarmac> administrarFarmac;
        private DbSet<Dosi> dosi;
        private DbSet<EstatReserva> estatReserva;
        private DbSet<Frequencia> frequencia;
        private DbSet<Habitacio> habitacio;
        private DbSet<Ingres> ingres;
        private DbSet<Medicament> medicament;
        private DbSet<Ordre> ordre;
        private DbSet<Pacient> pacient;
        private DbSet<Quirofan> quirofan;
        private DbSet<Reserva> reserva;
        private DbSet<sysdiagrams> sysDiagrams;
        private DbSet<TipusEmpleat> tipusEmpleat;
        private DbSet<TipusOrdre> tipusOrdre;
        private DbSet<Tractament> tractament;
        private DbSet<Usuari> usuari;

        /// <summary>
        /// The "name=" form makes EF look up the connection string by that name in the config file
        /// and fail if it is missing, instead of treating the text as a database name.
        /// </summary>
        public BD_GestioHospitalariaEntities()
            : base("name=BD_GestioHospitalariaEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // EF calls this only when it builds the model from code. Throwing here makes that path
            // fail at once, because the mapping must come from the metadata that the config's
            // connection string points to.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<AdministrarFarmac> AdministrarFarmac
        {
            get { return administrarFarmac; }
            set { administrarFarmac = value; }
        }
    
        public DbSet<Dosi> Dosi
        {
            get { return dosi; }
            set { dosi = value; }
        }
    
        public DbSet<EstatReserva> EstatReserva
        {
            get { return estatReserva; }
            set { estatReserva = value; }
        }
    
        public DbSet<Frequencia> Frequencia
        {
            get { return frequencia; }
            set { frequencia = value; }
        }
    
        public DbSet<Habitacio> Habitacio
        {
            get { return habitacio; }
            set { habitacio = value; }
        }
    
        public DbSet<Ingres> Ingres
        {
            get { return ingres; }
            set { ingres = value; }
        }
    
        public DbSet<Medicament> Medicament
        {
            get { return medicament; }
            set { medicament = value; }
        }
    
        public DbSet<Ordre> Ordre
        {
            get { return ordre; }
            set { ordre = value; }
        }
    
        public DbSet<Pacient> Pacient
        {
            get { return pacient; }
            set { pacient = value; }
        }
    
        public DbSet<Quirofan> Quirofan
        {
            get { return quirofan; }
            set { quirofan = value; }
        }
    
        public DbSet<Reserva> Reserva
        {
            get { return reserva; }
            set { reserva = value; }
        }
    
        public DbSet<sysdiagrams> sysdiagrams
        {
            get { return sysDiagrams; }
            set { sysDiagrams = value; }
        }
    
        public DbSet<TipusEmpleat> TipusEmpleat
        {
            get { return tipusEmpleat; }
            set { tipusEmpleat = value; }
        }
    
        public DbSet<TipusOrdre> TipusOrdre
        {
            get { return tipusOrdre; }
            set { tipusOrdre = value; }
        }
    
        public DbSet<Tractament> Tractament
        {
            get { return tractament; }
            set { tractament = value; }
        }
    
        public DbSet<Usuari> Usuari
        {
            get { return usuari; }
            set { usuari = value; }
        }
    }
}
