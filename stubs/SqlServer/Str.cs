// Stand-in for SQL Server's STR function (what SqlFunctions.StringConvert calls), for SQLite.
using System;
using System.Data.SQLite;
using System.Globalization;

namespace GestioHospitalaria.SqlServerStandIn
{
    /// <summary>
    /// STR(number [, length [, decimals]]): the number rounded to the decimals (0 by default, away
    /// from zero), right-aligned in the length (10 by default), or '*'s when it does not fit.
    /// </summary>
    [SQLiteFunction(Name = "STR", Arguments = -1, FuncType = FunctionType.Scalar)]
    public class Str : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args.Length == 0 || args[0] == null || args[0] is DBNull)
                return DBNull.Value;
            double number = Convert.ToDouble(args[0], CultureInfo.InvariantCulture);
            int length = args.Length > 1 ? Convert.ToInt32(args[1]) : 10;
            int decimals = args.Length > 2 ? Math.Min(Convert.ToInt32(args[2]), 16) : 0;
            string text = Math.Round(number, decimals, MidpointRounding.AwayFromZero)
                              .ToString("F" + decimals, CultureInfo.InvariantCulture);
            return text.Length > length ? new string('*', length) : text.PadLeft(length);
        }
    }
}
