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
        if (drive.Root != string.Empty)
        {
            throw new Exception("Drive root must be an empty string");
        }
        return base.NewDrive(drive);
    }

    protected override void NewItem(string path, string itemTypeName, object? newItemValue)
    {
        GitManager.Instance.RegisterRepo(newItemValue.ToString(), path);
    }

    protected override PSDriveInfo RemoveDrive(PSDriveInfo drive)
    {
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

    protected override string MakePath(string parent, string child)
    {
        var registration = parent == string.Empty ? GitManager.Instance.ListRepos().Find(r => r.Name == child) : null;
        if (registration is not null)
        {
            base.SessionState.Path.SetLocation(registration.Location);
            return registration.Location;
        }
        return base.MakePath(parent, child);
    }

    protected override bool IsValidPath(string path)
    {
        throw new NotSupportedException();
    }
}
