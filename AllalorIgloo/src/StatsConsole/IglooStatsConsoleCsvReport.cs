/*
 * Writes stats snapshots to a semicolon-separated file under Application.persistentDataPath. Each
 * console session adds a header row, followed by one row per snapshot. On Init it opens or creates
 * the file, writing system info when the file is new. It then trims older sessions so that, with
 * the new one, at most the configured number remain, and writes a fresh header row whose end
 * offset it remembers. Each TakeSnapshot collects GetLoggedInfo from every module and splices
 * first-seen keys into that header row by shifting the rest of the file. It then appends one value
 * per known column.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;

namespace Allalor.Igloo.StatsConsole
{
	public class IglooStatsConsoleCsvReport : IIglooStatsConsoleReporter
	{
		/// <summary>
		/// With the default sub-path this gives persistentDataPath +
		/// "/StatsConsoleLogFiles/StatsConsoleReport.csv".
		/// </summary>
		private const string LOG_FILEPATH = "{0}{1}/StatsConsoleReport.csv";
		/// <summary>
		/// Starts every session's header row, and CheckForSessionOverflow counts sessions by
		/// searching for it.
		/// </summary>
		private const string LOG_FIRST_COLUMNS = "TAG;realtimeSinceStartup;StatsReset;";
		private readonly List<string> m_ColumnToAdd = new List<string>();
		private FileStream m_LogFilestream;
		/// <summary>
		/// Maps every column seen this session to the value pending for the next row. Values are
		/// cleared after each row, so a column with no value that time is left blank.
		/// </summary>
		private Dictionary<string, string> m_ColumnHeaderDictionary;
		/// <summary>
		/// Byte offset just past the last column name in the current header row, where new names
		/// are inserted.
		/// </summary>
		private long m_ColumnHeaderIndexInFile;
		private Func<Dictionary<string, AbstractIglooStatsModule>> m_ModuleListGetter;

		public void Init(string aLogFilePath, Func<Dictionary<string, AbstractIglooStatsModule>> aModuleListGetter , int aMaxLogSessionToKeep)
		{
			// Clamped to at least 1.
			aMaxLogSessionToKeep = Mathf.Max(aMaxLogSessionToKeep, 1);
			m_ModuleListGetter = aModuleListGetter;
			m_ColumnHeaderDictionary = new Dictionary<string, string>();
			// Errors are only logged. If the file cannot be opened, m_LogFilestream stays null and
			// later writes and snapshots return early.
			try
			{
				CheckForCsvFile(aLogFilePath);
				CheckForSessionOverflow(aMaxLogSessionToKeep);
				WriteColumnHeaders();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError(e.Message);
			}
		}

		#region Logfile stuff

		private void CheckForCsvFile(string aLogFilePath = "")
		{
			var filePath = string.Format(LOG_FILEPATH, Application.persistentDataPath, aLogFilePath);
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));

			var logFileExist = File.Exists(filePath);
			m_LogFilestream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
			// System info is written only when the file is created, so it appears once, before the
			// first session.
			if (logFileExist == false)
			{
				WriteSystemInfoHeader();
			}
			// move cursor to end of file (for new log session)
			m_LogFilestream.Position = m_LogFilestream.Length;
		}

		private void CheckForSessionOverflow(int aMaxLogSessionToKeep)
		{
			byte[] bytesInFile = new byte[m_LogFilestream.Length];
			m_LogFilestream.Position = 0x0;
			int nbBytesRead = m_LogFilestream.Read(bytesInFile, 0, (int)m_LogFilestream.Length);

			if (nbBytesRead <= 0)
			{
				return;
			}

			// get all logSession index
			var indexList = new List<int>();
			string logFileString = Encoding.UTF8.GetString(bytesInFile);
			int curIndex = 0;
			while (curIndex < logFileString.Length)
			{
				var index = logFileString.IndexOf(LOG_FIRST_COLUMNS, curIndex, StringComparison.OrdinalIgnoreCase);
				if (index == -1)
				{
					break;
				}
				indexList.Add(index);
				// Searching again one character after each match counts every header row once.
				curIndex = index + 1;
			}

			// if there is more than the max number of session in the save file
			// remove the older sessions
			if (indexList.Count >= aMaxLogSessionToKeep)
			{
				// Example with max 3 and 4 sessions: startIndexOnZero is 2, so sessions 0 and 1
				// are removed and two remain before the new one. With max 1, everything from the
				// first header to the end of the file is cut. Text before the first header is
				// kept.
				var startIndexOnZero = indexList.Count - aMaxLogSessionToKeep + 1;
				var cutIndex = startIndexOnZero < indexList.Count ? indexList[startIndexOnZero] : logFileString.Length;
				logFileString = logFileString.Remove(indexList[0], cutIndex - indexList[0]);
				m_LogFilestream.Position = 0x0;
				WriteToLogFile(new StringBuilder(logFileString));
				// The rewritten text is shorter than before, so the leftover tail is truncated.
				m_LogFilestream.SetLength(m_LogFilestream.Position);
			}
		}

		protected virtual void WriteSystemInfoHeader()
		{
			var strBuilder = new StringBuilder();
			SystemInfoModule.ComputeOsLine(strBuilder);
			SystemInfoModule.ComputeUnityPlayerLine(strBuilder);
			SystemInfoModule.ComputeCpuLine(strBuilder);
			SystemInfoModule.ComputeGpuNameLine(strBuilder);
			SystemInfoModule.ComputeGpuVersionLine(strBuilder);
			SystemInfoModule.ComputeGpuSpecLine(strBuilder);
			SystemInfoModule.ComputeRamLine(strBuilder);
			SystemInfoModule.ComputeScreenInfoLine(strBuilder);
			WriteToLogFile(strBuilder);
		}

		private void WriteColumnHeaders()
		{
			var strBuilder = new StringBuilder();
			// Three blank lines separate sessions. The offset is taken after the header text, so
			// new column names are added at the end of this row.
			strBuilder.AppendLine().AppendLine().AppendLine().Append(LOG_FIRST_COLUMNS);
			WriteToLogFile(strBuilder);
			m_ColumnHeaderIndexInFile = m_LogFilestream.Position;
		}

		#endregion

		public void TakeSnapshot(string aHeader, bool aResetStats = false)
		{
			if (m_LogFilestream == null || m_ModuleListGetter == null)
			{
				return;
			}

			var strBuilder = new StringBuilder();
			ComputeSnapshotHeader(aHeader, strBuilder, aResetStats);

			var moduleList = m_ModuleListGetter();
			foreach (var module in moduleList)
			{
				var nameValuePair = module.Value.GetLoggedInfo();
				if (nameValuePair != null)
				{
					// add new logged values to dictionary
					foreach (var logValue in nameValuePair)
					{
						// A first-seen key gets a column: an entry here, and a queued name for the
						// header row.
						if (!m_ColumnHeaderDictionary.ContainsKey(logValue.Key))
						{
							m_ColumnHeaderDictionary.Add(logValue.Key, string.Empty);
							m_ColumnToAdd.Add(logValue.Key);
						}
						m_ColumnHeaderDictionary[logValue.Key] = logValue.Value;
					}
				}
				// Reset runs on every module after its values are read, whatever aResetStats says.
				module.Value.Reset();
			}

			if (m_ColumnToAdd.Count > 0)
			{
				AddNewColumn();
			}

			// The keys are copied first because values are assigned while looping, which would
			// otherwise change the dictionary during its own enumeration.
			var curKeyList = new List<string>(m_ColumnHeaderDictionary.Keys);
			foreach (var key in curKeyList)
			{
				strBuilder.Append(m_ColumnHeaderDictionary[key]).Append(";");
				m_ColumnHeaderDictionary[key] = string.Empty;
			}

			WriteToLogFile(strBuilder);
		}

		private void AddNewColumn()
		{
			var strBuilder = new StringBuilder();
			for (var i = 0; i < m_ColumnToAdd.Count; i++)
			{
				strBuilder.Append(m_ColumnToAdd[i]).Append(";");
			}
			// The new names go into the header row in the order the keys were first seen.
			InserInfile(strBuilder);
			m_ColumnToAdd.Clear();
		}

		private void ComputeSnapshotHeader(string aHeader, StringBuilder aStringBuilder, bool aResetStats)
		{
			aStringBuilder.AppendLine()
				.Append(aHeader)
				.Append(";")
				.Append(Time.realtimeSinceStartup)
				.Append(";")
				.Append(aResetStats.ToString())
				.Append(";");
		}

		private void WriteToLogFile(StringBuilder aStrBuilder)
		{
			if (m_LogFilestream == null)
			{
				return;
			}

			// Each write is flushed at once, so the file on disk stays current.
			byte[] strInBytes = new UTF8Encoding(true).GetBytes(aStrBuilder.ToString());
			m_LogFilestream.Write(strInBytes, 0x0, strInBytes.Length);
			m_LogFilestream.Flush();
		}

		private void InserInfile(StringBuilder aStrBuilder)
		{
			byte[] strInBytes = new UTF8Encoding(true).GetBytes(aStrBuilder.ToString());
			// Saves every byte after the header offset, writes the names there, moves the offset
			// past them, then writes the saved bytes back. Example: with the header ending at 500
			// and a file of 800 bytes, inserting "Fps;" leaves an 804-byte file, an offset of 504,
			// and the position at the end, ready for the next append.
			var fileInfoOnStringLength = m_LogFilestream.Length - m_ColumnHeaderIndexInFile;

			byte[] buffer = new byte[fileInfoOnStringLength];
			m_LogFilestream.Position = m_ColumnHeaderIndexInFile;
			int nbBytesRead = m_LogFilestream.Read(buffer, 0x0, (int)(m_LogFilestream.Length - m_ColumnHeaderIndexInFile));

			m_LogFilestream.Position = m_ColumnHeaderIndexInFile;
			m_LogFilestream.Write(strInBytes, 0x0, strInBytes.Length);
			m_ColumnHeaderIndexInFile = m_LogFilestream.Position;

			if (nbBytesRead > 0)
			{
				m_LogFilestream.Write(buffer, 0x0, buffer.Length);
			}
		}

		public void Dispose()
		{
			// Closes the stream but leaves the field set.
			if (m_LogFilestream != null)
			{
				m_LogFilestream.Close();
			}
		}
	}
}
