/*
 * Opens SQLite connections to a database file under ./data, relative to the working directory, and
 * creates the folder and an empty file at construction. Every call opens its own connection, runs
 * the callback, and disposes the connection on return.
 */
using SQLite;

namespace ModuleCore.Database;

public class DatabaseManager
{
    private readonly FileInfo _databaseLocation;

    public DatabaseManager(string databaseName)
    {
        _databaseLocation = new FileInfo(Path.Combine(".", "data", $"{SanitiseFilename(databaseName)}.db"));

        Directory.CreateDirectory(_databaseLocation.DirectoryName!);
        if (!File.Exists(_databaseLocation.FullName))
        {
            File.Create(_databaseLocation.FullName).Close();
        }
    }

    public void InConnection(Action<SQLiteConnection> dbAction)
    {
        using var conn = new SQLiteConnection(_databaseLocation.FullName, storeDateTimeAsTicks: true);
        dbAction(conn);
    }

    public T InConnection<T>(Func<SQLiteConnection, T> dbAction)
    {
        using var conn = new SQLiteConnection(_databaseLocation.FullName, storeDateTimeAsTicks: true);
        return dbAction(conn);
    }

    public bool Exists(string query, params object[] args)
    {
        using var conn = new SQLiteConnection(_databaseLocation.FullName, storeDateTimeAsTicks: true);
        // A null scalar, as when the query returns no row, counts as false.
        var result = conn.ExecuteScalar<bool?>(query, args);
        return result ?? false;
    }

    /// <summary>
    /// Removes ".." and then strips folders and the extension, so "git.db" becomes "git" and the
    /// file becomes data/git.db.
    /// </summary>
    private string SanitiseFilename(string filename) => Path.GetFileNameWithoutExtension(filename.Replace("..", string.Empty));
}
