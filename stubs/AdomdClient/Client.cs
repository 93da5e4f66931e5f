// Replaces ADOMD.NET (Microsoft.AnalysisServices.AdomdClient) for this machine, where the real client
// cannot start and no Analysis Services server runs: connection, command and exceptions. The "server" is
// a folder of database files (Database.cs) and the statements run in process (Mdx.cs).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public class AdomdConnection
    {
        string connectionString = "";
        CubeCollection cubes;
        internal readonly object Sync = new object();
        internal Dictionary<string, List<Node>> SessionSets;

        public AdomdConnection() { }
        public AdomdConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        public ConnectionState State { get { return cubes != null ? ConnectionState.Open : ConnectionState.Closed; } }

        public CubeCollection Cubes
        {
            get
            {
                if (cubes == null) throw new InvalidOperationException("The connection is not open.");
                return cubes;
            }
        }

        /// <summary>
        /// Data Source "localhost" or "." is the olap folder beside this assembly, an existing folder is
        /// itself; Initial Catalog names the file &lt;catalog&gt;.xml there, empty = the first by name.
        /// Every open starts a new session (no session sets).
        /// </summary>
        public void Open()
        {
            var b = new DbConnectionStringBuilder();
            string server, catalog;
            try
            {
                b.ConnectionString = connectionString;
                object v;
                server = b.TryGetValue("Data Source", out v) ? v.ToString().Trim() : "";
                catalog = b.TryGetValue("Initial Catalog", out v) ? v.ToString().Trim() : "";
            }
            catch (ArgumentException ex)
            {
                throw new AdomdConnectionException("The connection string is not valid: " + ex.Message);
            }
            string dir;
            if (server.Equals("localhost", StringComparison.OrdinalIgnoreCase) || server == ".")
                // CodeBase, not Location: a shadow-copied assembly (test runners) has no olap folder beside it.
                dir = Path.Combine(Path.GetDirectoryName(new Uri(typeof(AdomdConnection).Assembly.CodeBase).LocalPath), "olap");
            else if (server.Length > 0 && Directory.Exists(server))
                dir = server;
            else
                throw new AdomdConnectionException("A connection cannot be made to server '" + server + "'.");
            var files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToList() : new List<string>();
            string file = catalog.Length == 0 ? files.FirstOrDefault()
                : files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), catalog, StringComparison.OrdinalIgnoreCase));
            if (file == null)
                throw new AdomdConnectionException(catalog.Length == 0 ? "There is no database on server '" + server + "'."
                    : "The database '" + catalog + "' does not exist on server '" + server + "'.");
            try
            {
                cubes = Database.Load(file);
            }
            catch (Exception ex)
            {
                throw new AdomdConnectionException("The database file " + file + " cannot be read: " + ex.Message);
            }
            SessionSets = new Dictionary<string, List<Node>>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Ends the session: the connection is closed until it is opened again.</summary>
        public void Close()
        {
            cubes = null;
        }
    }

    public class AdomdCommand
    {
        readonly string text;
        readonly AdomdConnection connection;
        volatile bool running, cancelled;

        public AdomdCommand(string commandText, AdomdConnection connection)
        {
            text = commandText;
            this.connection = connection;
        }

        public CellSet ExecuteCellSet()
        {
            CellSet result = Run();
            if (result == null) throw new AdomdErrorResponseException("The statement does not return a cell set.");
            return result;
        }

        public int ExecuteNonQuery()
        {
            Run();
            return 1;
        }

        /// <summary>Makes the running Execute (on another thread) throw; does nothing when none runs.</summary>
        public void Cancel()
        {
            if (running) cancelled = true;
        }

        // Commands on one connection run one at a time.
        CellSet Run()
        {
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The connection is not open.");
            cancelled = false;
            running = true;
            try
            {
                lock (connection.Sync)
                {
                    return new Mdx(connection, delegate
                    {
                        if (cancelled) throw new AdomdErrorResponseException("The operation was cancelled by the user.");
                    }).Execute(text ?? "");
                }
            }
            finally
            {
                running = false;
            }
        }
    }

    public abstract class AdomdException : Exception
    {
        protected AdomdException(string message) : base(message) { }
    }

    public class AdomdErrorResponseException : AdomdException
    {
        public AdomdErrorResponseException(string message) : base(message) { }
    }

    public class AdomdConnectionException : AdomdException
    {
        public AdomdConnectionException(string message) : base(message) { }
    }

    public class AdomdUnknownResponseException : AdomdException
    {
        public AdomdUnknownResponseException(string message) : base(message) { }
    }
}
