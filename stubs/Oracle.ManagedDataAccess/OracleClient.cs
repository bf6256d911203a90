// Stand-in for Oracle's client for .NET Framework (Oracle.ManagedDataAccess), which is not to be had here.
// Only the members that the program and AnalyseToolExtension call; each command goes, its text unchanged and
// its parameters bound by name, to Npgsql against the PostgreSQL server that stands in for the MES.
using System.Data;
using System.Threading.Tasks;
using Npgsql;

namespace Oracle.ManagedDataAccess.Client
{
    /// <summary>
    /// Adatbázis kapcsolat
    /// </summary>
    public class OracleConnection
    {
        private readonly NpgsqlConnection _connection;

        public OracleConnection(string connectionString)
        {
            _connection = new NpgsqlConnection(connectionString);
        }

        public ConnectionState State => _connection.State;

        public Task OpenAsync() => _connection.OpenAsync();

        public OracleCommand CreateCommand() => new OracleCommand { Connection = _connection };
    }

    /// <summary>
    /// SQL parancs; a paraméterek mindig név szerint kötődnek
    /// </summary>
    public class OracleCommand : NpgsqlCommand
    {
        public bool BindByName { get; set; }
    }

    /// <summary>
    /// SQL paraméter
    /// </summary>
    public class OracleParameter : NpgsqlParameter
    {
        public OracleParameter(string parameterName, object value) : base(parameterName, value)
        {
        }
    }
}
