/*
 * Wraps PostgreSQL access for the services: each execute method opens a new connection, binds it
 * to the caller's command, runs the command and disposes the connection when the method returns.
 * No connection is kept between calls, so one instance can be shared across requests, and each
 * command must come without a connection of its own.
 */
using System.Data;
using Npgsql;

namespace SeltaVel
{
    /// <summary>
    /// Runs the services' commands on PostgreSQL; each call opens its own connection from the
    /// connection string DefaultConnection in the settings.
    /// </summary>
    public class DBHelper
    {
        private readonly string _connectionString;

        public DBHelper(IConfiguration configuration)
        {
            _connectionString = configuration.GetConnectionString("DefaultConnection");
        }

        /// <summary>
        /// Every dictionary entry becomes a text parameter named by its key, so strParams must not
        /// be null and every value is sent as text whatever the column type.
        /// </summary>
        public async Task<DataTable> SqlExecuteReaderText(string sSql, Dictionary<string, string> strParams)
        {
            var sqlCommand = new NpgsqlCommand(sSql);
            foreach (var param in strParams)
            {
                sqlCommand.Parameters.Add(param.Key, NpgsqlTypes.NpgsqlDbType.Text).Value = param.Value;
            }

            return await SqlExecuteReader(sqlCommand);
        }

        /// <summary>
        /// The rows are read fully into the DataTable before the connection is disposed at the end
        /// of the method, so the result stays usable after the return.
        /// </summary>
        public async Task<DataTable> SqlExecuteReader(NpgsqlCommand sqlCommand)
        {
            await using var connection = await OpenConnection(sqlCommand);
            await using var reader = await sqlCommand.ExecuteReaderAsync();
            var dt = new DataTable();
            dt.Load(reader);
            return dt;
        }

        public async Task<int> SqlExecuteNonQuery(NpgsqlCommand sqlCommand)
        {
            await using var connection = await OpenConnection(sqlCommand);
            return await sqlCommand.ExecuteNonQueryAsync();
        }

        public async Task<object> SqlExecuteScaler(NpgsqlCommand sqlCommand)
        {
            await using var connection = await OpenConnection(sqlCommand);
            return await sqlCommand.ExecuteScalarAsync();
        }

        /// <summary>
        /// Must run before the command executes, because it gives the command its open connection.
        /// The calling method owns that connection and disposes it with await using.
        /// </summary>
        private async Task<NpgsqlConnection> OpenConnection(NpgsqlCommand sqlCommand)
        {
            var connection = new NpgsqlConnection(_connectionString);
            await connection.OpenAsync();
            sqlCommand.Connection = connection;
            return connection;
        }
    }
}
