/*
 * Registers the service with the installer tool. The constructor builds the process and service
 * installers in the designer part and prints any failure to the console.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace WeltaZo
{
    [RunInstaller(true)]
    public partial class ServiceInstaller : Installer
    {
        /// <summary>
        /// Picked up by the installer tool through RunInstaller(true); it registers the service as
        /// WeltaZo running under LocalSystem.
        /// </summary>
        public ServiceInstaller()
        {
            try
            {
                InitializeComponent();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // A type-load failure is printed along with each of its loader exceptions and then
                // rethrown, so installation fails.
                Console.Out.WriteLine(ex);
                foreach (var exSub in ex.LoaderExceptions)
                {
                    Console.Out.WriteLine(exSub);
                }
                throw ex;
            }
            catch (System.Exception exception)
            {
                // Any other exception is only printed and then swallowed, so construction
                // completes with whatever installers were added before the failure.
                Console.Out.WriteLine(exception);
            }
        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
        }
    }
}
