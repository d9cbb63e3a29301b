/*
 * Registers the git repository that contains the current location under a reference name.
 * GitManager's debug output is routed to this cmdlet's debug stream while it runs. Any exception
 * is reported as a non-terminating error.
 */
using System.Management.Automation;
using ModuleCore.Git;

namespace PowershellModule.Git.Commands;

[Cmdlet(VerbsCommon.New, GitCommands.GitRepoRegistrationNoun)]
public sealed class NewGitRepoRegistrationCommand : PSCmdlet
{
    protected override void ProcessRecord()
    {
        try
        {
            GitManager.SetDebugWriter(WriteDebug);

            var detail = GitManager.IsGitRepo(SessionState.Path.CurrentLocation.Path);

            if (string.IsNullOrWhiteSpace(Name))
            {
                WriteDebug("No name given for registration, defaulting to git folder root.");
            }
        
            // Only a null Name falls back to the repository folder name. An empty or whitespace
            // Name is passed on unchanged.
            GitManager.Instance.RegisterRepo(detail.Directory, Name ?? detail.Folder);

            GitManager.ClearDebugWriter();
            
            base.ProcessRecord();
        }
        catch (Exception e)
        {
            WriteError(new ErrorRecord(e, e.Source, ErrorCategory.OperationStopped, null));
        }
    }

    [Parameter(Position = 0, ValueFromPipeline = true, HelpMessage = "Reference name for the repo")]
    public string Name { get; set; }
}
