/*
 * Validates a new or edited group entity and throws DataEntityConstraintException with a localized
 * message at the first broken rule, so later checks never run. ValidateGroup checks rules in this
 * order: the group name, at least one item, name uniqueness among groups of the same kind, and a
 * kind-specific server check. It then checks each item for a clash with the group name, for
 * duplicates within the group and for an empty name. GetServerName is also public and extracts the
 * server part from UNC-style target strings.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.AutoConnect.MMC.Data
{
    /// <summary>
    /// Container class for data validation methods.
    /// </summary>
    public static class DataEntityValidator
    {
        /// <summary>
        /// Matches a UNC-style string: two backslashes, then the server up to the next backslash as
        /// group 1, then the rest as group 2. For \\srv01\Laser, group 1 is srv01. The pattern is
        /// not anchored, so a match may start inside the string.
        /// </summary>
        public const string ServerGroupStringPattern = @"\\\\([^\\]*)\\(.*)";
        /// <summary>
        /// Verbatim format string: string.Format with srv01 and Laser yields \\srv01\Laser, the
        /// shape that ServerGroupStringPattern parses.
        /// </summary>
        public const string ServerAddressStringPattern = @"\\{0}\{1}";

        /// <summary>
        /// Checks the <see cref="Group">group</see> for contraint (and some pseudo structural) inconsistencies.
        /// </summary>
        /// <param name="editedId">The Id the edited group has in the root list (an HA group's Id is its name, so it is the one from before the edit).</param>
        public static void ValidateGroup(RootEntity root, EntityDataType dataType, bool bIsNewEntity, DataEntity grp, string editedId)
        {
            // Entities that are not both identity entities and groups are accepted without any
            // check.
            IIdentityEntity grpIdentity = grp as IIdentityEntity;
            IGroup dataGroup = grp as IGroup;
            if (dataGroup == null || grpIdentity == null)
            {
                return; // nothing to validate
            }

            // The name checks run first, so an empty or malformed name is reported before any
            // other problem.
            ValidateGroupNameConstraints(root, dataType, grp);
            ValidateGroupItemCount(grp as IGroup);

            // Group names are unique among new and edited groups alike; an edited group is left out
            // of the root list by its Id (a group applied once is the very object in the list), so it
            // does not collide with itself.
            ValidateGroupNameUniqueness(root, dataType, grp, bIsNewEntity ? null : editedId);

            if (dataType == EntityDataType.TargetGroups)
            {
                // A target group must name a server in at least one of its items.
                ValidateTargetGroupServerName(root, grp as TargetGroup);
            }

            if (dataType == EntityDataType.ServerGroups)
            {
                ValidateServerAddressGroupServerName(root, grp as ServerAddressGroup);
            }

            // One set is shared by all children, so duplicate detection spans the whole group.
            HashSet<string> uniqueness = new HashSet<string>();

            // Checks run child by child, so the first child with any problem decides the error.
            // Within one child, a clash with the group name is reported before a duplicate, and a
            // duplicate before an empty name.
            foreach (DataEntity child in dataGroup.Items)
            {
                ValidateGroupNameItemNames(dataType, grp, child);
                ValidateGroupItemUniqueness(uniqueness, dataType, grp, child);
                ValidateGroupItemName(dataType, grp, child);
            }
        }

		/// <summary>
		/// Fails when GetServerName finds no item of the form \\server\... It also fails when the
		/// first matching item has an empty server part, as in \\\Laser, because GetServerName
		/// stops at the first match.
		/// </summary>
		private static void ValidateTargetGroupServerName(RootEntity root, TargetGroup grp)
		{
			if (string.IsNullOrEmpty(GetServerName(grp.Items)))
			{
				throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_TargetGroupServerName));
			}
		}

        private static void ValidateServerAddressGroupServerName(RootEntity root, ServerAddressGroup grp)
        {
            Log.Debug("Starting ValidateServerAddressGroupServerName...");

            foreach (var item in grp.Items)
            {
                var result = Uri.CheckHostName(item.ServerName);

                Log.Debug($"Check host name: {item.ServerName}. Type is: {result}. (valid: Basic||Dns)");

                if (result != UriHostNameType.Basic && result != UriHostNameType.Dns)
                {
                    throw new DataEntityConstraintException(string.Format(Resources.ERROR_VALIDATION_ServerNameInvalid, item.ServerName));
                }
            }
        }

        private static void ValidateGroupNameConstraints(RootEntity root, EntityDataType dataType, DataEntity grp)
        {
            // The name comes from the property the entity references as its name. Null or an empty
            // string fails, while a non-string value passes both this check and the character
            // check below.
            object name = grp.GetValueOfReferencedPropertyName();
            if ((name is string && string.IsNullOrEmpty(name as string)) || name == null)
            {
                throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupName));
            }

            // Rejects names containing a double quote, slash, square bracket, equals, question
            // mark, backslash, plus, asterisk, colon, comma, semicolon, angle bracket, pipe, at
            // sign, percent or ampersand. For example, Floor 2/East fails while Floor 2 East
            // passes.
            Regex invalidCharRegex = new Regex(@"[\""\/\[\]=\?\\+*:,;<>|@%&]");
            if ((name is string && invalidCharRegex.IsMatch(name as string)))
            {
                throw new DataEntityConstraintException(string.Format(Resources.ERROR_VALIDATION_GroupNameInvalid, name));
            }
        }

        private static void ValidateGroupItemCount(IGroup grp)
        {
            // A null group is skipped; a group with no items fails.
            if (grp != null)
            {
                if (grp.Items.Count == 0)
                {
                    throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupMinItemCount));
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively against all groups of the same kind. Automatically created
        /// target groups are skipped, so a new group may reuse their names, and so is the edited group,
        /// found as the same object or by its Id.
        /// </summary>
        private static void ValidateGroupNameUniqueness(RootEntity root, EntityDataType dataType, DataEntity grp, string editedId)
        {
            IEnumerable<DataEntity> groupEnumerable;

            // Only the root list of the same kind as the group is searched. Any other data type
            // gets an empty list, so no collision can be found.
            switch (dataType)
            {
                case EntityDataType.AddressGroups:
                    groupEnumerable = root.AddressRangeList.Cast<DataEntity>();
                    break;
                case EntityDataType.TargetGroups:
                    groupEnumerable = root.TargetList.Cast<DataEntity>();
                    break;
                case EntityDataType.ServerGroups:
                    groupEnumerable = root.ServerAddressList.Cast<DataEntity>();
                    break;
                default:
                    groupEnumerable = new List<DataEntity>();
                    break;
            }

            foreach (DataEntity listGrp in groupEnumerable)
            {
                // Exclude all automatically created target groups
                if (dataType == EntityDataType.TargetGroups && Tools.GroupTools.IsAutomaticallyCreatedGroup(listGrp as TargetGroup))
                {
                    continue;
                }

                // && binds tighter than ||, so a list entry is skipped when it is the very object
                // being validated, or when an Id was passed and matches the entry's Id. A new
                // group passes a null Id, so only the first test applies.
                if (ReferenceEquals(listGrp, grp) || editedId != null && (listGrp as IIdentityEntity)?.Id == editedId)
                {
                    continue;
                }

                // Names compare ordinally, ignoring case, so Office and OFFICE collide. Two names
                // that are both null or non-string also compare equal and collide.
                if (string.Compare(listGrp.GetValueOfReferencedPropertyName() as string, grp.GetValueOfReferencedPropertyName() as string, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupNameCollision));
                }
            }
        }

        /// <summary>
        /// Rejects an item whose name equals the group name, ignoring case; the item name is the
        /// range value, server name or target string, depending on dataType. An item of another
        /// type yields null and never matches a non-null group name.
        /// </summary>
        private static void ValidateGroupNameItemNames(EntityDataType dataType, DataEntity grp, DataEntity e)
        {
            switch (dataType)
            {
                case EntityDataType.AddressGroups:
                    if (string.Compare((e as AddressRange)?.Value, grp.GetValueOfReferencedPropertyName() as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupNameItemNameCollision));
                    }
                    break;
                case EntityDataType.ServerGroups:
					if (string.Compare((e as ServerAddress)?.ServerName, grp.GetValueOfReferencedPropertyName() as string, StringComparison.OrdinalIgnoreCase) == 0)
					{
						throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupNameItemNameCollision));
					}
					break;
                case EntityDataType.TargetGroups:
                    if (string.Compare((e as Target)?.TargetString, grp.GetValueOfReferencedPropertyName() as string, StringComparison.OrdinalIgnoreCase) == 0)
                    {
						throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupNameItemNameCollision));
					}
                    break;
            }
        }

        /// <summary>
        /// Adds each item's lower-cased name to the shared set. Add returns false for a name
        /// already seen, so Laser and LASER in one group fail. Data types without a case add
        /// nothing.
        /// </summary>
        private static void ValidateGroupItemUniqueness(HashSet<string> uniqueness, EntityDataType dataType, DataEntity grp, DataEntity e)
        {
            switch (dataType)
            {
                case EntityDataType.AddressGroups:
                    if (!uniqueness.Add((e as AddressRange)?.Value?.ToLower()))
                    {
                        throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupItemNameCollision));
                    }
                    break;
                case EntityDataType.ServerGroups:
					if (!uniqueness.Add((e as ServerAddress)?.ServerName?.ToLower()))
					{
						throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupItemNameCollision));
					}
					break;
                case EntityDataType.TargetGroups:
                    if (!uniqueness.Add((e as Target)?.TargetString?.ToLower())) 
                    {
						throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupItemNameCollision));
					}
                    break;
            }
        }

        /// <summary>
        /// Each item needs a non-empty name for its kind. A target item also needs a printername
        /// custom property holding a non-empty string; a missing key or a non-string value counts
        /// as empty.
        /// </summary>
        private static void ValidateGroupItemName(EntityDataType dataType, DataEntity grp, DataEntity e)
        {
            switch (dataType)
            {
                case EntityDataType.AddressGroups:
                    if (string.IsNullOrEmpty((e as AddressRange)?.Value))
                    {
                        throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupItemNameConstraints));
                    }
                    break;
                case EntityDataType.ServerGroups:
					if (string.IsNullOrEmpty((e as ServerAddress)?.ServerName))
					{
						throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupItemNameConstraints));
					}
					break;
                case EntityDataType.TargetGroups:
                    if (string.IsNullOrEmpty((e as Target)?.TargetString) || string.IsNullOrEmpty((e.CustomProperties.ContainsKey(DataEntityCustomProperties.printername) ? e.CustomProperties[DataEntityCustomProperties.printername] as string : null)))
                    {
						throw new DataEntityConstraintException(string.Format("{0}", Resources.ERROR_VALIDATION_GroupItemNameConstraints));
					}
                    break;
            }
        }

		/// <summary>
		/// Returns the server part of the first element whose TargetString matches
		/// ServerGroupStringPattern. It returns an empty string when no element matches or the list
		/// is empty, and null elements and null strings are tried as empty strings, which never
		/// match. For \\srv01\Laser followed by \\srv02\Ink, the result is srv01.
		/// </summary>
		public static string GetServerName(IEnumerable<Target> elements)
		{
			string serverName = string.Empty;

			foreach (var trgtElem in elements)
			{
				var match = new Regex(ServerGroupStringPattern).Match(trgtElem?.TargetString ?? string.Empty);

				if (match.Success && match.Groups.Count >= 2)
				{
					serverName = match.Groups[1].Value;
					break;
				}
			}

			return serverName;
		}
	}
}
