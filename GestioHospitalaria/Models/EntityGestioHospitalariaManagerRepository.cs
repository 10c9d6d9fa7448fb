/*
 * One Entity Framework context lives as long as the repository and is never disposed here. Every
 * entity set gets the same four operations. CreateNew adds the object to the set. Delete finds it
 * by key and removes it. GetByID returns Find's result. GetAll loads the whole table into a list.
 * getDB hands the context out, so anything done through it shares the same pending changes and
 * tracked objects as the repository's methods.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace GestioHospitalaria.Models
{
    /// <summary>
    /// IGestioHospitalariaRepository over the Entity Framework context: Create and Delete queue
    /// their change in the context, and SaveChanges writes them all.
    /// </summary>
    public class EntityGestioHospitalariaManagerRepository : IGestioHospitalariaRepository
    {
        /// <summary>
        /// Objects read through this context stay tracked until the repository is dropped. A later
        /// SaveChanges writes any change made to them, even one made outside these methods.
        /// </summary>
        private BD_GestioHospitalariaEntities db = new BD_GestioHospitalariaEntities();

        /// <summary>
        /// Callers can query the sets directly; the tests use AsNoTracking on them to get copies
        /// the context does not watch.
        /// </summary>
        public BD_GestioHospitalariaEntities getDB()
        {
            return db;
        }

        /// <summary>
        /// Returns the number of state entries Entity Framework wrote, counting every queued Add,
        /// Remove and change since the last save.
        /// </summary>
        public int SaveChanges()
        {
            return db.SaveChanges();
        }

        /// <summary>
        /// Find looks in the context's tracked objects first and only then in the database. When no
        /// row has this key, Find gives null and Remove throws ArgumentNullException. The removal
        /// reaches the database only at SaveChanges.
        /// </summary>
        private static void Delete<T>(DbSet<T> set, int id) where T : class
        {
            set.Remove(set.Find(id));
        }

        /// <summary>
        /// Add marks the object and any untracked objects reachable from its navigation properties
        /// as Added. A store-generated key appears on the object only after SaveChanges.
        /// </summary>
        public void CreateNewAdministrarFarmac(AdministrarFarmac administrarFarmac)
        {
            db.AdministrarFarmac.Add(administrarFarmac);
        }

        public void DeleteAdministrarFarmac(int id)
        {
            Delete(db.AdministrarFarmac, id);
        }

        /// <summary>
        /// Returns null when no row has this key. If the entity is already tracked, Find returns
        /// that same instance without querying.
        /// </summary>
        public AdministrarFarmac GetAdministrarFarmacByID(int id)
        {
            return db.AdministrarFarmac.Find(id);
        }

        /// <summary>
        /// ToList runs the query at once, so filtering or sorting the result happens in memory over
        /// the whole table.
        /// </summary>
        public IEnumerable<AdministrarFarmac> GetAllAdministrarFarmac()
        {
            return db.AdministrarFarmac.ToList();
        }

        public void CreateNewDosi(Dosi dosi)
        {
            db.Dosi.Add(dosi);
        }

        public void DeleteDosi(int id)
        {
            Delete(db.Dosi, id);
        }

        public Dosi GetDosiByID(int id)
        {
            return db.Dosi.Find(id);
        }

        public IEnumerable<Dosi> GetAllDosi()
        {
            return db.Dosi.ToList();
        }

        public void CreateNewEstatReserva(EstatReserva estatReserva)
        {
            db.EstatReserva.Add(estatReserva);
        }

        public void DeleteEstatReserva(int id)
        {
            Delete(db.EstatReserva, id);
        }

        public EstatReserva GetEstatReservaByID(int id)
        {
            return db.EstatReserva.Find(id);
        }

        public IEnumerable<EstatReserva> GetAllEstatReserva()
        {
            return db.EstatReserva.ToList();
        }

        public void CreateNewFrequencia(Frequencia frequencia)
        {
            db.Frequencia.Add(frequencia);
        }

        public void DeleteFrequencia(int id)
        {
            Delete(db.Frequencia, id);
        }

        public Frequencia GetFrequenciaByID(int id)
        {
            return db.Frequencia.Find(id);
        }

        public IEnumerable<Frequencia> GetAllFrequencia()
        {
            return db.Frequencia.ToList();
        }

        public void CreateNewHabitacio(Habitacio habitacio)
        {
            db.Habitacio.Add(habitacio);
        }

        public void DeleteHabitacio(int id)
        {
            Delete(db.Habitacio, id);
        }

        public Habitacio GetHabitacioByID(int id)
        {
            return db.Habitacio.Find(id);
        }

        public IEnumerable<Habitacio> GetAllHabitacio()
        {
            return db.Habitacio.ToList();
        }

        public void CreateNewIngres(Ingres ingres)
        {
            db.Ingres.Add(ingres);
        }

        public void DeleteIngres(int id)
        {
            Delete(db.Ingres, id);
        }

        public Ingres GetIngresByID(int id)
        {
            return db.Ingres.Find(id);
        }

        public IEnumerable<Ingres> GetAllIngres()
        {
            return db.Ingres.ToList();
        }

        public void CreateNewMedicament(Medicament medicament)
        {
            db.Medicament.Add(medicament);
        }

        public void DeleteMedicament(int id)
        {
            Delete(db.Medicament, id);
        }

        public Medicament GetMedicamentByID(int id)
        {
            return db.Medicament.Find(id);
        }

        public IEnumerable<Medicament> GetAllMedicament()
        {
            return db.Medicament.ToList();
        }

        /// <summary>
        /// Like every Create method here, this writes nothing until SaveChanges.
        /// </summary>
        public void CreateNewOrdre(Ordre ordre)
        {
            db.Ordre.Add(ordre);
        }

        public void DeleteOrdre(int id)
        {
            Delete(db.Ordre, id);
        }

        public Ordre GetOrdreByID(int id)
        {
            // Returns the tracked instance, so editing it and then saving anything through this
            // repository also saves that edit.
            return db.Ordre.Find(id);
        }

        public IEnumerable<Ordre> GetAllOrdre()
        {
            return db.Ordre.ToList();
        }

        public void CreateNewPacient(Pacient pacient)
        {
            db.Pacient.Add(pacient);
        }

        public void DeletePacient(int id)
        {
            Delete(db.Pacient, id);
        }

        public Pacient GetPacientByID(int id)
        {
            return db.Pacient.Find(id);
        }

        public IEnumerable<Pacient> GetAllPacient()
        {
            return db.Pacient.ToList();
        }

        public void CreateNewQuirofan(Quirofan quirofan)
        {
            db.Quirofan.Add(quirofan);
        }

        public void DeleteQuirofan(int id)
        {
            Delete(db.Quirofan, id);
        }

        public Quirofan GetQuirofanByID(int id)
        {
            return db.Quirofan.Find(id);
        }

        public IEnumerable<Quirofan> GetAllQuirofan()
        {
            return db.Quirofan.ToList();
        }

        public void CreateNewReserva(Reserva reserva)
        {
            db.Reserva.Add(reserva);
        }

        public void DeleteReserva(int id)
        {
            Delete(db.Reserva, id);
        }

        public Reserva GetReservaByID(int id)
        {
            return db.Reserva.Find(id);
        }

        public IEnumerable<Reserva> GetAllReserva()
        {
            return db.Reserva.ToList();
        }

        public void CreateNewTipusEmpleat(TipusEmpleat tipusEmpleat)
        {
            db.TipusEmpleat.Add(tipusEmpleat);
        }

        public void DeleteTipusEmpleat(int id)
        {
            Delete(db.TipusEmpleat, id);
        }

        public TipusEmpleat GetTipusEmpleatByID(int id)
        {
            return db.TipusEmpleat.Find(id);
        }

        public IEnumerable<TipusEmpleat> GetAllTipusEmpleat()
        {
            return db.TipusEmpleat.ToList();
        }

        public void CreateNewTipusOrdre(TipusOrdre tipusOrdre)
        {
            db.TipusOrdre.Add(tipusOrdre);
        }

        public void DeleteTipusOrdre(int id)
        {
            Delete(db.TipusOrdre, id);
        }

        public TipusOrdre GetTipusOrdreByID(int id)
        {
            return db.TipusOrdre.Find(id);
        }

        public IEnumerable<TipusOrdre> GetAllTipusOrdre()
        {
            return db.TipusOrdre.ToList();
        }

        public void CreateNewTractament(Tractament tractament)
        {
            db.Tractament.Add(tractament);
        }

        public void DeleteTractament(int id)
        {
            Delete(db.Tractament, id);
        }

        public Tractament GetTractamentByID(int id)
        {
            return db.Tractament.Find(id);
        }

        public IEnumerable<Tractament> GetAllTractament()
        {
            return db.Tractament.ToList();
        }

        public void CreateNewUsuari(Usuari usuari)
        {
            db.Usuari.Add(usuari);
        }

        public void DeleteUsuari(int id)
        {
            Delete(db.Usuari, id);
        }

        /// <summary>
        /// Usuari rows are read here without the password check that AccountModel.IsValidEntity
        /// applies.
        /// </summary>
        public Usuari GetUsuariByID(int id)
        {
            return db.Usuari.Find(id);
        }

        public IEnumerable<Usuari> GetAllUsuari()
        {
            return db.Usuari.ToList();
        }
    }
}
