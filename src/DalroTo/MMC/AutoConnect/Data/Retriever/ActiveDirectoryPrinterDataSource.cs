/*
 * Queries Active Directory across the current domain's forest for print queue objects and yields
 * one Printer per result, filled from the first value of each printer attribute. The method is an
 * iterator, so nothing is contacted until enumeration starts. The directory entry, searcher and
 * result collection stay open until the enumeration completes or is disposed.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using DalroTo.MMC.AutoConnect.Data.Models;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    public class ActiveDirectoryPrinterDataSource
    {
        public static IEnumerable<Printer> DiscoverPrinters()
        {
            Log.Trace("Trying to list active directory printers...");

            using (var rootDirEntry = new DirectoryEntry())
            {
                var domain = Domain.GetCurrentDomain();
                rootDirEntry.Path = $"LDAP://{domain.Forest}";
                Log.Trace($"using path for query: {rootDirEntry.Path} on domain: {domain}");
                // A nonzero page size makes the search paged, so a forest with more print queues
                // than the server's per-query limit still returns every result, 1000 at a time.
                using (var ds = new DirectorySearcher(rootDirEntry) { PageSize = 1000 })
                {
                    Log.Trace($"DirectorySearcher: PageSize: {ds.PageSize}, SizeLimit: {ds.SizeLimit}");
                    ds.Filter = "(objectCategory=printQueue)";

                    // The results hold directory resources, released when the enumeration ends or
                    // is stopped.
                    using var found = ds.FindAll();
                    foreach (SearchResult results in found)
                    {
                        var properties = results.Properties;
                        // An attribute absent on the object gives an empty collection, so
                        // FirstOrDefault yields null; the flags then default to false and the
                        // strings stay null.
                        var color = properties["printcolor"].OfType<object>().FirstOrDefault() as bool? ?? false;
                        var duplex = properties["printduplexsupported"].OfType<object>().FirstOrDefault() as bool? ?? false;
                        var shareName = properties["printsharename"].OfType<object>().FirstOrDefault() as string;
                        var driver = properties["drivername"].OfType<object>().FirstOrDefault() as string;
                        var serverName = properties["shortservername"].OfType<object>().FirstOrDefault() as string;
                        var printerName = properties["printername"].OfType<object>().FirstOrDefault() as string;
                        // Adds the UNC prefix when it is missing, e.g. srv01 becomes \\srv01; a
                        // null name stays null because the comparison with false is then not met.
                        if (serverName?.StartsWith(@"\\") == false)
                            serverName = $"\\\\{serverName}";

                        Log.Trace($"Found printer in active directory: {printerName}@{serverName}");
                        yield return new Printer
                        {
                            Color = color,
                            Duplex = duplex,
                            ShareName = shareName,
                            Driver = driver,
                            ServerName = serverName,
                            Name = printerName
                        };
                    }
                }
            }
        }
    }
}
