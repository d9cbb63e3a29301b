/*
 * Keeps a registry of named git repository paths, stored in a SQLite table and mirrored in a
 * ConcurrentDictionary keyed by name. On construction, every stored row is loaded into the
 * dictionary. RegisterRepo and UnregisterRepo change the table first and the dictionary second,
 * while ListRepos and GetRepo read only the dictionary. Git runs as a child process to find a
 * repository's root and, cached, its current branch.
 */
using ModuleCore.Database;
using ModuleCore.Git.Models;
using SQLite;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace ModuleCore.Git;

public class GitManager
{
    private static readonly Lazy<GitManager> GitManagerInstance = new(() => new GitManager());
    /// <summary>
    /// This is static and shared by every instance. Set it before the first access to Instance to
    /// see the initialisation messages, because the constructor logs them.
    /// </summary>
    private static Action<string>? _debugWriterDelegate;
    private readonly DatabaseManager _db;
    private readonly ConcurrentDictionary<string, InternalGitRegistration> _registrations;
    public static GitManager Instance => GitManagerInstance.Value;
    /// <summary>
    /// Builds a new instance on each access, which reloads from the same database file instead of
    /// sharing the singleton's dictionary.
    /// </summary>
    internal static GitManager InternalFreshInstance => new GitManager();
    private GitManager()
    {
        _registrations = new();
        _db = new DatabaseManager("git.db");
        InitialiseRegistrations();
    }

    private void InitialiseRegistrations()
    {
        _debugWriterDelegate?.Invoke("Initialising GitManager from first run - this should only happen once.");
        _db.InConnection((conn) =>
        {
            // Creates the table, with its unique index on Name, only if it is missing, so the load
            // below works on a new database.
            var res = conn.CreateTable<InternalGitRegistration>();
            if (res == CreateTableResult.Created)
            {
                _debugWriterDelegate?.Invoke("Created table GitRegistration.");
            }
        });

        _debugWriterDelegate?.Invoke("Loading previous registrations from database.");
        var registrations = _db.InConnection((conn) => conn.Table<InternalGitRegistration>().ToList());
        foreach (var registration in registrations)
        {
            _debugWriterDelegate?.Invoke($"Loading {registration.Name} ({registration.Id}) from database...");
            // A row whose name is already in the dictionary is skipped and only reported.
            if (!_registrations.TryAdd(registration.Name, registration))
            {
                _debugWriterDelegate?.Invoke("...failed to restore - potential duplicate name.");
            }
        }
    }

    public string RegisterRepo(string absoluteRepositoryLocation, string registrationName)
    {
        // A blank name falls back to the last folder of the path; for example, /src/app gives app.
        registrationName = string.IsNullOrWhiteSpace(registrationName) ? new DirectoryInfo(absoluteRepositoryLocation).Name : registrationName;

        var registration = new InternalGitRegistration
        {
            Name = registrationName,
            Location = absoluteRepositoryLocation,
            Id = Guid.CreateVersion7()
        };

        return _db.InConnection((conn) =>
        {
            // Exists opens a second connection of its own. The check uses the table rows, not the
            // dictionary.
            var alreadyExists = _db.Exists("SELECT 1 \r\n" +
                "FROM GitRegistration\r\n" +
                "WHERE Name = ?",
                registration.Name);
            if (alreadyExists)
            {
                throw new Exception($"A Git repo is already registered with the name {registrationName}.");
            }

            // The row is written before the dictionary entry, so the table is what later instances
            // reload.
            conn.Insert(registration);
            if (_registrations.TryAdd(registrationName, registration))
            {
                _debugWriterDelegate?.Invoke($"Registered '{registration.Location}' to name '{registrationName}'");
                return registrationName;
            }
            throw new Exception("An error occured during registration.");
        });
    }

    public void UnregisterRepo(string registrationName)
    {
        _db.InConnection((conn) =>
        {
            var reg = conn.Query<InternalGitRegistration>("SELECT Id\r\n      ,Name\r\n      ,Location\r\nFROM GitRegistration\r\n" +
                "WHERE Name = ?", [registrationName]).FirstOrDefault();
            if (reg is null)
            {
                throw new Exception($"No registration exists for '{registrationName}'.")
                {
                    Source = "unregister-repository"
                };
            }

            var res = conn.Delete<InternalGitRegistration>(reg.Id);
            // When no row is deleted, the dictionary is left unchanged and nothing is logged or
            // thrown.
            if (res == 0)
            {

            }
            else if (_registrations.TryRemove(registrationName, out var _))
            {
                _debugWriterDelegate?.Invoke($"Removed {registrationName}.");
            }
            else
            {
                throw new Exception("Failed to remove registration - no registration exists.")
                {
                    Source = "unregister-repository"
                };
            }
        });
    }

