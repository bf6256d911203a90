using System.Configuration;
using System.Data;
using System.Threading.Tasks;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolExtension.Clients
{
    /// <summary>
    /// MES adatbázis kapcsolat
    /// </summary>
    public static class MesClient
    {
        public static OracleConnection OraConnection { get; private set; }

        /// <summary>
        /// Kapcsolódás a program App.config fájljában megadott MES adatbázishoz; nyitott kapcsolatnál nem tesz semmit
        /// </summary>
        /// <returns></returns>
        public static async Task Connect()
        {
            if (OraConnection?.State == ConnectionState.Open) return;
            OraConnection = new OracleConnection(ConfigurationManager.ConnectionStrings["MES"].ConnectionString);
            await OraConnection.OpenAsync();
        }
    }
}
