using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using AnalyseToolExtension.Clients;
using Oracle.ManagedDataAccess.Client;

namespace AnalyseToolExtension.Query
{
    /// <summary>
    /// MES lekérdezések
    /// </summary>
    public static class MesQuery
    {
        /// <summary>
        /// CLM szöveg lekérdezése: a bejegyzés sorai sorrendben, null ha nincs szöveg
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        public static async Task<string[]> GetClmTextValue(string entryKey)
        {
            List<string> lines = new List<string>();
            await Read("SELECT TEXT_VALUE FROM MES.CLM_TEXT WHERE ENTRY_KEY = :key ORDER BY LINE_NR", "key", entryKey,
                reader => lines.Add(reader["TEXT_VALUE"] as string));
            return lines.Count == 0 ? null : lines.ToArray();
        }

        /// <summary>
        /// Egy paraméteres lekérdezés futtatása, soronként meghívja a row függvényt
        /// </summary>
        internal static async Task Read(string sql, string name, string value, Action<DbDataReader> row)
        {
            await MesClient.Connect();
            using (OracleCommand cmd = MesClient.OraConnection.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.BindByName = true;
                cmd.Parameters.Add(new OracleParameter(name, (object)value ?? DBNull.Value));
                using (var reader = await cmd.ExecuteReaderAsync())
                {
                    while (await reader.ReadAsync()) row(reader);
                }
            }
        }
    }
}
