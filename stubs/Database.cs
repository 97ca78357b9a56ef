// Stand-in for the Parus database access: a thin layer over Npgsql on PostgreSQL (options.sql), whose
// procedures give the output parameters their types.
using DatabaseCommon;
using Npgsql;
using System;
using System.Data;

namespace DatabaseCommon
{
    public enum CommonDbType
    {
        Decimal,
        Varchar2,
        Date
    }

    public class DatabaseFactory(string connectionString)
    {
        public NpgsqlConnection CreateConnection()
        {
            var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        public NpgsqlCommand CreateProcedure(NpgsqlConnection connection, string name) =>
            new NpgsqlCommand(name, connection) { CommandType = CommandType.StoredProcedure };
    }
}

namespace DatabaseCommon.Extensions
{
    public static class ParameterExtensions
    {
        public static void Add(this NpgsqlParameterCollection parameters, string name, object value) =>
            parameters.AddWithValue(name, value);

        public static void Add(this NpgsqlParameterCollection parameters, string name, CommonDbType type, ParameterDirection direction) =>
            parameters.Add(new NpgsqlParameter { ParameterName = name, Direction = direction });

        public static T FromDb<T>(this NpgsqlParameterCollection parameters, string name) =>
            parameters[name].Value is DBNull ? default : (T)parameters[name].Value;
    }
}

namespace Parus.Database.Specialized
{
    public interface IContextualParusDatabaseFactoryProvider
    {
        DatabaseFactory GetDatabaseFactory();
    }

    public class ContextualParusDatabaseFactoryProvider : IContextualParusDatabaseFactoryProvider
    {
        public DatabaseFactory GetDatabaseFactory() =>
            new DatabaseFactory(Environment.GetEnvironmentVariable("PARUS_DB") ?? "Host=localhost;Username=postgres;Password=parus");
    }
}
