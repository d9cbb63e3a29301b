/*
 * Integration tests for the PowerShell module's cmdlets and its GitRepo provider. Each test
 * instance gets its own PowerShell session and imports the module from the built assembly. It also
 * gets a temp folder initialised as a git repo on branch main, with a sub folder. Scripts go
 * through Run, which first clears the commands and the error stream so that Error sees only the
 * last script's failure. The tests cover calendar marking, registering, listing, showing and
 * removing repos, and a drive that maps names to folders.
 */
using System.Diagnostics;
using System.Management.Automation;
using PowershellModule.Calendar;

namespace PowershellModule.Tests;

public class CmdletTests : IDisposable
{
    private readonly PowerShell _ps = PowerShell.Create();
    private readonly DirectoryInfo _repo = Directory.CreateTempSubdirectory();

    public CmdletTests()
    {
        // WaitForExit makes sure the repo exists before any test runs, and -b main fixes the
        // branch name the listing test expects.
        Process.Start("git", ["init", "-q", "-b", "main", _repo.FullName]).WaitForExit();
        _repo.CreateSubdirectory("sub");
        Run($"Import-Module '{typeof(GetCalendarCommand).Assembly.Location}'");
    }

    public void Dispose() => _ps.Dispose();

    private List<string> Run(string script)
    {
        _ps.Commands.Clear();
        _ps.Streams.Error.Clear();
        return _ps.AddScript(script).Invoke().Select(o => o.ToString()).ToList();
    }

    /// <summary>
    /// Assert.Single fails when the last script raised no error or more than one.
    /// </summary>
    private string Error => Assert.Single(_ps.Streams.Error).Exception.Message;

    [Fact]
    public void GetCalendarMarksDaysBeforeToday()
    {
        var lines = Run("Get-Calendar");
        Assert.Contains(DateTime.Now.ToString("MMMM yyyy"), lines[1]);
        // Each day before today is rendered as " x ", so the count equals today's day minus one,
        // for example 0 on the first of a month.
        Assert.Equal(DateTime.Now.Day - 1, lines.Sum(l => l.Split(" x ").Length - 1));

        Assert.DoesNotContain(Run("Get-Calendar -Date '03/15/2026'"), l => l.Contains(" x "));
    }

    [Fact]
    public void NewGitRepoRegistrationRegistersTheTopFolderThatGetLists()
    {
        // Run from the sub folder, the registration takes the repo's top folder as its location
        // and that folder's name as its name.
        Run($"Set-Location '{_repo.FullName}/sub'; New-GitRepoRegistration");
        Assert.Empty(_ps.Streams.Error);
        Assert.Contains($"{_repo.Name} {_repo.FullName} main", Run("(Get-GitRepoRegistration) | % { \"$($_.Name) $($_.Location) $($_.CurrentBranch)\" }"));

        Run("New-GitRepoRegistration");
        Assert.Equal($"A Git repo is already registered with the name {_repo.Name}.", Error);
        // The parent temp folder lies outside any repository.
        Run($"Set-Location '{_repo.Parent!.FullName}'; New-GitRepoRegistration");
        Assert.Contains("not a git repository", Error);
    }

    [Fact]
    public void ShowGitRepoRegistrationPushesTheLocationOfAPipedName()
    {
        // Moving to / afterwards lets the later checks see that Show changes the location.
        Run($"Set-Location '{_repo.FullName}'; '{_repo.Name}-show' | New-GitRepoRegistration; Set-Location /");

        // Without -NoStack the prior location is pushed, so Pop-Location returns to /, whereas
        // with -NoStack the location stays in the repo after Pop-Location.
        Assert.Equal([_repo.FullName, "/"], Run($"'{_repo.Name}-show' | Show-GitRepoRegistration; (Get-Location).Path; Pop-Location; (Get-Location).Path"));
        Assert.Equal([_repo.FullName, _repo.FullName], Run($"Show-GitRepoRegistration {_repo.Name}-show -NoStack; (Get-Location).Path; Pop-Location; (Get-Location).Path"));
        Run($"Show-GitRepoRegistration {_repo.Name}-none");
        Assert.Equal($"No git repo has been registered with the name {_repo.Name}-none", Error);
    }

    [Fact]
    public void RemoveGitRepoRegistrationRemovesTheCurrentRepo()
    {
        Run($"Set-Location '{_repo.FullName}'; New-GitRepoRegistration; Remove-GitRepoRegistration");
        Assert.Empty(_ps.Streams.Error);
        Assert.DoesNotContain(_repo.Name, Run("(Get-GitRepoRegistration).Name"));

        Run($"Remove-GitRepoRegistration {_repo.Name}");
        Assert.Equal($"No registration exists for '{_repo.Name}'.", Error);
    }

    [Fact]
    public void GitRepoDriveAddsListsAndEntersRepos()
    {
        var folder = _repo.CreateSubdirectory(_repo.Name).FullName;
        // New-Item on the drive maps the given name to the folder passed as -Value.
        Run($"New-PSDrive -Name repos -PSProvider GitRepo -Root ''; New-Item repos:/{_repo.Name} -Value '{folder}'");

        Assert.Contains(_repo.Name, Run("(Get-ChildItem repos:).Name"));
        Assert.Equal(["True", "/"], Run($"Set-Location /; Test-Path repos:/{_repo.Name}; (Get-Location).Path"));
        // Entering a drive path lands in the mapped folder on the FileSystem provider.
        Assert.Equal([folder, "FileSystem"], Run($"Set-Location repos:/{_repo.Name}; (Get-Location).Path; (Get-Location).Provider.Name"));
    }
}
