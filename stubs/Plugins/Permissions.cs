// Stand-in for Plugin.Permissions (Plugin.Permissions NuGet): not the real library; every permission is granted.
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
        /// <summary>
        /// Always Granted with no prompt shown, while on a phone the status depends on what the
        /// user allowed.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsStandIn();
    }
}
