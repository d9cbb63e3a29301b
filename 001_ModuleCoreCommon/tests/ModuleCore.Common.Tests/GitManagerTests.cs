/*
 * Tests for GitManager registration give each test instance a unique name and a new temp folder,
 * and work through InternalFreshInstance managers. They check the refusal messages for taken and
 * unknown names and for a folder outside any repo. They also check that a registration made by one
 * manager is listed by another.
 */
using ModuleCore.Git;

namespace ModuleCore.Common.Tests;

public class GitManagerTests
{
    /// <summary>
    /// A new Guid per instance keeps names from clashing with registrations that other managers can
    /// still read back.
    /// </summary>
    private readonly string _name = Guid.NewGuid().ToString();
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    [Fact]
    public void ATakenNameIsRefused()
    {
        var manager = GitManager.InternalFreshInstance;
        manager.RegisterRepo(_folder, _name);

        var error = Assert.Throws<Exception>(() => manager.RegisterRepo(_folder, _name));
        Assert.Equal($"A Git repo is already registered with the name {_name}.", error.Message);
    }

    [Fact]
    public void AnUnknownNameIsRefused()
    {
        var manager = GitManager.InternalFreshInstance;

        Assert.Equal($"No git repo has been registered with the name {_name}", Assert.Throws<Exception>(() => manager.GetRepo(_name)).Message);
        Assert.Equal($"No registration exists for '{_name}'.", Assert.Throws<Exception>(() => manager.UnregisterRepo(_name)).Message);
    }

    [Fact]
    public void AFolderOutsideAnyRepoIsRefused()
    {
        var error = Assert.Throws<Exception>(() => GitManager.IsGitRepo(_folder));
        Assert.Contains("not a git repository", error.Message);
    }

    [Fact]
    public void RegistrationsAreReadBackByAFreshManager()
    {
        // A second fresh manager lists the entry, so the registration outlives the manager that
        // made it.
        GitManager.InternalFreshInstance.RegisterRepo(_folder, _name);

        var registration = Assert.Single(GitManager.InternalFreshInstance.ListRepos(), r => r.Name == _name);
        Assert.Equal(_folder, registration.Location);
    }
}
