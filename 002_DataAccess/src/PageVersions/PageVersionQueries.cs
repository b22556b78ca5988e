using Microsoft.Data.Sqlite;

namespace PageVersions
{
    /// <summary>
    /// A prepared single-value query of the page database: PageIdParameter() is its page id parameter, ExecuteAndClose() runs
    /// it once, answers the value (null when the page has no row) and closes its connection.
    /// </summary>
    public abstract class PageVersionQuery
    {
        private SqliteCommand command;

        protected abstract string Sql { get; }

        internal void Prepare(SqliteConnection connection)
        {
            command = connection.CreateCommand();
            command.CommandText = Sql;
            command.Parameters.Add("$id", SqliteType.Integer);
        }

        public SqliteParameter PageIdParameter() => command.Parameters[0];

        public object ExecuteAndClose()
        {
            using (command.Connection)
            using (command)
                return command.ExecuteScalar();
        }
    }

    /// <summary>The page's local version: changes made here not yet sent.</summary>
    public class LocalVersionQuery : PageVersionQuery
    {
        protected override string Sql => "SELECT LocalVersion FROM PageVersion WHERE PageId = $id";
    }

    /// <summary>The page's remote version: changes made elsewhere not yet taken in.</summary>
    public class RemoteVersionQuery : PageVersionQuery
    {
        protected override string Sql => "SELECT RemoteVersion FROM PageVersion WHERE PageId = $id";
    }
}
