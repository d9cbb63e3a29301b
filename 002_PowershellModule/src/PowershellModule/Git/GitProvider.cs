/*
 * Exposes repository registrations as a navigation provider, listing each registration name as a
 * child item. Every path is reported as an existing container. Creating a drive hooks location
 * changes, so moving onto a registration name on this provider jumps to that repository's
 * directory. Removing the drive unhooks the handler.
 */
using System.Management.Automation;
using System.Management.Automation.Provider;
using ModuleCore.Git;

namespace PowershellModule.Git;

[CmdletProvider(Name, ProviderCapabilities.None)]
public class GitProvider : NavigationCmdletProvider
{
    public const string Name = "GitRepo";


    protected override PSDriveInfo NewDrive(PSDriveInfo drive)
    {
        // With an empty root, a provider path is just the registration name, which EnterRepo
        // compares directly.
        if (drive.Root != string.Empty)
        {
            throw new Exception("Drive root must be an empty string");
        }
        SessionState.InvokeCommand.LocationChangedAction += EnterRepo;
        return base.NewDrive(drive);
    }

    protected override void NewItem(string path, string itemTypeName, object? newItemValue)
    {
        // The item value is stored as the repository directory and the path as its name.
        GitManager.Instance.RegisterRepo(newItemValue.ToString(), path);
    }

    protected override PSDriveInfo RemoveDrive(PSDriveInfo drive)
    {
        SessionState.InvokeCommand.LocationChangedAction -= EnterRepo;
        return base.RemoveDrive(drive);
    }

    protected override void GetChildNames(string path, ReturnContainers returnContainers)
    {
        foreach (var registration in GitManager.Instance.ListRepos())
        {
            WriteItemObject(registration.Name, registration.Name, true);
        }
    }

    protected override void GetChildItems(string path, bool recurse)
    {
        foreach (var registration in GitManager.Instance.ListRepos())
        {
            WriteItemObject(registration, registration.Name, true);
        }
    }

    protected override bool IsItemContainer(string path)
    {
        return true;
    }

    protected override bool ItemExists(string path)
    {
        return true;
    }

    private static void EnterRepo(object? sender, LocationChangedEventArgs e)
    {
        // Only moves onto this provider are checked, and the provider path must equal a
        // registration name exactly.
        var registration = e.NewPath.Provider.Name == Name ? GitManager.Instance.ListRepos().Find(r => r.Name == e.NewPath.ProviderPath) : null;
        if (registration is not null)
        {
            // The drive's location is reset before redirecting, so the drive does not stay
            // positioned on the registration name.
            e.NewPath.Drive.CurrentLocation = string.Empty;
            e.SessionState.Path.SetLocation(registration.Location);
        }
    }

    protected override string MakePath(string parent, string child)
    {
        return base.MakePath(parent, child);
    }

    protected override bool IsValidPath(string path)
    {
        throw new NotSupportedException();
    }
}
