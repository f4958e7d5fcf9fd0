/*
 * Reads the "DalroTo Diagnostics" event log on a given machine and keeps only entries whose source
 * is "DalroTo AutoConnect". Each kept entry becomes a Data.EventLog with its own printer list.
 * GetEventLogs gets each entry's binary data as text through DecompressString, then reads that
 * text as CSV: the first record gives the client name and IP, and each later record becomes one
 * EventLogPrinter. Unreadable data and malformed records are logged and skipped rather than ending
 * the scan, while any other failure makes the whole call return null. The finished list is ordered
 * newest first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DalroTo.AutoConnect.MMC.Types;
using Microsoft.VisualBasic.FileIO;
using System.Net;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.AutoConnect.MMC.Data.Retriever
{
    // The bare name means the system event log; the event entity is Data.EventLog.
    using EventLog = System.Diagnostics.EventLog;

    public class EventLogDataSource
    {
        public static EventLogList GetEventLogs(string serverName)
        {
            try
            {
                // A null or empty serverName means the local machine, reached through the loopback
                // address.
                if (String.IsNullOrEmpty(serverName))
                {
                    serverName = IPAddress.Loopback.ToString();
                }

                using EventLog el = new EventLog();
                // When the log is not reported as existing, the enumerated logs are scanned for
                // one whose name compares equal, and only its log and machine names are copied.
                // Every enumerated EventLog is disposed afterwards, because only those names are
                // kept.
                if (!EventLog.Exists("DalroTo Diagnostics", serverName))
                {
                    EventLog[] logArray = EventLog.GetEventLogs(serverName);
                    foreach (EventLog l in logArray)
                    {
                        if (l.Log.CompareTo("DalroTo Diagnostics") == 0)
                        {
                            el.Log = l.Log;
                            el.MachineName = l.MachineName;
                            break;
                        }
                    }
                    foreach (EventLog l in logArray)
                        l.Dispose();
                }
                else
                {
                    el.Log = "DalroTo Diagnostics";
                    el.MachineName = serverName;
                }

                EventLogList result = new EventLogList();
                result.EventLogs = new List<Data.EventLog>();
                foreach (EventLogEntry entry in el.Entries)
                {
                    if (String.Compare(entry.Source, "DalroTo AutoConnect") == 0)
                    {
                        // If the data is missing or cannot be decompressed, source stays empty, so
                        // the entry is still listed with the not-applicable client fields and no
                        // printers.
                        string source = string.Empty;
                        try
                        {
                            source = DecompressString(entry.Data) ?? string.Empty;
                        }
                        catch (Exception ex)
                        {
                            Log.Err("Exception while decompressing string:", "GetEventLogs");
                            Log.Err(ex);
                        }

                        // protocol is never reassigned, so the log's ClientType changes only if a
                        // printer record carries a seventh field.
                        string ip = String.Format("{0}", Resources.EVENTDATA_NotApplicable),
                            clientName = String.Format("{0}", Resources.EVENTDATA_NotApplicable),
                            protocol = String.Format("{0}", Resources.EVENTDATA_NotApplicable);

                        // Carriage returns are swapped for '\a' before parsing so that
                        // TextFieldParser does not take a bare '\r' as the end of a record. Each
                        // field swaps them back after it is read.
                        using (TextFieldParser parser = new TextFieldParser(new StringReader(source.Replace('\r', '\a'))))
                        {
                            parser.Delimiters = new string[] { "," };
                            // Quoted fields may contain commas. A quote that never closes raises
                            // MalformedLineException.
                            parser.HasFieldsEnclosedInQuotes = true;


                            string[] fields = null;
                            try
                            {
                                fields = parser.ReadFields();
                            }
                            catch (MalformedLineException ex)
                            {
                                // A malformed first record is split on commas below, as one that
                                // yields none.
                                Log.Err(ex);
                            }

                            // the event log entry seems not to
                            // be in csv format, but
                            // has comma as printer delimiter(old version)
                            // e.g.: printer1,printer2,...
                            if (null == fields)
                            {
                                fields = source.Split(new char[] { ',' });
                            }

                            for (int i = 0; i < fields.Length; i++)
                            {
                                fields[i] = fields[i].Replace('\a', '\r');
                            }
                            if (fields.Length > 1)
                            {
                                clientName = fields[1];
                                if (fields.Length > 2)
                                {
                                    ip = fields[2];
                                }
                            }

                            Data.EventLog log = new Data.EventLog()
                            {
                                EventId = entry.InstanceId,
                                Level = entry.EntryType,
                                DateAndTime = entry.TimeGenerated,
                                User = entry.UserName,
                                TaskCategory = entry.CategoryNumber,
                                ClientIP = ip,
                                ClientName = clientName,
                                ClientType = protocol,
                                Source = entry.Source,
                                TextData = entry.Message
                            };

                            log.Printers = new List<EventLogPrinter>();

                            // Each remaining record describes one printer, and the loop ends when
                            // ReadFields returns null at the end of the text. Errors name a record
                            // by the count of printers added so far plus one, so skipped records
                            // do not advance that number.
                            while (true)
                            {
                                try
                                {
                                    if (null == (fields = parser.ReadFields())) break;
                                }
                                catch (MalformedLineException)
                                {
                                    // A malformed record, such as one whose quote is never closed,
                                    // is skipped like a record without a printer name.
                                    Log.Err(String.Format("Event error: printer line (CSV) {0} is malformed in source: {1}",
                                        log.Printers.Count + 1, source), "GetEventLogs");
                                    continue;
                                }
                                for (int i = 0; i < fields.Length; i++)
                                {
                                    fields[i] = fields[i].Replace('\a', '\r');
                                }

                                // Field 3 holds the printer name and must be present and
                                // non-empty.
                                if (fields.Length < 4 || 0 == fields[3].Length)
                                {
                                    Log.Err(String.Format("Event error: printer line (CSV) does not contain any printer name or not enough elements for printer {0} in source: {1}",
                                    log.Printers.Count + 1, source), "GetEventLogs");
                                    continue;
                                }

                                try
                                {
                                    int subError = 0;
                                    int operationType = 0;
                                    // Every printer record with a seventh field overwrites the
                                    // entry-level ClientType, so the last such record wins.
                                    if (fields.Length > 6)
                                    {
                                        log.ClientType = fields[6];
                                    }
                                    // TryParse leaves 0 on failure, so an unparsable sub-error or
                                    // operation type is logged and stored as 0.
                                    if (!Int32.TryParse(fields[0], out subError))
                                    {
                                        Log.Err(String.Format("Event error: printer line (CSV) {0} does not contain valid suberror field in source: {1}",
                                            log.Printers.Count + 1, source), "GetEventLogs");
                                    }
                                    if (!Int32.TryParse(fields[1], out operationType))
                                    {
                                        Log.Err(String.Format("Event error: printer line (CSV) {0} does not contain valid operation type field in source: {1}",
                                            log.Printers.Count + 1, source), "GetEventLogs");
                                    }
                                    int defaultValue = 0;
                                    String defStrValue = "";
                                    // A record with fewer than eight fields has no default printer
                                    // field and counts as 0, as an invalid one does.
                                    if (fields.Length < 8 || !Int32.TryParse(fields[7], out defaultValue))
                                    {
                                        Log.Err(String.Format("Event error: printer line (CSV) {0} does not contain valid default printer field in source: {1}",
                                            log.Printers.Count + 1, source), "GetEventLogs");
                                    }

                                    // The low bits choose the base text: 0x01 gives "1"; otherwise
                                    // 0x02 or 0x04 gives "(1)"; otherwise the text is "0". For
                                    // example, 0x02 gives "(1)" and 0x00 gives "0".
                                    if ((defaultValue & 0x01) != 0)
                                    {
                                        defStrValue = "1";
                                    }
                                    else if ((defaultValue & 0x06) != 0)
                                    {
                                        defStrValue = "(1)";
                                    }
                                    else
                                    {
                                        defStrValue = "0";
                                    }

                                    // A suffix is added only when one of the low four bits is set,
                                    // and at most one suffix is added. 0x04 takes precedence over
                                    // 0x10000, which takes precedence over 0x20000, then 0x40000.
                                    // For example, 5 gives "1 USR", 0x10002 gives "(1) CLT",
                                    // 0x20008 gives "0 MAP", and 0x10000 alone gives just "0".
                                    if ((defaultValue & 0x0f) != 0)
                                    {
                                        if ((defaultValue & 0x04) != 0)
                                        {
                                            defStrValue += " USR";
                                        }
                                        else if ((defaultValue & 0x10000) != 0)
                                        {
                                            defStrValue += " CLT";
                                        }
                                        else if ((defaultValue & 0x20000) != 0)
                                        {
                                            defStrValue += " MAP";
                                        }
                                        else
                                        {
                                            if ((defaultValue & 0x40000) != 0)
                                            {
                                                defStrValue += " RDM";
                                            }
                                        }
                                    }

                                    // Double quotes are removed from the name, and optional fields
                                    // missing from a short record become empty strings. Fields 2
                                    // and 4 are not read.
                                    EventLogPrinter p =
                                    new EventLogPrinter()
                                    {
                                        SubError = subError,
                                        OperationType = operationType,
                                        Name = fields[3].Replace("\"", ""),
                                        Class = fields.Length > 5 ? fields[5] : "",
                                        Default = defStrValue,
                                        Template = fields.Length > 8 ? fields[8] : "",
                                        TextData = fields.Length > 10 ? fields[10] : "",
                                        ClientProperties = fields.Length > 9 ? fields[9] : "",
                                    };
                                    log.Printers.Add(p);
                                }
                                catch (Exception ex)
                                {
                                    // A failure while building one printer drops only that
                                    // printer, and the loop moves on to the next record.
                                    Log.Err(String.Format("Event error: error parsing printer {0} in source: {1}. Exception: {2}",
                                        log.Printers.Count + 1, source, ex), "GetEventLogs");
                                }
                            }
                            // The entry is added even when none of its printer records were
                            // usable.
                            result.EventLogs.Add(log);
                        }
                    }
                }
                // Sorts newest first by generation time. Entries with equal times keep their log
                // order, since OrderByDescending is a stable sort.
                result.EventLogs = new List<Data.EventLog>(result.EventLogs.OrderByDescending(e => e.DateAndTime).ToList());
                return result;
            }
            catch (Exception ex)
            {
                Log.Err("Event error:", "GetEventLogs");
                Log.Err(ex);
            }
            return null;
        }

        /// <summary>
        /// Drops the first two bytes of the data, inflates the rest as zlib data with the
        /// Compressed helper, and trims trailing NUL characters. Null or empty input yields null. A
        /// one-byte array makes the buffer length negative and throws, which the caller's catch
        /// logs.
        /// </summary>
        private static string DecompressString(byte[] compressed)
        {
            if (null == compressed || compressed.Length == 0)
            {
                return null;
            }
            byte[] buffer = new byte[compressed.Length - 2];
            Array.Copy(compressed, 2, buffer, 0, buffer.Length);
            return Compressed.FromCompressed(buffer,
                Compressed.DecompressType.Zlib).ToString().TrimEnd('\0');
        }
    }
}
