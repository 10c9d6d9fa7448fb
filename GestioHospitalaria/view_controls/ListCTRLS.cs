using System;
using System.Linq;
using GestioHospitalaria.Models;

namespace GestioHospitalaria.view_controls
{
    /// <summary>
    /// Lists that the index screens page through.
    /// </summary>
    public static class ListCTRLS
    {
        /// <summary>
        /// The booking states of the query, restricted to those whose description contains the
        /// filter when one is given.
        /// </summary>
        public static IQueryable<EstatReserva> EstatReservaList(IQueryable<EstatReserva> query, String filter)
        {
            if (String.IsNullOrEmpty(filter))
                return query;
            return query.Where(s => s.Descripcio.ToUpper().Contains(filter.ToUpper()));
        }
    }
}
