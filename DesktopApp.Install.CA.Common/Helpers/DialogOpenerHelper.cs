/*
 * Starts the given thread, which must not have been started yet, in a single-threaded apartment
 * and blocks the caller until the thread ends.
 */
using System.Threading;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public static class DialogOpenerHelper
    {
        public static void StartDialogAsync(Thread thread)
        {
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            thread.Interrupt();
        }
    }
}
