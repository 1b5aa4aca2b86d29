/*
 * Contract for installing updates from an installer stream and for starting or killing GUI
 * processes.
 */
using System.IO;
using System.Threading.Tasks;

namespace BelvoTia
{
    public interface IProcessManager
    {
        void InstallUpdate(Stream installerStream);

        void StartGuiProcess();

        void KillGuiProcesses();

        Task KillAllSessionLessGuis();
    }
}
