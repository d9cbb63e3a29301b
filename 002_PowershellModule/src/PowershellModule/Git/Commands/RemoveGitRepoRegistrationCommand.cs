/*
 * Removes a repository registration by name. With no name, it uses the folder name of the git
 * repository containing the current location. Failures become non-terminating errors.
 */
using System.Management.Automation;
using ModuleCore.Git;

namespace PowershellModule.Git.Commands;

[Cmdlet(VerbsCommon.Remove, GitCommands.GitRepoRegistrationNoun)]
public class RemoveGitRepoRegistrationCommand : PSCmdlet
{
    protected override void ProcessRecord()
    {
        try
        {
            GitManager.SetDebugWriter(WriteDebug);
            
            // IsNullOrEmpty is used here, so a whitespace-only Name is used as the key.
            var key = string.IsNullOrEmpty(Name)
                    ? GitManager.IsGitRepo(SessionState.Path.CurrentLocation.Path).Folder
                    : Name;
        
            GitManager.Instance.UnregisterRepo(key);
            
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