    public List<GitRegistration> ListRepos()
    {
        // Built from the in-memory dictionary. Reading CurrentBranch may run git for each entry
        // whose cached branch has expired.
        return _registrations.Select(x => new GitRegistration
        {
            Name = x.Value.Name,
            Location = x.Value.Location,
            CurrentBranch = x.Value.CurrentBranch
        }).ToList();
    }

    public string GetRepo(string registeredName)
    {
        // Null or empty names are rejected. Lookups use the exact, case-sensitive dictionary key.
        if (string.IsNullOrEmpty(registeredName))
        {
            throw new Exception("Name cannot be null");
        }

        if (_registrations.TryGetValue(registeredName, out var registration))
        {
            return registration.Location;
        }

        throw new Exception($"No git repo has been registered with the name {registeredName}");
    }

    public static ParsedGitFolderDetails IsGitRepo(string path)
    {
        _debugWriterDelegate?.Invoke("Checking if current directory is a git repository...");

        // git -C runs in the given path, and rev-parse --show-toplevel prints the root of the
        // enclosing work tree, so a subfolder resolves to its repository root.
        ProcessStartInfo startInfo = new("git", ["-C", path, "rev-parse", "--show-toplevel"])
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };

        var process = Process.Start(startInfo);
        if (process is null)
        {
            throw new Exception("git failed to start")
            {
                Source = "git-process"
            };
        }

        process.WaitForExit();
        // Standard output is checked first, and any output is taken as the root path, trimmed of
        // its newline.
        if (!process.StandardOutput.EndOfStream)
        {
            var rawOutput = process.StandardOutput.ReadToEnd();
            var workingDirectory = new DirectoryInfo(rawOutput.Trim());

            _debugWriterDelegate?.Invoke("...location is a git repo!");
            var details = new ParsedGitFolderDetails
            {
                Directory = workingDirectory.FullName,
                Folder = workingDirectory.Name
            };
            return details;
        }
        else if (!process.StandardError.EndOfStream)
        {
            // With no output, git's error text becomes the exception message, tagged
            // git-not-found.
            throw new Exception(process.StandardError.ReadToEnd())
            {
                Source = "git-not-found"
            };
        }

        throw new Exception("Unable to determine if directory is repository: git command returned no output or errors.")
        {
            Source = "git-parse-failed"
        };
    }

    public static void SetDebugWriter(Action<string> debugWriter)
    {
        _debugWriterDelegate = debugWriter;
    }

    public static void ClearDebugWriter()
    {
        _debugWriterDelegate = null;
    }

    /// <summary>
    /// The table name is the text GitRegistration, which is the name the SQL strings above query.
    /// </summary>
    [SQLite.Table(InternalGitRegistration.TableName)]
    private class InternalGitRegistration
    {
        internal const string TableName = nameof(GitRegistration);
        /// <summary>
        /// This is the tick count before which the cached branch is reused. Its starting value of 0
        /// makes the first read run git.
        /// </summary>
        private long _nextCheckTime = 0;

        private string _currentBranch = string.Empty;
        [PrimaryKey]
        public Guid Id { get; set; }
        [Indexed(Unique = true)]
        public string Name { get; set; } = null!;
        public string Location { get; set; } = null!;
        public string CurrentBranch => GetCurrentBranch();

        private string GetCurrentBranch()
        {
            var currentTime = DateTime.Now;
            if (currentTime.Ticks < _nextCheckTime)
            {
                return this._currentBranch.Trim();
            }

            // Prints the checked-out branch name, and the result is cached for 15 minutes from
            // this call.
            ProcessStartInfo startInfo = new("git", ["-C", Location, "branch", "--show-current"])
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            var process = Process.Start(startInfo);
            if (process is null)
            {
                throw new Exception("git failed to start");
            }

            process.WaitForExit();
            if (!process.StandardOutput.EndOfStream)
            {
                this._currentBranch = process.StandardOutput.ReadToEnd();
            }
            // Error text, when present, replaces any output read above and is cached the same way.
            if (!process.StandardError.EndOfStream)
            {
                this._currentBranch = process.StandardError.ReadToEnd();
            }

            _nextCheckTime = currentTime.AddMinutes(15).Ticks;

            return this._currentBranch.Trim();
        }
    }
}

/// <summary>
/// Directory is the full path of the repository root, and Folder is its last segment.
/// </summary>
public class ParsedGitFolderDetails
{
    public string? Directory { get; init; }
    public string? Folder { get; init; }

}
