// Stands in for Xamarin.Essentials.Permissions (Android build): a permission is granted when
// every runtime Android permission it needs is; a request asks the user for the missing ones.
using System.Linq;
using System.Threading.Tasks;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        public abstract class BasePlatformPermission : BasePermission
        {
            public virtual (string androidPermission, bool isRuntime)[] RequiredPermissions { get; }

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(Missing().Length == 0 ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public override async Task<PermissionStatus> RequestAsync()
            {
                string[] missing = Missing();
                if (missing.Length == 0)
                {
                    return PermissionStatus.Granted;
                }
                Permission[] results = await Platform.RequestPermissions(missing);
                return results.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
            }

            string[] Missing()
            {
                // Xamarin.Essentials throws a PermissionException when a needed permission is not
                // declared in AndroidManifest.xml; this stub never reads the manifest.
                return (RequiredPermissions ?? new (string, bool)[0])
                    .Where(p => p.isRuntime && Android.App.Application.Context.CheckSelfPermission(p.androidPermission) != Permission.Granted)
                    .Select(p => p.androidPermission)
                    .ToArray();
            }
        }

        public class LocationWhenInUse : BasePlatformPermission
        {
            public override (string androidPermission, bool isRuntime)[] RequiredPermissions =>
                new[]
                {
                    (Android.Manifest.Permission.AccessCoarseLocation, true),
                    (Android.Manifest.Permission.AccessFineLocation, true),
                };
        }
    }
}
