using System.Threading.Tasks;
using AnalyseToolExtension.Clients;
using Oracle.ManagedDataAccess.Client;
using Xunit;

// The tests share the program's one MES connection, which runs one command at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LabelReprinter.Tests
{
    /// <summary>
    /// Seeds the MES stand-in through the program's connection; values bind as :p0, :p1, ...
    /// </summary>
    internal static class MesSeed
    {
        public static async Task Exec(string sql, params object[] values)
        {
            await MesClient.Connect();
            using (OracleCommand cmd = MesClient.OraConnection.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++) cmd.Parameters.Add(new OracleParameter("p" + i, values[i]));
                await cmd.ExecuteNonQueryAsync();
            }
        }
    }
}
