/*
 * Stands in for the hospital data repository in tests by keeping each entity kind in its own
 * private list in memory, with no database behind it. Every entity kind gets the same operations:
 * add, create, look up by ID, list all, delete by ID, and replace by ID. Lookups, replacements and
 * deletions all match on the entity's own ID property and act on the first match. IDs are never
 * generated or checked here, so the caller supplies them and duplicates are accepted. Setting
 * ExceptionToThrow makes the CreateNew methods fail, while the Add methods keep storing objects.
 * State lives only as long as the instance, so a freshly built repository starts with every list
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GestioHospitalaria.Models;

namespace GestioHospitalaria.Tests.Models
{
    class InMemoryGestioHospitalariaRepository : IGestioHospitalariaRepository
    {
        /// <summary>
        /// Each list holds one entity kind in insertion order, except that a replace moves the item
        /// to the end. Lists start empty and belong to this instance alone.
        /// </summary>
        private List<AdministrarFarmac> _AdministrarFarmac = new List<AdministrarFarmac>();
        private List<Dosi> _Dosi = new List<Dosi>();
        private List<EstatReserva> _EstatReserva = new List<EstatReserva>();
        private List<Frequencia> _Frequencia = new List<Frequencia>();
        private List<Habitacio> _Habitacio = new List<Habitacio>();
        private List<Ingres> _Ingres = new List<Ingres>();
        private List<Medicament> _Medicament = new List<Medicament>();
        private List<Ordre> _Ordre = new List<Ordre>();
        private List<Pacient> _Pacient = new List<Pacient>();
        private List<Quirofan> _Quirofan = new List<Quirofan>();
        private List<Reserva> _Reserva = new List<Reserva>();
        private List<TipusEmpleat> _TipusEmpleat = new List<TipusEmpleat>();
        private List<TipusOrdre> _TipusOrdre = new List<TipusOrdre>();
        private List<Tractament> _Tractament = new List<Tractament>();
        private List<Usuari> _Usuari = new List<Usuari>();

        /// <summary>
        /// When set, each CreateNew method throws this exact exception object before touching its
        /// list, so nothing is stored. Null means creation succeeds. No other method reads it.
        /// </summary>
        public Exception ExceptionToThrow { get; set; }

        /// <summary>
        /// Changes are applied to the lists at the moment each method runs, so nothing is pending
        /// here. This does no work and returns 1 whatever has happened.
        /// </summary>
        public int SaveChanges()
        {
            return 1;
        }
        /// <summary>
        /// Replaces the stored item whose ID equals the argument's ID. If the ID is not found, the
        /// list is unchanged and the argument is not added.
        /// </summary>
        public void SaveChangesAdministrarFarmac(AdministrarFarmac AdministrarFarmac)
        {
            foreach (AdministrarFarmac l in _AdministrarFarmac)
            {
                if (l.ID_AdministrarFarmac == AdministrarFarmac.ID_AdministrarFarmac)
                {
                    // The replacement goes to the end of the list, not to the old position. For
                    // example, with IDs 1, 2 and 3 stored, saving a new ID 2 gives the order 1, 3,
                    // 2.
                    _AdministrarFarmac.Remove(l);
                    _AdministrarFarmac.Add(AdministrarFarmac);
                    // The break is required because the list was just changed inside the foreach.
                    // Moving to the next item would make the enumerator throw
                    // InvalidOperationException. It also means that when two items share an ID,
                    // only the first one is replaced.
                    break;
                }
            }
        }
        /// <summary>
        /// Stores the object without checking ExceptionToThrow or the ID, so objects can still be
        /// added while creation is set to fail.
        /// </summary>
        public void AddAdministrarFarmac(AdministrarFarmac AdministrarFarmac)
        {
            _AdministrarFarmac.Add(AdministrarFarmac);
        }

        /// <summary>
        /// Returns the first stored item with that ID, or null when none matches, so callers must
        /// handle null.
        /// </summary>
        public AdministrarFarmac GetAdministrarFarmacByID(int id)
        {
            return _AdministrarFarmac.FirstOrDefault(p => p.ID_AdministrarFarmac == id);
        }
        /// <summary>
        /// Behaves like AddAdministrarFarmac except for the ExceptionToThrow check. That check runs
        /// first, so a failing create leaves the list untouched.
        /// </summary>
        public void CreateNewAdministrarFarmac(AdministrarFarmac AdministrarFarmac)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _AdministrarFarmac.Add(AdministrarFarmac);
        }
        /// <summary>
        /// ToList builds a new list, so adding to or removing from the result does not change what
        /// is stored. The items in it are still the same objects.
        /// </summary>
        public IEnumerable<AdministrarFarmac> GetAllAdministrarFarmac()
        {
            return _AdministrarFarmac.ToList();
        }
        /// <summary>
        /// Finds the item through GetAdministrarFarmacByID and removes that object, so only the
        /// first of several items with the same ID goes. When nothing matches, the lookup gives
        /// null and no error is raised.
        /// </summary>
        public void DeleteAdministrarFarmac(int id)
        {
            _AdministrarFarmac.Remove(GetAdministrarFarmacByID(id));
        }
        /// <summary>
        /// Dosi items follow the same replace-by-ID rule: an unknown ID is ignored, and the saved
        /// object moves to the end of the list.
        /// </summary>
        public void SaveChangesDosi(Dosi Dosi)
        {
            foreach (Dosi l in _Dosi)
            {
                if (l.ID_Dosi == Dosi.ID_Dosi)
                {
                    // Removing and then adding inside the loop is only valid because the break
                    // follows straight away.
                    _Dosi.Remove(l);
                    _Dosi.Add(Dosi);
                    break;
                }
            }
        }
        /// <summary>
        /// Unlike CreateNewDosi, this path ignores ExceptionToThrow.
        /// </summary>
        public void AddDosi(Dosi Dosi)
        {
            _Dosi.Add(Dosi);
        }

        public Dosi GetDosiByID(int id)
        {
            return _Dosi.FirstOrDefault(p => p.ID_Dosi == id);
        }
        /// <summary>
        /// If ExceptionToThrow is set, for example to an InvalidOperationException, that same
        /// instance is thrown here and the Dosi is not added.
        /// </summary>
        public void CreateNewDosi(Dosi Dosi)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Dosi.Add(Dosi);
        }
        public IEnumerable<Dosi> GetAllDosi()
        {
            return _Dosi.ToList();
        }
        /// <summary>
        /// An absent ID changes nothing. For example, deleting 9 when only IDs 1 and 2 are stored
        /// leaves both items in place.
        /// </summary>
        public void DeleteDosi(int id)
        {
            _Dosi.Remove(GetDosiByID(id));
        }
        /// <summary>
        /// Matches on ID_EstatReserva. If two stored items share an ID, only the first is swapped
        /// out.
        /// </summary>
        public void SaveChangesEstatReserva(EstatReserva EstatReserva)
        {
            foreach (EstatReserva l in _EstatReserva)
            {
                if (l.ID_EstatReserva == EstatReserva.ID_EstatReserva)
                {
                    _EstatReserva.Remove(l);
                    _EstatReserva.Add(EstatReserva);
                    break;
                }
            }
        }
        public void AddEstatReserva(EstatReserva EstatReserva)
        {
            _EstatReserva.Add(EstatReserva);
        }

        public EstatReserva GetEstatReservaByID(int id)
        {
            return _EstatReserva.FirstOrDefault(p => p.ID_EstatReserva == id);
        }
        /// <summary>
        /// Throws ExceptionToThrow if it is set, so a caller's handling of a failed EstatReserva
        /// creation can be exercised.
        /// </summary>
        public void CreateNewEstatReserva(EstatReserva EstatReserva)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _EstatReserva.Add(EstatReserva);
        }
        /// <summary>
        /// The returned list is a snapshot: EstatReserva items added afterwards do not appear in a
        /// list already returned.
        /// </summary>
        public IEnumerable<EstatReserva> GetAllEstatReserva()
        {
            return _EstatReserva.ToList();
        }
        public void DeleteEstatReserva(int id)
        {
            _EstatReserva.Remove(GetEstatReservaByID(id));
        }
        /// <summary>
        /// Frequencia replacement matches on ID_Frequencia, appends the new object at the end and
        /// stops after the first match.
        /// </summary>
        public void SaveChangesFrequencia(Frequencia Frequencia)
        {
            foreach (Frequencia l in _Frequencia)
            {
                if (l.ID_Frequencia == Frequencia.ID_Frequencia)
                {
                    _Frequencia.Remove(l);
                    _Frequencia.Add(Frequencia);
                    break;
                }
            }
        }
        public void AddFrequencia(Frequencia Frequencia)
        {
            _Frequencia.Add(Frequencia);
        }

        /// <summary>
        /// Returns null when no Frequencia has that ID.
        /// </summary>
        public Frequencia GetFrequenciaByID(int id)
        {
            return _Frequencia.FirstOrDefault(p => p.ID_Frequencia == id);
        }
        public void CreateNewFrequencia(Frequencia Frequencia)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Frequencia.Add(Frequencia);
        }
        public IEnumerable<Frequencia> GetAllFrequencia()
        {
            return _Frequencia.ToList();
        }
        public void DeleteFrequencia(int id)
        {
            _Frequencia.Remove(GetFrequenciaByID(id));
        }
        /// <summary>
        /// Habitacio replacement uses the same order: remove the old item, append the new one, then
        /// leave the loop.
        /// </summary>
        public void SaveChangesHabitacio(Habitacio Habitacio)
        {
            foreach (Habitacio l in _Habitacio)
            {
                if (l.ID_Habitacio == Habitacio.ID_Habitacio)
                {
                    _Habitacio.Remove(l);
                    _Habitacio.Add(Habitacio);
                    break;
                }
            }
        }
        public void AddHabitacio(Habitacio Habitacio)
        {
            _Habitacio.Add(Habitacio);
        }

        public Habitacio GetHabitacioByID(int id)
        {
            return _Habitacio.FirstOrDefault(p => p.ID_Habitacio == id);
        }
        /// <summary>
        /// ExceptionToThrow is a single value shared by all entity kinds. Setting it makes this
        /// method and every other CreateNew method fail together.
        /// </summary>
        public void CreateNewHabitacio(Habitacio Habitacio)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Habitacio.Add(Habitacio);
        }
        public IEnumerable<Habitacio> GetAllHabitacio()
        {
            return _Habitacio.ToList();
        }
        public void DeleteHabitacio(int id)
        {
            _Habitacio.Remove(GetHabitacioByID(id));
        }
        /// <summary>
        /// An Ingres whose ID is absent is dropped rather than inserted, so new Ingres items have
        /// to go through AddIngres or CreateNewIngres.
        /// </summary>
        public void SaveChangesIngres(Ingres Ingres)
        {
            foreach (Ingres l in _Ingres)
            {
                if (l.ID_Ingres == Ingres.ID_Ingres)
                {
                    _Ingres.Remove(l);
                    _Ingres.Add(Ingres);
                    break;
                }
            }
        }
        public void AddIngres(Ingres Ingres)
        {
            _Ingres.Add(Ingres);
        }

        public Ingres GetIngresByID(int id)
        {
            return _Ingres.FirstOrDefault(p => p.ID_Ingres == id);
        }
        public void CreateNewIngres(Ingres Ingres)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Ingres.Add(Ingres);
        }
        public IEnumerable<Ingres> GetAllIngres()
        {
            return _Ingres.ToList();
        }
        /// <summary>
        /// Uses GetIngresByID, so the lookup and the delete act on the same first matching item.
        /// </summary>
        public void DeleteIngres(int id)
        {
            _Ingres.Remove(GetIngresByID(id));
        }
        /// <summary>
        /// Medicament replacement keys on ID_Medicament and keeps the list length unchanged.
        /// </summary>
        public void SaveChangesMedicament(Medicament Medicament)
        {
            foreach (Medicament l in _Medicament)
            {
                if (l.ID_Medicament == Medicament.ID_Medicament)
                {
                    _Medicament.Remove(l);
                    _Medicament.Add(Medicament);
                    break;
                }
            }
        }
        public void AddMedicament(Medicament Medicament)
        {
            _Medicament.Add(Medicament);
        }

        /// <summary>
        /// IDs are not checked for uniqueness. If two Medicament objects with ID 5 are added, this
        /// returns the one added first.
        /// </summary>
        public Medicament GetMedicamentByID(int id)
        {
            return _Medicament.FirstOrDefault(p => p.ID_Medicament == id);
        }
        public void CreateNewMedicament(Medicament Medicament)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Medicament.Add(Medicament);
        }
        public IEnumerable<Medicament> GetAllMedicament()
        {
            return _Medicament.ToList();
        }
        public void DeleteMedicament(int id)
        {
            _Medicament.Remove(GetMedicamentByID(id));
        }
        /// <summary>
        /// Ordre replacement follows the same remove, append and break steps.
        /// </summary>
        public void SaveChangesOrdre(Ordre Ordre)
        {
            foreach (Ordre l in _Ordre)
            {
                if (l.ID_Ordre == Ordre.ID_Ordre)
                {
                    _Ordre.Remove(l);
                    _Ordre.Add(Ordre);
                    break;
                }
            }
        }
        public void AddOrdre(Ordre Ordre)
        {
            _Ordre.Add(Ordre);
        }

        public Ordre GetOrdreByID(int id)
        {
            return _Ordre.FirstOrDefault(p => p.ID_Ordre == id);
        }
        public void CreateNewOrdre(Ordre Ordre)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Ordre.Add(Ordre);
        }
        /// <summary>
        /// Items come back in list order. That order reflects additions plus any replacements that
        /// were moved to the end.
        /// </summary>
        public IEnumerable<Ordre> GetAllOrdre()
        {
            return _Ordre.ToList();
        }
        public void DeleteOrdre(int id)
        {
            _Ordre.Remove(GetOrdreByID(id));
        }
        /// <summary>
        /// Pacient replacement: the match is on ID_Pacient, and an unmatched Pacient is not stored.
        /// </summary>
        public void SaveChangesPacient(Pacient Pacient)
        {
            foreach (Pacient l in _Pacient)
            {
                if (l.ID_Pacient == Pacient.ID_Pacient)
                {
                    _Pacient.Remove(l);
                    _Pacient.Add(Pacient);
                    break;
                }
            }
        }
        public void AddPacient(Pacient Pacient)
        {
            _Pacient.Add(Pacient);
        }

        public Pacient GetPacientByID(int id)
        {
            return _Pacient.FirstOrDefault(p => p.ID_Pacient == id);
        }
        /// <summary>
        /// Fails with ExceptionToThrow before storing, in the same way as the other CreateNew
        /// methods.
        /// </summary>
        public void CreateNewPacient(Pacient Pacient)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Pacient.Add(Pacient);
        }
        public IEnumerable<Pacient> GetAllPacient()
        {
            return _Pacient.ToList();
        }
        public void DeletePacient(int id)
        {
            _Pacient.Remove(GetPacientByID(id));
        }
        /// <summary>
        /// Quirofan replacement leaves later duplicates with the same ID untouched.
        /// </summary>
        public void SaveChangesQuirofan(Quirofan Quirofan)
        {
            foreach (Quirofan l in _Quirofan)
            {
                if (l.ID_Quirofan == Quirofan.ID_Quirofan)
                {
                    _Quirofan.Remove(l);
                    _Quirofan.Add(Quirofan);
                    break;
                }
            }
        }
        public void AddQuirofan(Quirofan Quirofan)
        {
            _Quirofan.Add(Quirofan);
        }

        public Quirofan GetQuirofanByID(int id)
        {
            return _Quirofan.FirstOrDefault(p => p.ID_Quirofan == id);
        }
        public void CreateNewQuirofan(Quirofan Quirofan)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Quirofan.Add(Quirofan);
        }
        public IEnumerable<Quirofan> GetAllQuirofan()
        {
            return _Quirofan.ToList();
        }
        public void DeleteQuirofan(int id)
        {
            _Quirofan.Remove(GetQuirofanByID(id));
        }
        /// <summary>
        /// Reserva replacement moves the updated item to the end of the list.
        /// </summary>
        public void SaveChangesReserva(Reserva Reserva)
        {
            foreach (Reserva l in _Reserva)
            {
                if (l.ID_Reserva == Reserva.ID_Reserva)
                {
                    _Reserva.Remove(l);
                    _Reserva.Add(Reserva);
                    break;
                }
            }
        }
        public void AddReserva(Reserva Reserva)
        {
            _Reserva.Add(Reserva);
        }

        /// <summary>
        /// Returns null for an unknown Reserva ID.
        /// </summary>
        public Reserva GetReservaByID(int id)
        {
            return _Reserva.FirstOrDefault(p => p.ID_Reserva == id);
        }
        public void CreateNewReserva(Reserva Reserva)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Reserva.Add(Reserva);
        }
        public IEnumerable<Reserva> GetAllReserva()
        {
            return _Reserva.ToList();
        }
        public void DeleteReserva(int id)
        {
            _Reserva.Remove(GetReservaByID(id));
        }
        /// <summary>
        /// TipusEmpleat replacement matches on ID_TipusEmpleat and stops at the first hit.
        /// </summary>
        public void SaveChangesTipusEmpleat(TipusEmpleat TipusEmpleat)
        {
            foreach (TipusEmpleat l in _TipusEmpleat)
            {
                if (l.ID_TipusEmpleat == TipusEmpleat.ID_TipusEmpleat)
                {
                    _TipusEmpleat.Remove(l);
                    _TipusEmpleat.Add(TipusEmpleat);
                    break;
                }
            }
        }
        public void AddTipusEmpleat(TipusEmpleat TipusEmpleat)
        {
            _TipusEmpleat.Add(TipusEmpleat);
        }

        public TipusEmpleat GetTipusEmpleatByID(int id)
        {
            return _TipusEmpleat.FirstOrDefault(p => p.ID_TipusEmpleat == id);
        }
        public void CreateNewTipusEmpleat(TipusEmpleat TipusEmpleat)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _TipusEmpleat.Add(TipusEmpleat);
        }
        public IEnumerable<TipusEmpleat> GetAllTipusEmpleat()
        {
            return _TipusEmpleat.ToList();
        }
        public void DeleteTipusEmpleat(int id)
        {
            _TipusEmpleat.Remove(GetTipusEmpleatByID(id));
        }
        /// <summary>
        /// TipusOrdre replacement uses the same remove-then-append steps.
        /// </summary>
        public void SaveChangesTipusOrdre(TipusOrdre TipusOrdre)
        {
            foreach (TipusOrdre l in _TipusOrdre)
            {
                if (l.ID_TipusOrdre == TipusOrdre.ID_TipusOrdre)
                {
                    _TipusOrdre.Remove(l);
                    _TipusOrdre.Add(TipusOrdre);
                    break;
                }
            }
        }
        public void AddTipusOrdre(TipusOrdre TipusOrdre)
        {
            _TipusOrdre.Add(TipusOrdre);
        }

        public TipusOrdre GetTipusOrdreByID(int id)
        {
            return _TipusOrdre.FirstOrDefault(p => p.ID_TipusOrdre == id);
        }
        public void CreateNewTipusOrdre(TipusOrdre TipusOrdre)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _TipusOrdre.Add(TipusOrdre);
        }
        public IEnumerable<TipusOrdre> GetAllTipusOrdre()
        {
            return _TipusOrdre.ToList();
        }
        /// <summary>
        /// Removes only the first TipusOrdre with the given ID. An unknown ID raises no error.
        /// </summary>
        public void DeleteTipusOrdre(int id)
        {
            _TipusOrdre.Remove(GetTipusOrdreByID(id));
        }
        /// <summary>
        /// Tractament replacement: an unknown ID is ignored and a match moves to the end.
        /// </summary>
        public void SaveChangesTractament(Tractament Tractament)
        {
            foreach (Tractament l in _Tractament)
            {
                if (l.ID_Tractament == Tractament.ID_Tractament)
                {
                    _Tractament.Remove(l);
                    _Tractament.Add(Tractament);
                    break;
                }
            }
        }
        public void AddTractament(Tractament Tractament)
        {
            _Tractament.Add(Tractament);
        }

        public Tractament GetTractamentByID(int id)
        {
            return _Tractament.FirstOrDefault(p => p.ID_Tractament == id);
        }
        /// <summary>
        /// Checks ExceptionToThrow before adding the Tractament.
        /// </summary>
        public void CreateNewTractament(Tractament Tractament)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Tractament.Add(Tractament);
        }
        public IEnumerable<Tractament> GetAllTractament()
        {
            return _Tractament.ToList();
        }
        public void DeleteTractament(int id)
        {
            _Tractament.Remove(GetTractamentByID(id));
        }
        /// <summary>
        /// Usuari replacement matches on ID_Usuari and appends the new object after removing the
        /// old one.
        /// </summary>
        public void SaveChangesUsuari(Usuari Usuari)
        {
            foreach (Usuari l in _Usuari)
            {
                if (l.ID_Usuari == Usuari.ID_Usuari)
                {
                    _Usuari.Remove(l);
                    _Usuari.Add(Usuari);
                    break;
                }
            }
        }
        public void AddUsuari(Usuari Usuari)
        {
            _Usuari.Add(Usuari);
        }

        public Usuari GetUsuariByID(int id)
        {
            return _Usuari.FirstOrDefault(p => p.ID_Usuari == id);
        }
        /// <summary>
        /// Throws ExceptionToThrow if it is set. Otherwise the Usuari is appended without any ID
        /// check.
        /// </summary>
        public void CreateNewUsuari(Usuari Usuari)
        {
            if (ExceptionToThrow != null)
                throw ExceptionToThrow;
            _Usuari.Add(Usuari);
        }
        public IEnumerable<Usuari> GetAllUsuari()
        {
            return _Usuari.ToList();
        }
        /// <summary>
        /// Deletes through GetUsuariByID, so with duplicate IDs only the first stored Usuari is
        /// removed.
        /// </summary>
        public void DeleteUsuari(int id)
        {
            _Usuari.Remove(GetUsuariByID(id));
        }
    }
}
