/*
 * Declares one data-access contract for the hospital models, keyed by int ids. Each of the fifteen
 * entity groups below has the same four operations: create from an object, delete by id, fetch one
 * by id and fetch all. A single SaveChanges closes the contract. Create and Delete return nothing
 * and SaveChanges is a separate member returning an int. The contract therefore leaves it to each
 * implementation whether a change is written at once or only when SaveChanges runs.
 */
using System.Collections.Generic;

namespace GestioHospitalaria.Models
{
    /// <summary>
    /// Callers depend on this interface rather than on a concrete store, so a class implementing it
    /// must supply all sixty entity methods plus SaveChanges.
    /// </summary>
    public interface IGestioHospitalariaRepository
    {
        #region AdministrarFarmac

        /// <summary>
        /// Takes the whole entity. The interface does not say whether its ID_ property must already
        /// be set or is assigned by the store.
        /// </summary>
        void CreateNewAdministrarFarmac (AdministrarFarmac administrarFarmac);

        /// <summary>
        /// Deletion is by int id alone. The contract does not say what happens when no row has that
        /// id.
        /// </summary>
        void DeleteAdministrarFarmac (int id);

        /// <summary>
        /// The result for an id that does not exist is left to the implementation, so callers
        /// should be ready for whatever it returns in that case.
        /// </summary>
        AdministrarFarmac GetAdministrarFarmacByID (int id);

        IEnumerable<AdministrarFarmac> GetAllAdministrarFarmac ();

        #endregion AdministrarFarmac


        #region Dosi

        void CreateNewDosi (Dosi dosi);

        void DeleteDosi (int id);

        Dosi GetDosiByID (int id);

        IEnumerable<Dosi> GetAllDosi ();

        #endregion Dosi


        #region EstatReserva

        void CreateNewEstatReserva (EstatReserva estatReserva);

        void DeleteEstatReserva (int id);

        EstatReserva GetEstatReservaByID (int id);

        IEnumerable<EstatReserva> GetAllEstatReserva ();

        #endregion EstatReserva


        #region Frequencia

        void CreateNewFrequencia (Frequencia frequencia);

        void DeleteFrequencia (int id);

        Frequencia GetFrequenciaByID (int id);

        IEnumerable<Frequencia> GetAllFrequencia ();

        #endregion Frequencia


        #region Habitacio

        void CreateNewHabitacio (Habitacio habitacio);

        void DeleteHabitacio (int id);

        Habitacio GetHabitacioByID (int id);

        IEnumerable<Habitacio> GetAllHabitacio ();

        #endregion Habitacio


        #region Ingres

        void CreateNewIngres (Ingres ingres);

        void DeleteIngres (int id);

        Ingres GetIngresByID (int id);

        IEnumerable<Ingres> GetAllIngres ();

        #endregion Ingres


        #region Medicament

        void CreateNewMedicament (Medicament medicament);

        void DeleteMedicament (int id);

        Medicament GetMedicamentByID (int id);

        IEnumerable<Medicament> GetAllMedicament ();

        #endregion Medicament


        #region Ordre

        void CreateNewOrdre (Ordre ordre);

        void DeleteOrdre (int id);

        Ordre GetOrdreByID (int id);

        IEnumerable<Ordre> GetAllOrdre ();

        #endregion Ordre


        #region Pacient

        void CreateNewPacient (Pacient pacient);

        void DeletePacient (int id);

        Pacient GetPacientByID (int id);

        IEnumerable<Pacient> GetAllPacient ();

        #endregion Pacient


        #region Quirofan

        void CreateNewQuirofan (Quirofan quirofan);

        void DeleteQuirofan (int id);

        Quirofan GetQuirofanByID (int id);

        IEnumerable<Quirofan> GetAllQuirofan ();

        #endregion Quirofan


        #region Reserva

        /// <summary>
        /// Reserva, Tractament and Usuari hold the int ids of other entities in this interface. A
        /// Delete on an entity whose id they name therefore affects those rows, and the contract
        /// says nothing about how such references are handled.
        /// </summary>
        void CreateNewReserva (Reserva reserva);

        void DeleteReserva (int id);

        Reserva GetReservaByID (int id);

        IEnumerable<Reserva> GetAllReserva ();

        #endregion Reserva


        #region TipusEmpleat

        void CreateNewTipusEmpleat (TipusEmpleat tipusEmpleat);

        void DeleteTipusEmpleat (int id);

        TipusEmpleat GetTipusEmpleatByID (int id);

        IEnumerable<TipusEmpleat> GetAllTipusEmpleat ();

        #endregion TipusEmpleat


        #region TipusOrdre

        void CreateNewTipusOrdre (TipusOrdre tipusOrdre);

        void DeleteTipusOrdre (int id);

        TipusOrdre GetTipusOrdreByID (int id);

        IEnumerable<TipusOrdre> GetAllTipusOrdre ();

        #endregion TipusOrdre


        #region Tractament

        void CreateNewTractament (Tractament tractament);

        void DeleteTractament (int id);

        Tractament GetTractamentByID (int id);

        IEnumerable<Tractament> GetAllTractament ();

        #endregion Tractament


        #region Usuari

        void CreateNewUsuari (Usuari usuari);

        void DeleteUsuari (int id);

        Usuari GetUsuariByID (int id);

        IEnumerable<Usuari> GetAllUsuari ();

        #endregion Usuari


        /// <summary>
        /// The only member not tied to one entity. Its int result is whatever count the
        /// implementation reports.
        /// </summary>
        int SaveChanges ();
    }
}
