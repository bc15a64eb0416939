/*
 * Enable and disable are awaitable Task operations taking uint ids, while Reboot runs
 * synchronously.
 */
using System.Threading.Tasks;

namespace Utils.Interfaces
{
    public interface IOptaneController
    {
        Task EnableOptaneAsync(uint fastDiskId, uint slowDiskId);

        Task DisableOptaneAsync(uint controllerId);

        void Reboot();
    }
}
