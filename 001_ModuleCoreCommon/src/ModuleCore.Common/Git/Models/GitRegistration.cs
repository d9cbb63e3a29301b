/*
 * Holds a registration's name, path and branch as returned by ListRepos.
 */
namespace ModuleCore.Git.Models;

public class GitRegistration
{
    public required string Name { get; set; }
    public required string Location { get; set; }
    public required string CurrentBranch { get; set; }
}
