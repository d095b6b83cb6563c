/*
 * Declares the partial class brilarix, derived from BllDisposable.
 */
using BLL;
using initconnect;
using System.Timers;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;

namespace brilarix
{
    public partial class brilarix : BllDisposable
    {
        /// <summary>
        /// Takes no arguments and does no setup itself.
        /// </summary>
        public brilarix()
        {
        }
    }
}
