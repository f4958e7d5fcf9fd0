/*
 * Static helpers over the RootEntity data model that find, create, delete, rename and sync the
 * groups (target, address range and server address groups) and the map and DPM entries that point
 * at them by name. Lookups filter group collections with a case-insensitive string comparison. The
 * rename methods first collect the referencing entries through the GetReferencesTo... enumerators
 * and then rewrite their reference strings. AutoCreateGroupsForIllegalReferences walks the dirty
 * map or DPM entries and, for each reference that names no known group, either points it at a
 * matching single-item group or creates one. The resync queries the printer data for each target,
 * copies its location and comment back, and returns the path of the log it wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.AutoConnect.MMC.Data.Retriever;

namespace DalroTo.AutoConnect.MMC.Data.Tools
{
    public static class GroupTools
    {
        #region compare

        /// <summary>
        /// Two strings are equal when they match under current-culture, case-insensitive rules, so
        /// "Srv1" equals "SRV1". Any other non-null pair uses Equals. When one side is null,
        /// reference equality applies, so null equals only null and a string never equals null.
        /// </summary>
        private static bool Compare(object a, object b)
        {
            if (a is string && b is string)
            {
                return string.Compare((string)a, (string)b, StringComparison.CurrentCultureIgnoreCase) == 0;
            }
            else if ((a != null) && (b != null))
            {
                return a.Equals(b);
            }

            return a == b;
        }

        #endregion

        #region search groups
        public static IEnumerable<TargetGroup> TargetGroupsWithTargetString(IEnumerable<TargetGroup> elems, string targetString)
        {
            // Only the first item's TargetString decides a match. A group with no items yields
            // null, which matches only a null targetString.
            return elems.Where((TargetGroup e) => Compare(e.Items.FirstOrDefault()?.TargetString, targetString));
        }

        public static IEnumerable<Target> TargetsOfTargetGroup(IEnumerable<TargetGroup> elems, string name)
        {
            // Groups sharing a matching name contribute all their targets to one flat sequence.
            return elems.Where(g => Compare(g.Name, name)).SelectMany(g => g.Targets);
        }

        public static IEnumerable<ServerAddressGroup> ServerGroupsWithServerName(IEnumerable<ServerAddressGroup> elems, string targetString)
        {
            // Each group is paired with its Addresses, and a group is kept if any of its addresses
            // has a matching ServerName. The result is deferred and evaluated only when
            // enumerated.
            return elems
                .Select(g => DalroTo.MMC.CoreUI.Tools.Tuple.New(g, g.Addresses))
                .Where(e => e.Second.Any(x => Compare(x.ServerName, targetString)))
                .Select(tuple => tuple.First);
        }

        public static IEnumerable<ServerAddress> ServersForServerGroupWithName(IEnumerable<ServerAddressGroup> elems, string name)
        {
            // GetServerName uses this to turn a server group name into the servers behind it.
            return elems.Where(g => Compare(g.Name, name)).SelectMany(g => g.Items);
        }

        public static IEnumerable<AddressRangeGroup> AddressGroupsWithIpValue(IEnumerable<AddressRangeGroup> elems, string value)
        {
            // Only the first entry of Addresses is compared with value. A group with no addresses
            // compares null and so matches only a null value.
            return elems.Where(g => Compare(g.Addresses.FirstOrDefault(), value));
        }

        public static string ReferenceStringForGroup(DataEntity group)
        {
            // Reads the property the group itself names as its reference property. A value that is
            // not a string comes back as null.
            return DataEntity.GetPropertyValue(group, group?.GetReferencePropertyName()) as string;
        }

        #endregion

        #region create special groups
        public static TargetGroup CreateTargetGroupForPrinterTemplate(RootEntity root, PrinterTemplate templ)
        {
            // The new group is added to root's TargetGroups through a BindingSourceList. The
            // single target below is then added under that group, so the result has exactly one
            // target whose TargetString equals the group name. That is the shape
            // IsAutomaticallyCreatedGroup recognizes.
            TargetGroup grp = new BindingSourceList(EntityDataType.TargetGroups, root).AddNew() as TargetGroup;
            if (grp != null)
            {
                grp.Name = templ.Name;
            }

            Target elem = new BindingSourceList(EntityDataType.Targets, grp).AddNew() as Target;
            if (elem != null)
            {
                elem.TargetString = templ.Name;
                // Marks the lone target as the group's default printer.
                elem.IsDefaultPrinter = 1;
            }

            return grp;
        }

        private static AddressRangeGroup CreateAddressGroupForValue(RootEntity root, string ipValue)
        {
            // Follows the same pattern for address groups: the group name and its only range value
            // are both ipValue, which is the shape the AddressRangeGroup overload of
            // IsAutomaticallyCreatedGroup checks for.
            AddressRangeGroup grp = new BindingSourceList(EntityDataType.AddressGroups, root).AddNew() as AddressRangeGroup;
            if (grp != null)
            {
                grp.Name = ipValue;
            }

            AddressRange elem = new BindingSourceList(EntityDataType.Addresses, grp).AddNew() as AddressRange;
            if (elem != null)
            {
                elem.Value = ipValue;
            }

            return grp;
        }
        #endregion

        #region auto create missing single item target groups

        private static IEnumerable<TGroup> SingleItemGroups<TGroup, TItems>(IEnumerable<TGroup> groups)
            where TGroup : IGroup<TItems>
        {
            // A null Items collection gives a null count, which is not 1, so such groups are
            // excluded rather than causing a failure.
            return groups.Where(e => e.Items?.Count == 1);
        }

        public static bool IsAutomaticallyCreatedGroup(this TargetGroup group)
        {
            // A null group makes the first test null == 1, which is false and short-circuits. The
            // name check here is case-sensitive, unlike Compare.
            return group?.Items.Count == 1 && group.Items.Single().TargetString == group.Name;
        }

        /// <summary>
        /// This overload is not an extension method, unlike the TargetGroup overload above it.
        /// </summary>
        public static bool IsAutomaticallyCreatedGroup(AddressRangeGroup group)
        {
            return group?.Items.Count == 1 && group.Items.Single().Value == group.Name;
        }

        /// <summary>
        /// The two look-aside sets live for one call and cache reference names already found to be
        /// real groups. Later entries that repeat a name then skip rescanning the group list. The
        /// same work is done for map entries or DPM entries, chosen by dataType; any other type
        /// does nothing.
        /// </summary>
        public static void AutoCreateGroupsForIllegalReferences(RootEntity root, EntityDataType dataType)
        {
            var lookAsideAddrs = new HashSet<string>();
            var lookAsideTargets = new HashSet<string>();

            if (dataType == EntityDataType.MapAdditionalPrinters)
            {
                foreach (MatchingMapAdditionalPrinters map in root.MapList)
                {
                    string addressGroupReference = map.AddressRangeGroupReference;
                    string targetGroupReference = map.TargetGroupReference;

                    // Only entries marked dirty are examined. Clean entries are assumed to be
                    // consistent already.
                    if (!map.Dirty)
                        continue;

                    if (!IsKnownGroupNameCached(root.AddressRangeList.Cast<DataEntity>(), addressGroupReference, lookAsideAddrs))
                    {
                        // ToList takes a snapshot so that the following Any, Any and First calls
                        // all see the same set of groups.
                        var groups = AddressGroupsWithIpValue(SingleItemGroups<AddressRangeGroup, AddressRange>(root.AddressRangeList).ToList(), addressGroupReference);
                        if (groups != null && !groups.Any())
                        {
                            CreateAddressGroupForValue(root, addressGroupReference);
                        }
                        else if (groups != null && groups.Any(g => g.Name != addressGroupReference))
                        {
                            // First cannot be null here because Any just found an element; the ??
                            // fallback keeps the old reference otherwise.
                            map.AddressRangeGroupReference = groups.First()?.Name ?? addressGroupReference;
                        }
                    }

                    // The same repair is done for the target reference, matching single-item
                    // target groups by their item's TargetString.
                    if (!IsKnownGroupNameCached(root.TargetList.Cast<DataEntity>(), targetGroupReference, lookAsideTargets))
                    {
                        var groups = TargetGroupsWithTargetString(SingleItemGroups<TargetGroup, Target>(root.TargetList).ToList(), targetGroupReference);
                        if (groups != null && !groups.Any())
                        {
                            // A throwaway template carries the reference as its name, so both the
                            // new group and its single target are named after the reference.
                            CreateTargetGroupForPrinterTemplate(root, new PrinterTemplate() { Name = targetGroupReference });
                        }
                        else if (groups != null && groups.Any(g => g.Name != targetGroupReference))
                        {
                            map.TargetGroupReference = groups.First()?.Name ?? targetGroupReference;
                        }
                    }
                }
            }
            else if (dataType == EntityDataType.DynamicPrinterMatrix)
            {
                foreach (MatchingDynamicPrinterMatrix dpm in root.DpmList)
                {
                    string addressGroupReference = dpm.AddressRangeGroupReference;

                    if (!dpm.Dirty)
                        continue;

                    // DPM entries carry only an address group reference, so a known name lets the
                    // loop move straight to the next entry.
                    if (IsKnownGroupNameCached(root.AddressRangeList.Cast<DataEntity>(), addressGroupReference, lookAsideAddrs))
                    {
                        continue;
                    }

                    var groups = AddressGroupsWithIpValue(SingleItemGroups<AddressRangeGroup, AddressRange>(root.AddressRangeList).ToList(), addressGroupReference);
                    if (!groups.Any())
                    {
                        CreateAddressGroupForValue(root, addressGroupReference);
                    }
                    else if (groups != null && groups.Any(g => g.Name != addressGroupReference))
                    {
                        dpm.AddressRangeGroupReference = groups.First()?.Name ?? addressGroupReference;
                    }
                }
            }
        }
        #endregion

        #region determine if a group reference is already represented in the data
        /// <summary>
        /// A hit in the cache returns true at once. On a miss, the collection is scanned and a
        /// found name is cached. Names that are not found are never cached, so an unknown name is
        /// rescanned each time it appears.
        /// </summary>
        private static bool IsKnownGroupNameCached(IEnumerable<DataEntity> elems, string name, HashSet<string> knownNamesLookAside)
        {
            bool bIsKnownByCache = knownNamesLookAside.Contains(name);

            if (!bIsKnownByCache && IsKnownGroupName(elems, name))
            {
                knownNamesLookAside.Add(name);

                return true;
            }

            return bIsKnownByCache;
        }

        private static bool IsKnownGroupName(IEnumerable<DataEntity> elems, string name)
        {
            // Each entity's referenced property value is compared case-insensitively. Non-string
            // values become null, and string.Compare treats two nulls as equal, so a null name
            // matches an entity whose value is null.
            return elems.Any(e => string.Compare(e.GetValueOfReferencedPropertyName() as string, name, StringComparison.CurrentCultureIgnoreCase) == 0);
        }
        #endregion

        #region delete groups
        /// <summary>
        /// The runtime type of data selects the list. Every entity in it whose reference value
        /// matches data's, per Compare, is removed. ToList captures the matches before Remove
        /// changes the list. An argument of any other group type removes nothing.
        /// </summary>
        public static void RemoveGroupFromRoot<T>(this RootEntity rootData, IGroup<T> data)
        {
            if (data is ServerAddressGroup)
            {
                rootData.ServerAddressList
                    .Where(x => Compare(x.GetValueOfReferencedPropertyName(), ((DataEntity)data).GetValueOfReferencedPropertyName()))
                    .ToList()
                    .ForEachReversed(x => rootData.ServerAddressList.Remove(x));
            }
            else if (data is TargetGroup)
            {
                rootData.TargetList
                    .Where(x => Compare(x.GetValueOfReferencedPropertyName(), ((DataEntity)data).GetValueOfReferencedPropertyName()))
                    .ToList()
                    .ForEachReversed(x => rootData.TargetList.Remove(x));
            }
            else if (data is AddressRangeGroup)
            {
                rootData.AddressRangeList
                    .Where(x => Compare(x.GetValueOfReferencedPropertyName(), ((DataEntity)data).GetValueOfReferencedPropertyName()))
                    .ToList()
                    .ForEachReversed(x => rootData.AddressRangeList.Remove(x));
            }
        }
        #endregion

        #region rename groups
        /// <summary>
        /// Only map entries that reference the group are rewritten; the group's own name is not
        /// changed here. The same-name test is case-sensitive, so a rename that changes only case
        /// still goes ahead. The result is true whenever the arguments pass the checks, even if
        /// nothing referenced the group.
        /// </summary>
        public static bool RenameTargetGroup(RootEntity rootData, string oldName, string newName)
        {
            if (oldName == newName || oldName == null || newName == null)
                return false;

            var printLocations = GetReferencesToTargetGroup(rootData, oldName);

            foreach (var d in printLocations.OfType<MatchingMapAdditionalPrinters>())
            {
                d.TargetGroupReference = newName;
            }

            return true;
        }

        /// <summary>
        /// Both DPM and map entries can reference an address range group, so each result is cast to
        /// its concrete type before its reference is set.
        /// </summary>
        public static bool RenameAddressRangeGroup(RootEntity rootData, string oldName, string newName)
        {
            if (oldName == newName || oldName == null || newName == null)
                return false;

            foreach (var d in GetReferencesToAddressRangeGroup(rootData, oldName))
            {
                if (d is MatchingMapAdditionalPrinters)
                    (d as MatchingMapAdditionalPrinters).AddressRangeGroupReference = newName;
                else if (d is MatchingDynamicPrinterMatrix)
                    (d as MatchingDynamicPrinterMatrix).AddressRangeGroupReference = newName;
            }

            return true;
        }

        /// <summary>
        /// The translator maps a bare name to the new name and "\\old" to "\\new". Anything else
        /// has each "\\old\" occurrence replaced, so with old "srvA" and new "srvB", "\\srvA\P1"
        /// becomes "\\srvB\P1". The translator compares case-sensitively.
        /// </summary>
        public static bool RenameServerAddressGroup(this RootEntity rootData, string oldName, string newName)
        {
            if (oldName == newName || oldName == null || newName == null)
                return false;

            var translator = new Func<string, string>(s =>
            {
                if (s == oldName)
                {
                    return newName;
                }
                else if (s == String.Format(@"\\{0}", oldName))
                {
                    return String.Format(@"\\{0}", newName);
                }
                else
                {
                    return s.Replace(String.Format(@"\\{0}\", oldName), String.Format(@"\\{0}\", newName));
                }
            });

            // Passing false means single-item target groups are included, so auto-created groups
            // are renamed along with everything else.
            foreach (var elem in GetReferencesToServerAddressGroup(rootData, oldName, false))
            {
                if (elem is MatchingMapAdditionalPrinters map)
                {
                    map.TargetGroupReference = translator(map.TargetGroupReference);
                }
                else if (elem is MatchingDynamicPrinterMatrix dpm)
                {
                    dpm.TargetString = translator(dpm.TargetString);
                }
                else if (elem is TargetGroup grp)
                {
                    // The "server" custom property is updated first; GetServerName reads it when
                    // the group has no targets.
                    grp.CustomProperties["server"] = newName;
                    grp.Name = translator(grp.Name);

                    foreach (var p in grp.Items)
                    {
                        p.TargetString = translator(p.TargetString);
                    }
                }
            }

            return true;
        }

        #endregion

        #region find usages of groups in the data model

        /// <summary>
        /// This convenience overload resolves the group to its name.
        /// </summary>
        public static IEnumerable<DataEntity> GetReferencesToServerAddressGroup(this RootEntity rootData, ServerAddressGroup grp, bool bIgnoreSingleElementGroups)
        {
            return GetReferencesToServerAddressGroup(rootData, grp.Name, bIgnoreSingleElementGroups);
        }

        /// <summary>
        /// The method is an iterator, so nothing runs until the result is enumerated, and null
        /// arguments yield an empty sequence. Both the name and the candidates are lowercased. A
        /// candidate matches when it starts with "\\name\" or is exactly "\\name", so for "srv1",
        /// "\\srv1\p" matches but "\\srv10\p" does not. Results come as DPM entries, then map
        /// entries, then target groups.
        /// </summary>
        public static IEnumerable<DataEntity> GetReferencesToServerAddressGroup(RootEntity rootData, string groupName, bool bIgnoreSingleElementGroups)
        {
            if (rootData != null && groupName != null)
            {
                string grpName = groupName.ToLower();
                Func<string, bool> match = s => s.StartsWith(String.Format(@"\\{0}\", grpName)) || s == String.Format(@"\\{0}", grpName);

                foreach (var d in rootData.DpmList)
                {
                    if (match(d.TargetString.ToLower()))
                    {
                        yield return d;
                    }
                }

                foreach (var map in rootData.MapList)
                {
                    if (match(map.TargetGroupReference.ToLower()))
                    {
                        yield return map;
                    }
                }

                foreach (var grp in rootData.TargetList)
                {
                    // When asked, auto-created groups are skipped: those with at most one item,
                    // where an item's TargetString equals the group name.
                    if (bIgnoreSingleElementGroups && grp.Items.Count <= 1 && grp.Items.Any(x => x.TargetString == grp.Name))
                        continue;

                    foreach (var t in grp.Items)
                    {
                        if (match(t.TargetString.ToLower()))
                        {
                            yield return grp;
                            // Breaking after the first matching item yields each group at most
                            // once.
                            break;
                        }
                    }
                }
            }
        }

        public static IEnumerable<DataEntity> GetReferencesToTargetGroup(RootEntity rootData, TargetGroup grp)
        {
            return GetReferencesToTargetGroup(rootData, grp.Name);
        }

        /// <summary>
        /// Map entries are matched by an exact, case-insensitive comparison of TargetGroupReference
        /// with the group name. The formatted match string is just the lowercased name.
        /// </summary>
        public static IEnumerable<DataEntity> GetReferencesToTargetGroup(RootEntity rootData, string groupName)
        {
            if (rootData != null && groupName != null)
            {
                string grpName = groupName.ToLower();
                string match = String.Format("{0}", grpName);

                foreach (var map in rootData.MapList)
                {
                    if (match == map.TargetGroupReference.ToLower())
                    {
                        yield return map;
                    }
                }
            }
        }

        public static IEnumerable<DataEntity> GetReferencesToAddressRangeGroup(RootEntity rootData, AddressRangeGroup grp)
        {
            return GetReferencesToAddressRangeGroup(rootData, grp.Name);
        }

        /// <summary>
        /// DPM entries are yielded before map entries. Each is matched by an exact,
        /// case-insensitive comparison of its address group reference.
        /// </summary>
        public static IEnumerable<DataEntity> GetReferencesToAddressRangeGroup(RootEntity rootData, string groupName)
        {
            if (rootData != null && groupName != null)
            {
                string grpName = groupName.ToLower();
                string match = String.Format("{0}", grpName);

                foreach (var d in rootData.DpmList)
                {
                    if (match == d.AddressRangeGroupReference.ToLower())
                    {
                        yield return d;
                    }
                }

                foreach (var map in rootData.MapList)
                {
                    if (match == map.AddressRangeGroupReference.ToLower())
                    {
                        yield return map;
                    }
                }
            }
        }
        #endregion

        #region sync target groups with real printers
        /// <summary>
        /// The method walks every target of every given group and looks up the live printer by its
        /// server and printer names. It overwrites the stored location and comment when they differ
        /// under an ordinal, case-sensitive comparison. Every step is logged, and the logger's file
        /// path is returned.
        /// </summary>
        public static string ResyncCommentAndLocationForTargetGroups(this RootEntity rootData, IEnumerable<TargetGroup> targetGroups, Func<bool> isCanceled)
        {
            using (var result = Log.CreateProtocolLogger("TargetGroup Sync"))
            {
                result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", "Start syncing...");
                foreach (var grp in targetGroups)
                {
                    result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Syncing group: '{0}'", grp.Name));
                    foreach (var target in grp.Targets)
                    {
                        string printerName = GetPrinterName(target);
                        var spool = PrinterDataSource.GetPrinter(GetServerName(rootData, grp), printerName);

                        // Cancellation is checked after each lookup and before applying it.
                        // Returning early keeps the changes already made to earlier targets. The
                        // using block still disposes the logger.
                        if (isCanceled != null && isCanceled())
                        {
                            result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", "Syncing was canceled");
                            return result.FilePath;
                        }

                        if (spool != null)
                        {
                            result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Found printer for target: '{0}'", printerName));
                            if (!string.Equals(target.PrinterLocation, spool.Location))
                            {
                                result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Update location of '{0}', '{1}' -> '{2}'", printerName, target.PrinterLocation, spool.Location));
                                target.PrinterLocation = spool.Location;
                            }
                            else
                            {
                                result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Location of '{0}' is up to date", printerName));
                            }

                            if (!string.Equals(target.PrinterComment, spool.Comment))
                            {
                                result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Update comment of '{0}', '{1}' -> '{2}'", printerName, target.PrinterComment, spool.Comment));
                                target.PrinterComment = spool.Comment;
                            }
                            else
                            {
                                result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Comment of '{0}' is up to date", printerName));
                            }
                        }
                        else
                        {
                            result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", string.Format("Could not find printer for target: '{0}'", printerName));
                        }
                    }
                }

                result.Log(LogLevel.Info, "ResyncCommentAndLocationForTargetGroups", "Finished syncing");
                return result.FilePath;
            }
        }

        #endregion

        #region translate target groups to high avail group
        /// <summary>
        /// A group with no targets falls back to its "server" custom property, or an empty string
        /// when that is absent. A value that is not a string yields null.
        /// </summary>
        public static string GetServerName(RootEntity rootData, TargetGroup grp, bool bTranslateHighAvailGroup = true)
        {
            string result;
            if (grp.Targets == null || grp.Targets.Count == 0)
            {
                result = grp.CustomProperties.ContainsKey("server") ? grp.CustomProperties["server"] as string : string.Empty;
            }
            else
            {
                result = DataEntityValidator.GetServerName(grp.Targets);
            }

            // With translation on, a server address group whose name matches the result is
            // replaced by its first server's ServerName. This resolves a high-availability group
            // name to one concrete server.
            if (bTranslateHighAvailGroup)
            {
                var addrGrps = ServersForServerGroupWithName(rootData?.ServerAddressList, result);
                if (addrGrps.Any())
                {
                    result = addrGrps.First().ServerName;
                }
            }

            return result;
        }

        public static string GetPrinterName(Target e)
        {
            // The pattern needs a leading "\\", then a greedy first group, a backslash and the
            // rest. Because the first group is greedy, the last backslash splits the string, so
            // "\\srv\a\b" gives "b". A successful match always has three groups, so the count
            // check holds.
            var result = new System.Text.RegularExpressions.Regex(@"\\\\(.*)\\(.*)").Match(e?.TargetString ?? string.Empty);
            if (result.Success && result.Groups.Count >= 2)
            {
                return result.Groups[2].Value;
            }

            // A TargetString that does not match the pattern is returned unchanged, and a null
            // target yields an empty string.
            return e?.TargetString ?? string.Empty;
        }
        #endregion
    }
}
