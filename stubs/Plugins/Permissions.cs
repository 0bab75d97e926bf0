// Stand-in for Plugin.Permissions (Plugin.Permissions NuGet): not the real library; every permission is granted
// unless a test sets another Status.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    public enum PermissionStatus { Denied, Granted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public class PermissionsStandIn : IPermissions
    {
        public PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status);

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => Status));
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsStandIn();
    }
}
