/*
 * Declares a reporter that Init configures with a log path, a module source and a session cap,
 * plus snapshot and dispose calls.
 */
using System;
using System.Collections.Generic;

namespace Allalor.Igloo.StatsConsole
{
    public interface IIglooStatsConsoleReporter
    {
        void Init(string aLogFilePath, Func<Dictionary<string, AbstractIglooStatsModule>> aModuleListGetter, int aMaxLogSessionToKeep);

        void TakeSnapshot(string aHeader, bool aResetStats = false);
        void Dispose();
    }
}
