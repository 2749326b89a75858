// Stand-in for Plugin.Permissions: every permission asked for is granted.
using System;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// The library lists many more permission kinds; this stub keeps only these two.
    /// </summary>
    public enum Permission { Unknown, Calendar }
    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission) => Permission = permission;
        public Permission Permission { get; }
    }

    public class CalendarPermission : BasePermission
    {
        public CalendarPermission() : base(Permission.Calendar) { }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        static Task<PermissionStatus> Granted<T>(string what) where T : BasePermission, new()
        {
            Console.WriteLine($"[Permissions] {what} {new T().Permission}: Granted");
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() => Granted<T>("check");
        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => Granted<T>("request");
        /// <summary>
        /// Always false here; the library asks Android whether to show a rationale.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
    }
}
