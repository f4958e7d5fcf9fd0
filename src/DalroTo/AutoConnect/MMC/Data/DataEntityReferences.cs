/*
 * Assigns GUID identifiers across a RootEntity object tree through reflection, and keeps
 * cross-references between entities in step when those identifiers change. SetupReferences
 * snapshots the [Referenced] properties of the group entities into CustomProperties under "_" plus
 * the property name. UpdateReferences walks the [References] properties of the DpmList and MapList
 * entries. For each entry still holding an old snapshotted value, it copies in the referenced
 * object's current value. Snapshots must therefore be taken before referenced values change, and
 * UpdateReferences must run after that change. Tree walks follow List<T> properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
    public static class DataEntityReferences
    {
        /// <summary>
        /// Stores the current value of each [Referenced] property in source.CustomProperties as
        /// "_Name". This covers source's own properties and those of sub-objects reached by
        /// GetPropertiesWithAttribute. Values from nested sub-objects are also stored on source
        /// itself, not on the sub-object. GetOldValueOf later reads these snapshots.
        /// </summary>
        public static void SetupSingleReference(DataEntity source)
        {
            var tmplist =
                new List<KeyValuePair<object, PropertyInfo>>();
            GetPropertiesWithAttribute<ReferencedAttribute>(source, tmplist);
            foreach (var kv in tmplist)
            {
                source.CustomProperties[$"_{kv.Value.Name}"] = kv.Value.GetValue(kv.Key, null);
            }
        }

        public static void GenerateIdentifier(this IIdentityEntity source)
        {
            source.Id = GenerateIdentifier();
        }

        /// <summary>
        /// The "B" format wraps the 32 hyphen-grouped hex digits in braces, and each call yields a
        /// new value.
        /// </summary>
        public static string GenerateIdentifier() => Guid.NewGuid().ToString("B");

        public static void SetupReferences(RootEntity root)
        {
            if (root == null)
                return;
            // Only leaf entities of the three group types anywhere below root are collected and
            // snapshotted.
            IList<object> allGroups = new List<object>();
            AllOfType(typeof(AddressRangeGroup), root, ref allGroups);
            AllOfType(typeof(ServerAddressGroup), root, ref allGroups);
            AllOfType(typeof(TargetGroup), root, ref allGroups);
            allGroups
                .Cast<DataEntity>()
                .ForEach(SetupSingleReference);
        }

        public static void GenerateIdentifiers(RootEntity root)
        {
            if (root == null)
                return;
            // Each collected entity gets a fresh Id that replaces any earlier one, so references
            // to it stay stale until UpdateReferences runs against snapshots taken beforehand.
            IList<object> allEntities = new List<object>();
            AllOfType(typeof(MatchingDynamicPrinterMatrix), root, ref allEntities);
            AllOfType(typeof(MatchingMapAdditionalPrinters), root, ref allEntities);
            AllOfType(typeof(AddressRangeGroup), root, ref allEntities);
            AllOfType(typeof(ServerAddressGroup), root, ref allEntities);
            AllOfType(typeof(TargetGroup), root, ref allEntities);
            foreach (var o in allEntities.Cast<DataEntity>())
            {
                // The parent's Id is regenerated before its items, so "_parentIdentifier" receives
                // the new parent Id rather than the old one.
                GenerateIdentifier(o as IIdentityEntity);
                if (o is IGroup group)
                {
                    foreach (DataEntity item in group.Items)
                    {
                        GenerateIdentifier(item as IIdentityEntity);
                        item.CustomProperties["_parentIdentifier"] = (o as IIdentityEntity)?.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Regenerates the Id of each direct item of group, and a null group is ignored. The direct
        /// cast throws InvalidCastException for an item that does not implement IIdentityEntity.
        /// </summary>
        public static void GenerateIdentifiers(this IGroup group)
        {
            if (group == null)
                return;
            foreach (var item in group.Items)
            {
                GenerateIdentifier((IIdentityEntity)item);
            }
        }

        /// <summary>
        /// root must not be null. For example, suppose a map entry's [References] property holds
        /// "{A}", the object whose snapshot is "{A}" now holds "{B}", and the snapshot of the
        /// referenced property matches. The entry is then set to "{B}". If no object carries "{A}"
        /// as a snapshot, nothing is written.
        /// </summary>
        public static void UpdateReferences(RootEntity root)
        {
            var tmplist = new List<KeyValuePair<object, PropertyInfo>>();
            foreach (var o in root.DpmList)
            {
                GetPropertiesWithAttribute<ReferencesAttribute>(o, tmplist);
            }
            foreach (var o in root.MapList)
            {
                GetPropertiesWithAttribute<ReferencesAttribute>(o, tmplist);
            }
            foreach (var kv in tmplist)
            {
                // A null reference has nothing to remap and is skipped.
                var val = GetValue(kv);
                if (val != null)
                {
                    Type referencedType;
                    var referencedValueInfo = GetReferencedPropertyInfo(kv.Value, out referencedType);
                    // The write happens only when the found object's snapshot of the referenced
                    // property equals the current value and its live value differs, so references
                    // that are already current are left untouched.
                    var objWithOldIdentifier = FindObjectWithOldIdentifierValue(root, val);
                    // Old values are compared with Equals, here and in FindObjectWithOldIdentifierValue.
                    if (objWithOldIdentifier != null && val != null && val.Equals(GetOldValueOfReferencable(referencedValueInfo, objWithOldIdentifier))
                        && !val.Equals(GetValue(referencedValueInfo, objWithOldIdentifier)))
                    {
                        kv.Value.SetValue(kv.Key, referencedValueInfo.GetValue(objWithOldIdentifier, null), null);
                    }
                }
            }
        }

        private static object GetValue(KeyValuePair<object, PropertyInfo> pair)
        {
            return GetValue(pair.Value, pair.Key);
        }

        private static object GetValue(PropertyInfo info, object instance)
        {
            return info.GetValue(instance, null);
        }

        /// <summary>
        /// Reads the snapshot stored under "_" plus propName. It returns null for a null instance
        /// and for a missing key alike, so a snapshotted null looks the same as no snapshot.
        /// </summary>
        private static object GetOldValueOf(DataEntity instance, string propName)
        {
            var opName = $"_{propName}";
            if (instance?.CustomProperties.ContainsKey(opName) == true)
                return instance?.CustomProperties[opName];
            return null;
        }

        private static object GetOldValueOfReferencable(PropertyInfo info, object instance)
        {
            return GetOldValueOf(instance as DataEntity, info.Name);
        }

        /// <summary>
        /// Collects all leaf objects of instanceType below root. It returns the first one whose
        /// snapshot of its own reference property, named by GetReferencePropertyName, equals
        /// identifier, or null if none does.
        /// </summary>
        private static object GetInstanceOfReferenced(Type instanceType, DataEntity root, object identifier)
        {
            IList<object> objList = new List<object>();
            AllOfType(instanceType, root, ref objList);
            return objList.FirstOrDefault(x => identifier.Equals(GetOldValueOf(x as DataEntity, (x as DataEntity).GetReferencePropertyName())));
        }

        /// <summary>
        /// Depth-first search through List properties whose element type is exactly DataEntity;
        /// returns the first object whose stored old identifier equals the given value.
        /// </summary>
        private static object FindObjectWithOldIdentifierValue(DataEntity start, object oldIdentifierValue)
        {
            foreach (var prop in start.GetType().GetProperties().Where(x => x.PropertyType.IsGenericType && x.PropertyType.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>))
                && x.PropertyType.GetGenericArguments().Any(n => n == typeof(DataEntity))))
            {
                foreach (var obj in prop.GetValue(start, null) as System.Collections.IEnumerable)
                {
                    // Static Equals treats two nulls as equal and does not throw on a null
                    // snapshot. A match at a node returns before that node's children are
                    // searched.
                    if (Equals(GetOldValueOf(obj as DataEntity, (obj as DataEntity).GetReferencePropertyName()), oldIdentifierValue))
                    {
                        return obj;
                    }
                    var res = FindObjectWithOldIdentifierValue(obj as DataEntity, oldIdentifierValue);
                    if (res != null)
                    {
                        return res;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds to res the objects held in List&lt;instanceType&gt; properties and recurses into
        /// each. An object that itself has such a list property is not added; only its descendants
        /// are, so nested groups contribute their leaves. The result tells the caller whether start
        /// had any matching list property.
        /// </summary>
        private static bool AllOfType(Type instanceType, DataEntity start, ref IList<object> res)
        {
            var properties = start.GetType().GetProperties().Where(x => x.PropertyType.IsGenericType && x.PropertyType.GetGenericTypeDefinition().IsAssignableFrom(typeof(List<>))
                && x.PropertyType.GetGenericArguments().Any(n => n == instanceType));
            bool found = false;
            foreach (var prop in properties)
            {
                found = true;
                foreach (var obj in prop.GetValue(start, null) as System.Collections.IEnumerable)
                {
                    if (!AllOfType(instanceType, obj as DataEntity, ref res))
                    {
                        res.Add(obj);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Reads the first ReferencesAttribute on source, inherited ones included, and returns its
        /// Type through referencedType. On that type it picks the [Referenced] property named by
        /// the attribute's Property. It returns null when the attribute or a matching property is
        /// absent.
        /// </summary>
        private static PropertyInfo GetReferencedPropertyInfo(PropertyInfo source, out Type referencedType)
        {
            var refAttr = source
                .GetCustomAttributes(true)
                .OfType<ReferencesAttribute>()
                .FirstOrDefault();
            referencedType = refAttr?.Type;
            return referencedType?
                .GetProperties()
                .Where(x => x.GetCustomAttributes(true).OfType<ReferencedAttribute>().Any())
                .FirstOrDefault(x => x.Name == refAttr.Property);
        }

        /// <summary>
        /// Appends an (owner, property) pair for each property of start declared with T, with
        /// attributes read without inheritance. It then recurses into properties whose declared
        /// type can hold a DataEntity: DataEntity itself, or a type it derives from or implements.
        /// Properties typed as a subclass of DataEntity are not followed.
        /// </summary>
        private static void GetPropertiesWithAttribute<T>(DataEntity start,
            List<KeyValuePair<object, PropertyInfo>> descr) where T : Attribute
        {
            var backingFields = start.GetType().GetProperties();
            descr.AddRange(backingFields.Where(x => x.GetCustomAttributes(false).OfType<T>().Any())
                .Select(x => new KeyValuePair<object, PropertyInfo>(start, x))
                );
            backingFields
                .Where(x => x.PropertyType.IsAssignableFrom(typeof(DataEntity)))
                .ForEach(x => GetPropertiesWithAttribute<T>(x.GetValue(start, null) as DataEntity, descr));
        }

        /// <summary>
        /// Returns true only when both implement IIdentityEntity, a's Id is non-null and the two
        /// Ids compare equal with ==. Two entities without Ids never count as equal.
        /// </summary>
        public static bool EqualsIdentifier(DataEntity a, DataEntity b)
        {
            if (a is IIdentityEntity && b is IIdentityEntity)
            {
                var ida = (a as IIdentityEntity).Id;
                var idb = (b as IIdentityEntity).Id;
                return ida != null && ida == idb;
            }
            return false;
        }

        public static string GetIdentifier(DataEntity o)
        {
            return (o as IIdentityEntity)?.Id;
        }

        /// <summary>
        /// Searches lists whose element type is exactly item's runtime type. It returns the first
        /// collected object for which Equals(item) holds, or null.
        /// </summary>
        public static T Find<T>(this T item, RootEntity root) where T : DataEntity
        {
            IList<object> lst = new List<object>();
            AllOfType(item.GetType(), root, ref lst);
            foreach (var obj in lst)
            {
                if (obj != null && obj.Equals(item))
                    return obj as T;
            }
            return null;
        }
    }
}
