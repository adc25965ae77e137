using System;

namespace GalroVex
{
    public static partial class ModMain2
    {
        static readonly object oLogLock = new object();

        // Trace line in Isislog.log through ModMain.LogData; flushed so the log is complete if the
        // program ends without closing it. Threads share the one writer, hence the lock.
        internal static void WriteLog(string sText, string sWhere)
        {
            lock (oLogLock)
            {
                ModMain.LogData(string.IsNullOrEmpty(sWhere) ? sText : sText + " | " + sWhere);
                try
                {
                    ModDeclare.swLogFile?.Flush();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
