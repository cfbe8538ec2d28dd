/*
 * Defines the call shape for block routines that take a ProgramCode plus loose arguments, and
 * imports one unmanaged cdecl PID routine.
 */
using Owen.ProgrammableRelay;
using System.Runtime.InteropServices;

namespace Simulator
{
    public delegate void FunctionalBlock(ProgramCode program, params object[] args);

    public static class Native
    {
        /// <summary>
        /// The raw pointer parameters mean callers must use unsafe code, and the two flags are
        /// passed as bytes.
        /// </summary>
        [DllImport(@"DeviceInternalFunctions.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern unsafe float SimulatePid(void* instanceMemory, void** parameters, float pv, float sp, byte enablePid, byte firstRun, uint cTime);
    }
}
