/*
 * Looks up the processes that share the current process's name and kills each one whose Id
 * differs, logging each kill and each failure without stopping the loop.
 */
using System;
using System.Diagnostics;

namespace ObreRen.Utils
{
    public static class AppUtil
    {
        /// <summary>
        /// Kills the other running processes of this executable, never this one.
        /// </summary>
        public static void ForceKillCastProcess()
        {
            using (Process current = Process.GetCurrentProcess())
            {
                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    try
                    {
                        if (process.Id != current.Id)
                        {
                            Log.D("ForceKillCastProcess kill {0}", process.Id);
                            // Kill can throw, for instance when access is denied or the process
                            // has already exited; the catch logs it and the loop goes on.
                            process.Kill();
                        }
                    }
                    catch (Exception e)
                    {
                        Log.E("ForceKillCastProcess {0}", e.Message);
                    }
                }
            }
        }
    }
}
