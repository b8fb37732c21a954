/*
 * Writes a message to the console and to the Windows Application event log under a fixed source
 * name, creating that source on first use; report_error logs it as a warning, and report_info logs
 * it as information.
 */
using System;
using System.Diagnostics;

namespace SydaTix.ClassGlobals {
	class BError {
		public static void report_error(string msg) {
			try {
				// Messages containing GetStream skip both the console and the event log, and any
				// exception is swallowed so that reporting can never throw.
				if (!msg.Contains("GetStream")) {
					Console.WriteLine(msg);

					var ename = "Northwind Telecom Operator Console 3";
					var eventlog = "Application";
					var emsg = msg;

					if (!EventLog.SourceExists(ename)) {
						EventLog.CreateEventSource(ename, eventlog);
					}
					EventLog.WriteEntry(ename, emsg, EventLogEntryType.Warning, 8675);
				}
				// This check runs apart from the GetStream filter, so any SQL client message marks
				// BData.SQLBroken, provided nothing above has thrown first.
				if(msg.Contains("SqlClient Data Provider")) {
					ClassData.BData.SQLBroken = true;
				}
				
			} catch {
			}
		}
		public static void report_info(string msg) {
			try {
				if (!msg.Contains("GetStream")) {
					Console.WriteLine(msg);
					
					var ename = "Northwind Telecom Operator Console 3";
					var eventlog = "Application";
					var emsg = msg;

					if (!EventLog.SourceExists(ename)) {
						EventLog.CreateEventSource(ename, eventlog);
					}
					EventLog.WriteEntry(ename, emsg, EventLogEntryType.Information, 8675);
				}

			} catch {
			}
		}
	}
}
