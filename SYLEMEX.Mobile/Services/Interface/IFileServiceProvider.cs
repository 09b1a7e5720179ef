/*
 * Contract for saving named bytes and opening them; the result reports success.
 */
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IFileServiceProvider
    {
        Task<bool> SaveAndOpenFile(string name, byte[] data);
    }
}
