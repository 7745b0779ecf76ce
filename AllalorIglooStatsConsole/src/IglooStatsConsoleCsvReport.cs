/*
 * Records console module stats into a semicolon-separated CSV under the persistent data path. Init
 * opens or creates the file, writing a system-info block only on creation, then trims old sessions
 * and appends a fresh header row for this session. Each TakeSnapshot gathers every module's logged
 * key/value pairs, inserts any new keys into this session's header row, then appends one data row.
 * The stream stays open between calls and is closed by Dispose.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

namespace Allalor.Igloo.StatsConsole {
    public class IglooStatsConsoleCsvReport : IIglooStatsConsoleReporter {
        /// <summary>
        /// The log path is joined with no separator, so it should start with a slash:
        /// "/StatsConsoleLogFiles" gives
        /// &lt;persistent&gt;/StatsConsoleLogFiles/StatsConsoleReport.csv.
        /// </summary>
        private const string LOG_FILEPATH = "{0}{1}/StatsConsoleReport.csv";
        /// <summary>
        /// Starts each session's header row; CheckForSessionOverflow counts sessions by searching
        /// for this text.
        /// </summary>
        private const string LOG_FIRST_COLUMNS = "TAG;realtimeSinceStartup;StatsReset;";

        private FileStream m_LogFilestream;
		Dictionary<string, string> m_ColumnHeaderDictionary;
		List<string> m_ColumnToAdd = new List<string>();
		/// <summary>
		/// Byte offset just past the current header row, where new column names get inserted.
		/// </summary>
		long m_ColumnHeaderIndexInFile;

        private Func<Dictionary<string, AbstractIglooStatsModule>> m_ModuleListGetter;

        public void Init(string aLogFilePath, Func<Dictionary<string, AbstractIglooStatsModule>> aModuleListGetter, int aMaxLogSessionToKeep) {
            // At least one session is always kept.
            aMaxLogSessionToKeep = Mathf.Max(aMaxLogSessionToKeep, 1);
            m_ModuleListGetter = aModuleListGetter;
            m_ColumnHeaderDictionary = new Dictionary<string, string>();
            // An IO failure is only logged; if the stream never opened, WriteToLogFile and
            // TakeSnapshot do nothing.
            try {
                CheckForCsvFile(aLogFilePath);
                CheckForSessionOverflow(aMaxLogSessionToKeep);
                WriteColumnHeaders();
            }
            catch (Exception e) {
                Debug.LogError(e.Message);
            }
        }

        private void CheckForCsvFile(string aLogFilePath = "") {
            string filePath = string.Format(LOG_FILEPATH, Application.persistentDataPath, aLogFilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            bool fileExist = File.Exists(filePath);
            m_LogFilestream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            if (!fileExist) {
                WriteSystemInfoHeader();
            }
            // Seek to the end so later writes append.
            m_LogFilestream.Position = m_LogFilestream.Length;
        }

        private void CheckForSessionOverflow(int aMaxLogSessionToKeep) {
            // The whole file is read into memory to find session starts.
            byte[] b = new byte[m_LogFilestream.Length];
            m_LogFilestream.Position = 0;
            UInt32 read = (UInt32)m_LogFilestream.Read(b, 0, (int)m_LogFilestream.Length);
            if (read <= 0) {
                return;
            }

            string str = System.Text.Encoding.UTF8.GetString(b);
            List<int> nbOfLogSession = new List<int>();
            int i = 0;
            while (i < str.Length) {
                // Ordinal search; restarting one past each hit keeps the loop moving forward.
                int nextIndex = str.IndexOf(LOG_FIRST_COLUMNS, i, StringComparison.Ordinal);
                if (nextIndex == -1)
                    break;

                nbOfLogSession.Add(nextIndex);
                i = nextIndex + 1;
            }

            // With N sessions found and M to keep, the oldest N-M+1 are cut so the new session
            // makes M. Example: N=10, M=10 gives index 1, removing only session 0. N=3, M=1 gives
            // index 3, past the list, so everything from the first session to the end goes. Text
            // before the first session, the system-info block, is kept.
            if (nbOfLogSession.Count >= aMaxLogSessionToKeep) {
                int index = nbOfLogSession.Count - aMaxLogSessionToKeep + 1;
                int removeEnd = index < nbOfLogSession.Count ? nbOfLogSession[index] : str.Length;
                str = str.Remove(nbOfLogSession[0], removeEnd - nbOfLogSession[0]);

                m_LogFilestream.Position = 0;
                WriteToLogFile(new StringBuilder(str));
                // Rewriting from the start and truncating drops the leftover tail of the longer
                // old content.
                m_LogFilestream.SetLength(m_LogFilestream.Position);
            }
        }

        protected virtual void WriteSystemInfoHeader() {
            StringBuilder stringBuilder = new StringBuilder();
            SystemInfoModule.ComputeOsLine(stringBuilder);
            SystemInfoModule.ComputeUnityPlayerLine(stringBuilder);
            SystemInfoModule.ComputeCpuLine(stringBuilder);
            SystemInfoModule.ComputeGpuNameLine(stringBuilder);
            SystemInfoModule.ComputeGpuVersionLine(stringBuilder);
            SystemInfoModule.ComputeGpuSpecLine(stringBuilder);
            SystemInfoModule.ComputeRamLine(stringBuilder);
            SystemInfoModule.ComputeScreenInfoLine(stringBuilder);
            WriteToLogFile(stringBuilder);
        }

        private void WriteColumnHeaders() {

			StringBuilder stringBuilder = new StringBuilder();

			// Three blank lines separate this session from the previous one.
			stringBuilder.AppendLine().AppendLine().AppendLine().Append(LOG_FIRST_COLUMNS);

			WriteToLogFile(stringBuilder);

			m_ColumnHeaderIndexInFile = m_LogFilestream.Position;
        }
 
		public void TakeSnapshot(string aHeader, bool aResetStats = false) {
			if(m_LogFilestream == null || m_ModuleListGetter == null) {
				return;
			}
           
            StringBuilder sw = new StringBuilder();
            ComputeSnapshotHeader(aHeader, sw, aResetStats);
            foreach (var pair in m_ModuleListGetter.Invoke()) {
                Dictionary<string, string> moduleInfoCollection = pair.Value.GetLoggedInfo();
                // A key reported by two modules keeps the last value written.
                if(moduleInfoCollection != null) {
                    foreach (var data in moduleInfoCollection) {
                        if(!m_ColumnHeaderDictionary.ContainsKey(data.Key)){
                            m_ColumnHeaderDictionary.Add(data.Key, "");
							m_ColumnToAdd.Add(data.Key);
                        }
                        m_ColumnHeaderDictionary[data.Key] = data.Value;
                    }
                }
				// Each module's Reset runs after its values are read, whatever aResetStats says;
				// that flag is only written into the row.
				pair.Value.Reset();
            }

			// New columns go into the header before the row is written.
			if(m_ColumnToAdd.Count > 0) {
				AddNewColumn();
			}

            // Iterates a copy of the keys because assigning through the indexer while enumerating
            // would invalidate the enumerator; each value is cleared so a key missing next time
            // yields an empty cell.
            foreach (string data in new List<string>(m_ColumnHeaderDictionary.Keys)) {
                sw.Append(m_ColumnHeaderDictionary[data]).Append(";");
                m_ColumnHeaderDictionary[data] = "";
            }

            WriteToLogFile(sw);
        }

		private void AddNewColumn() {
			StringBuilder sw = new StringBuilder();

			for (int i = 0; i < m_ColumnToAdd.Count; i++) {
				string data = m_ColumnToAdd[i];
				sw.Append(data).Append(";");
			}
			InserInfile(sw);
			m_ColumnToAdd.Clear();
		}

        /// <summary>
        /// Fills the three leading columns: tag, seconds since startup, reset flag.
        /// </summary>
        private void ComputeSnapshotHeader(string aHeader, StringBuilder aStringBuilder, bool aResetStats) {
            aStringBuilder.AppendLine().Append(aHeader).Append(";").Append(Time.realtimeSinceStartup).Append(";")
                          .Append(aResetStats.ToString()).Append(";");
        }

        private void WriteToLogFile(StringBuilder aStrBuilder) {
            if (m_LogFilestream == null) {
                return;
            }
            
            byte[] bytes = new System.Text.UTF8Encoding(true).GetBytes(aStrBuilder.ToString());
            m_LogFilestream.Write(bytes, 0, bytes.Length);
            // Flushing each write keeps the file current if the app stops abruptly.
            m_LogFilestream.Flush();
        }

		/// <summary>
		/// Reads every byte after the header index (this session's rows), writes the new names
		/// there, moves the index past them, then writes the rows back after. Example: adding
		/// "mem;" shifts all rows by 4 bytes. The stream ends at the file's end, so the next row
		/// appends.
		/// </summary>
		private void InserInfile(StringBuilder aStrBuilder) {
			byte[] columnBytes = new System.Text.UTF8Encoding(true).GetBytes(aStrBuilder.ToString());
			
			//fetch b2
			byte[] b2 = new byte[m_LogFilestream.Length - m_ColumnHeaderIndexInFile];
			m_LogFilestream.Position = m_ColumnHeaderIndexInFile;
			int b2Length = m_LogFilestream.Read(b2, 0, (int)(m_LogFilestream.Length - m_ColumnHeaderIndexInFile));

			//write b1
			m_LogFilestream.Position = m_ColumnHeaderIndexInFile;
			m_LogFilestream.Write(columnBytes, 0, columnBytes.Length);
			m_ColumnHeaderIndexInFile = m_LogFilestream.Position;

			if(b2Length > 0) {
				m_LogFilestream.Write(b2, 0, b2.Length);
			}

		}

        public void Dispose() {
            if (m_LogFilestream != null) {
                m_LogFilestream.Close();
            }
        }
    }
}
