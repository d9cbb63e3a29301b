/*
 * Holds the noun shared by the repository-registration cmdlet attributes.
 */
namespace PowershellModule.Git.Commands;

public class GitCommands
{
    public const string GitRepoRegistrationNoun = "GitRepoRegistration";
}
