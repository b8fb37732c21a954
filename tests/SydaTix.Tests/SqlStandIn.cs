// Test stand-in for the SQL Server client (there is no server here): keeps the commands that were run,
// fails those that start with Refused, and holds no rows.
global using SqlCommand = SqlStandIn.Command;
global using SqlConnection = SqlStandIn.Connection;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

public static class SqlStandIn
{
    public static readonly List<Command> Run = new List<Command>();
    public static string Refused;

    public class Connection : IDisposable
    {
        public Connection(string connectionString) { }
        public void Open() { }
        public void Close() { }
        public void Dispose() { }
    }

    public class Command : IDisposable
    {
        public string CommandText;
        public Connection Connection;
        public readonly SqlParameterCollection Parameters = new System.Data.SqlClient.SqlCommand().Parameters;
        public Command(string text = "", Connection connection = null) { CommandText = text; }
        public SqlDataReader ExecuteReader() => throw new InvalidOperationException("no rows");
        public void Dispose() { }

        public void ExecuteNonQuery()
        {
            if (Refused != null && CommandText.StartsWith(Refused)) throw new InvalidOperationException("refused");
            Run.Add(this);
        }
    }
}
