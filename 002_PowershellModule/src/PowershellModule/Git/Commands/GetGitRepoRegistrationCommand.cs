/*
 * Lists every repository registration held by GitManager. It writes them once in BeginProcessing,
 * so pipeline input has no effect.
 */
using System.Management.Automation;
using ModuleCore.Git;
using ModuleCore.Git.Models;

namespace PowershellModule.Git.Commands;

[Cmdlet(VerbsCommon.Get, GitCommands.GitRepoRegistrationNoun)]
[OutputType(typeof(GitRegistration))]
public class GetGitRepoRegistrationCommand : PSCmdlet
{
    protected override void BeginProcessing()
    {
        var registrations = GitManager.Instance.ListRepos();
        
        // The list is written as a single object, not enumerated item by item.
        WriteObject(registrations);
        
        base.BeginProcessing();
    }
}
