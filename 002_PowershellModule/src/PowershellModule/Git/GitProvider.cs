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

    }

    protected override PSDriveInfo RemoveDrive(PSDriveInfo drive)
    {
        return base.RemoveDrive(drive);
    }

    protected override void GetChildNames(string path, ReturnContainers returnContainers)
    {
    }

    protected override void GetChildItems(string path, bool recurse)
    {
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
        if (child == "test")
        {
            base.SessionState.Path.SetLocation(@"F:/Repos/PowershellModule/src/PowershellModule/Git");
            return @"F:/Repos/PowershellModule/src/PowershellModule/Git";
        }
        return base.MakePath(parent, child);
    }

    protected override bool IsValidPath(string path)
    {
        throw new NotSupportedException();
    }
}
