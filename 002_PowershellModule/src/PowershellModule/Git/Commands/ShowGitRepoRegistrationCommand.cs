/*
 * Changes location to the directory stored for a registered name. The previous location is pushed
 * first, so Pop-Location can return, unless NoStack is given.
 */
using System.Management.Automation;
using ModuleCore.Git;

namespace PowershellModule.Git.Commands;

[Cmdlet(VerbsCommon.Show, GitCommands.GitRepoRegistrationNoun)]
public class ShowGitRepoRegistrationCommand : PSCmdlet
{
    protected override void ProcessRecord()
    {
        var dir = GitManager.Instance.GetRepo(Name);

        if (!NoStack)
        {
            // An empty stack name pushes onto the default location stack.
            SessionState.Path.PushCurrentLocation(string.Empty);
        }
        
        SessionState.Path.SetLocation(dir);
        
        base.ProcessRecord();
    }

    [Parameter(Position = 0, ValueFromPipeline = true, Mandatory = true, HelpMessage = "Reference name for the repo")]
    public string Name { get; set; }

    [Parameter(Mandatory = false, HelpMessage = "Changes directory directly instead of using Set-Location")]
    [Alias("NoPushLocation")]
    public SwitchParameter NoStack { get; set; }
}
