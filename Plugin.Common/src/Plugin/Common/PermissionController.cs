/*
 * Grants the current user rights on a file or folder. Where the file system keeps no Windows
 * access rules (as under Mono), the request is left as it is.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Plugin.Common
{
    public class PermissionController
    {
        private readonly string _path;

        public PermissionController(string path)
        {
            _path = path;
        }

        public void Allow(FileSystemRights rights)
        {
            try
            {
                var identity = WindowsIdentity.GetCurrent().User;
                if (Directory.Exists(_path))
                {
                    var security = Directory.GetAccessControl(_path);
                    security.AddAccessRule(new FileSystemAccessRule(identity, rights,
                        InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
                    Directory.SetAccessControl(_path, security);
                }
                else if (File.Exists(_path))
                {
                    var security = File.GetAccessControl(_path);
                    security.AddAccessRule(new FileSystemAccessRule(identity, rights, AccessControlType.Allow));
                    File.SetAccessControl(_path, security);
                }
            }
            catch (Exception ex) when (ex is PlatformNotSupportedException || ex is NotImplementedException || ex is UnauthorizedAccessException)
            {
            }
        }
    }
}
