/*
 * Writes messages to the Windows event log under one fixed source and discards any failure, so
 * logging never throws to callers.
 */
using System.Diagnostics;

namespace soltelio
{
	public static class CoondaLoger
	{
		private static string sSource = "Elrevan";

		public static void addEntry(string entry, EventLogEntryType type)
		{
			try
			{
				EventLog.WriteEntry(sSource, entry, type);
			}
			catch	{}
		}
		
		public static void addEntry(string entry)
		{
			addEntry(entry, EventLogEntryType.Information);
		}
	}
}
