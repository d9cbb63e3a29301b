/*
 * PSDriveInfo subtype whose protected constructor copies an existing drive's details.
 */
using System.Management.Automation;

namespace PowershellModule.Git;

public class GitPsDriveInfo : PSDriveInfo
{
    protected GitPsDriveInfo(PSDriveInfo driveInfo) : base(driveInfo)
    {
    }
}
