/*
 * Defines a reflection-driven data model for server address groups and their top-level root lists,
 * with XML round-tripping, cloning, identifier-based equality and merging. DataEntity walks the
 * runtime type's public properties for nearly everything: applying attribute defaults at
 * construction, printing, looking up filter keys and validators, and merging one entity tree into
 * another. DeepOverwriteWith recurses into nested entities and reconciles lists by identifier,
 * driven by a dirty flag kept in the per-instance CustomProperties dictionary. RootEntity can be
 * cut into narrower subset roots and rebuilt from them, sharing the same list instances both ways.
 * A static per-type cache, guarded by a lock, remembers which property each entity type marks with
 * ReferencedAttribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Xml.Serialization;

using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.Tools;

#region DataEntity

using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Text;

using DalroTo.AutoConnect.MMC.SnapIn.Controls;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.Converters;
using DalroTo.AutoConnect.MMC.Data.GroupEditorHints;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.Data
{
 [Serializable]
 public class DataEntity : IClonableData, ICustomProperties, IComparable
 {
  /// <summary>
  /// Backing field used only by subclass overrides of Comment, such as the group's filtered one;
  /// the base auto-property keeps its own storage.
  /// </summary>
  protected string comment;

  [LocalizedDisplayName("COLCAP_Comment")]
  [DefaultColumnWidth(200)]
  [TypeFilter(typeof(CharactersFilter))]
  [DefaultRowHeight(48)]
  [EditorBrowsable]
  public virtual string Comment { get; set; }

  [XmlIgnore]
  [Browsable(false)]
  public bool Dirty
  {
   // Dirty is true only when the "dirty" key exists and holds true, so a missing key means clean;
   // any value stored under that key must be a bool or the cast throws.
   get { return CustomProperties.ContainsKey("dirty") && (bool)(CustomProperties["dirty"]); }
   set 
   {
    // Clearing removes the key rather than storing false, so a clean entity carries no entry at
    // all.
    if (value) CustomProperties["dirty"] = true;
    else {
     if (Dirty) CustomProperties.Remove("dirty");
    }
   }
  } 

  /// <summary>
  /// GetType() returns the runtime subclass, so its attributed properties get their defaults, e.g.
  /// ServerAddress.Status starts as (int)ServerStatus.Pending. A subclass constructor body runs
  /// afterwards and can overwrite these values.
  /// </summary>
  protected DataEntity()
  {
   foreach(PropertyInfo pi in GetType().GetProperties())
   {
    foreach(object o in pi.GetCustomAttributes(typeof(DefaultCellValueAttribute), true))
    {
     pi.SetValue(this, ((DefaultCellValueAttribute)o).Value, new object[]{});
    }
  }
 }

 /// <summary>
 /// Holds per-instance extras such as the dirty flag; XmlIgnore keeps them out of the XML that
 /// SerializeDeep produces.
 /// </summary>
 [XmlIgnore]
 [Browsable(false)]
 public IDictionary<string, object> CustomProperties { get; set; } = new Dictionary<string, object>();

 /// <summary>
 /// The serializer is built from the runtime type, so subclass properties are written too.
 /// </summary>
 public string SerializeDeep()
 {
   var ms = new MemoryStream();

   var ser = new XmlSerializer(this.GetType());

   ser.Serialize(ms, this);
   ms.Flush();
   // Serialize leaves the stream at its end; without rewinding, ReadToEnd would return an empty
   // string.
   ms.Position = 0;
   var sr = new StreamReader(ms);
   return sr.ReadToEnd();
 }

 /// <summary>
 /// A null source returns default(T) without parsing; otherwise the text is encoded as UTF-8 and
 /// read with DTDs ignored and no XmlResolver, so no external resources are loaded.
 /// </summary>
 public static T Deserialize<T>(string source)
 {
   if (source == null)
     return default(T);

   var ms = new MemoryStream(Encoding.UTF8.GetBytes(source));

   var ser = new XmlSerializer(typeof(T));

   var reader = System.Xml.XmlReader.Create(ms, new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Ignore, XmlResolver = null });

   var result = (T)ser.Deserialize(reader);

   // For any T that is not RootEntity or a subclass, the cast yields null, and that null is what
   // SetupReferences receives.
   DataEntityReferences.SetupReferences(result as RootEntity);

   return result;

  }

  public T Clone<T>()
  {
   // The custom properties, such as the dirty flag, are taken off before cloning so the clone
   // starts without them. They are then restored on this instance.
   Dictionary<string, object> storedProperties = new Dictionary<string, object>(CustomProperties);
   CustomProperties.Clear(); // unerwuenschtes Pollution des ERGEBNIS-Objektes abschalten

   // If ObjectCloner.Clone throws, the restore loop below never runs and this instance is left
   // with an empty CustomProperties.
   T retVal = ObjectCloner.Clone<T>(this);

   // ursprungszustand wiederherstellen
   foreach (KeyValuePair<string, object> kvp in storedProperties)
   {
     CustomProperties[kvp.Key] = kvp.Value;
   }
   return retVal;
  }

  public T CloneReadOnly<T>()
  {
   // Unlike Clone, CustomProperties is not cleared first, so the clone is made with the dirty flag
   // and other extras still in place.
   return ObjectCloner.Clone<T>(this);
  }

  public override bool Equals(object o)
  {
   // A null argument gives null?.GetType() == null, which never equals GetType(), so the result is
   // false. Types must match exactly, so a subclass instance never equals a base instance.
   if (o?.GetType() != GetType())
    return false;

   var otherEntity = o as DataEntity;

   return (ReferenceEquals(this, o) || DataEntityReferences.EqualsIdentifier(this, otherEntity));
  }

  public int CompareTo(object obj)
  {
   // Equal entities compare as 0; otherwise ordering falls to the culture-sensitive ToString text,
   // which starts with the full type name and then lists property values. A null argument reaches
   // obj.ToString() and throws NullReferenceException.
   return (!Equals(obj)) ? ToString().CompareTo(obj.ToString()) : 0;
  }

  /// <summary>
  /// Returns null when the type has no [Referenced] property, because GetPropertyValue
  /// short-circuits on a null name.
  /// </summary>
  public object GetValueOfReferencedPropertyName() { return GetPropertyValue(this, GetReferencePropertyName()); }

  /// <summary>
  /// Cache shared by all instances and threads, keyed by runtime type and guarded by the lock
  /// below. A null value records that the type has no [Referenced] property, e.g.
  /// ServerAddressGroup maps to "Name" and ServerAddress maps to null.
  /// </summary>
  private static readonly Dictionary<Type, string> referencedPropertyNames_ = new Dictionary<Type, string>();

  public string GetReferencePropertyName()
  {
    Type t = GetType();
    lock (referencedPropertyNames_)
    {
      if (referencedPropertyNames_.Count == 0 || referencedPropertyNames_.ContainsKey(t) == false)
      {
        // Storing null before the scan caches a type without the attribute too, so it is not
        // rescanned on every call. If several properties carry the attribute, the first in
        // reflection order wins.
        referencedPropertyNames_[t] = null;

        PropertyInfo[] pis = t.GetProperties();
        foreach (PropertyInfo pi in pis)
        {
          if (pi.GetCustomAttributes(typeof(ReferencedAttribute), false).Any())
          {
            referencedPropertyNames_[t] = pi.Name;
            break;
          }
        }
      }
      return referencedPropertyNames_.ContainsKey(t) ? referencedPropertyNames_[t] : null;
    }
  }
  /// <summary>
  /// A null instance, a null name or a name with no public property all yield null instead of
  /// throwing.
  /// </summary>
  public static object GetPropertyValue(DataEntity instance, string propertyName)
  {
    if (propertyName == null)
      return null;
    return instance?.GetType().GetProperty(propertyName)?.GetValue(instance);
  }
  public static Type GetPropertyType(DataEntity instance, string propertyName)
  {
    if (propertyName == null)
      return null;
    return instance?.GetType().GetProperty(propertyName)?.PropertyType;
  }
  /// <summary>
  /// Silently does nothing for a null instance, null name or unknown property; a value of the wrong
  /// type still makes SetValue throw.
  /// </summary>
  public static void SetPropertyValue(DataEntity instance, string propertyName, object value)
  {
    if (propertyName == null)
      return;
    instance?.GetType().GetProperty(propertyName)?.SetValue(instance, value, null);
  }
  /// <summary>
  /// Returns null rather than an empty sequence for a null instance. The result is lazy, so
  /// filtering runs on enumeration.
  /// </summary>
  public static IEnumerable<string> GetAllProperties(DataEntity instance, bool bBrowsableOnly = true)
  {
    if (instance == null)
      return null;

    return instance.GetType().GetProperties()
      .Where(e => (!bBrowsableOnly || Helpers.IsBrowsable(e)))
      .Select(e => e.Name);
  }
  /// <summary>
  /// Merges source into this entity property by property for its runtime type; read-only properties
  /// are skipped. Nested entities and lists are read from source through this type's PropertyInfo,
  /// so source must be of this type or a subclass.
  /// </summary>
  public void DeepOverwriteWith(DataEntity source, bool forceOverwrite = false, bool keepDirtyFlag = false)
  {
    if (source == null || ReferenceEquals(source, this)) return;

    foreach (PropertyInfo pi in GetType().GetProperties())
    {
      if (pi.CanWrite == false) continue;
      Type piType = pi.PropertyType;

      object[] noParameters = {};
      // A nested entity is merged by recursion with its counterpart in the source. This relies
      // on the value of this property being non-null.
      if (piType.IsSubclassOf(typeof (DataEntity))) 
      {
        (pi.GetValue(this, noParameters) as DataEntity).DeepOverwriteWith(pi.GetValue(source, noParameters) as DataEntity, forceOverwrite, keepDirtyFlag);
      } 
      else if (typeof(IList).IsAssignableFrom(piType))
      {
        var iListA = (IList)pi.GetValue(this, noParameters);
        var iListB = (IList)pi.GetValue(source, noParameters);

        if (iListB == null) continue;
        // A target without the list gets an empty one, which the source's entries then fill.
        if (iListA == null) pi.SetValue(this, iListA = (IList)Activator.CreateInstance(piType), noParameters);

        // List elements must be DataEntity or Cast throws; entries without an identifier are left
        // out of the maps, and two entries sharing one identifier make ToDictionary throw.
        Dictionary<string, DataEntity> hashA = iListA.Cast<DataEntity>().Where(x => DataEntityReferences.GetIdentifier(x) != null).ToDictionary(x => DataEntityReferences.GetIdentifier(x), x => x);
        Dictionary<string, DataEntity> hashB = iListB.Cast<DataEntity>().Where(x => DataEntityReferences.GetIdentifier(x) != null).ToDictionary(x => DataEntityReferences.GetIdentifier(x), x => x);

        // An empty source list clears the target completely, including entries without
        // identifiers, which the loop below would otherwise keep.
        if ((iListB.Count == 0) && (iListA.Count > 0)) iListA.Clear();

        // Walks backwards so RemoveAt does not shift indexes still to be visited. Example: target
        // [A,B,C] and source [A*,C,D*], where * marks dirty and forceOverwrite is false, removes
        // B, merges A, leaves C as it was and appends D.
        for (int i = iListA.Count - 1; i >= 0; --i)
        {
          string identifier = DataEntityReferences.GetIdentifier((DataEntity)iListA[i]);
          if (identifier == null) continue;
            
          if (hashB.ContainsKey(identifier) == false)
          {
            iListA.RemoveAt(i);
          }
        }

        foreach (DataEntity de in iListB)
        {
          // Clean source elements are skipped unless forceOverwrite is set, so a clean element
          // missing from the target is not added either.
          if (forceOverwrite == false && de.Dirty == false) continue;
          
          // This mutates the source element. When it is merged, its CustomProperties are copied as
          // well, so the target element ends up with the same flag.
          de.Dirty = keepDirtyFlag;

          var id = DataEntityReferences.GetIdentifier(de);
          if (id != null)
          {
            if (hashA.ContainsKey(id))
            {
              hashA[id]?.DeepOverwriteWith(de, forceOverwrite, keepDirtyFlag);
            }
            else
            {
              // The source element itself is added, so both lists then hold the same object.
              iListA.Add(de);
            }
          }
          else
          {
            // An element without an identifier is logged and neither merged nor added.
            Log.Fatal($"Element {de.GetType().FullName} has no Identifier!", "DeepOverwriteWith");
          }
        }
        ListOrderEqualizer.ApplyOrder(iListB, iListA);
      } 
      else 
      {
        // Scalar and string properties are copied by value through reflection, whether or not they
        // are dirty; the custom properties are copied into a dictionary of this entity's own.
        object value = GetPropertyValue(source, pi.Name);
        // Only the dictionary container is copied; the values inside it stay shared between the
        // two entities.
        pi.SetValue(this, value is IDictionary<string, object> dictionary ? new Dictionary<string, object>(dictionary) : value, noParameters);
      }
    }
  }
  /// <summary>
  /// Matches the first property whose FilterKeyAttribute key equals filterKey after lower-casing,
  /// e.g. "name" on ServerAddress finds ServerName. With a null filterKey, the first property
  /// without a FilterKey matches, since null equals null.
  /// </summary>
  public static PropertyInfo GetPropertyForFilterKey(Type source, string filterKey)
  {
    var propertyInfo = source.GetProperties().FirstOrDefault(e =>
    {
      var filterKeys = e.GetCustomAttributes(typeof (FilterKeyAttribute), true).FirstOrDefault() as FilterKeyAttribute;
      return (filterKeys?.Key?.ToLower() == filterKey?.ToLower());
    });

    // Falls back to the first property carrying a BitmaskFilterKeyAttribute with a matching key.
    if (propertyInfo == null)
      return source.GetProperties().FirstOrDefault(
        e => ((e.GetCustomAttributes(typeof(BitmaskFilterKeyAttribute), true).OfType<BitmaskFilterKeyAttribute>().FirstOrDefault(f => f.Key.ToLower() == filterKey?.ToLower()))?.Key?.ToLower() == filterKey?.ToLower())
      );
    return propertyInfo;
  }
  public static IEnumerable<BitmaskFilterKeyAttribute> GetBitmaskFilterKeyAttributesFor(Type source, string filterKey)
  {
    // Collects matching bitmask attributes across all properties into one flat sequence, compared
    // case-insensitively under the current culture.
    return source.GetProperties().SelectMany(e => e.GetCustomAttributes(typeof(BitmaskFilterKeyAttribute), true).OfType<BitmaskFilterKeyAttribute>().Where(f => string.Equals(f.Key, filterKey, StringComparison.CurrentCultureIgnoreCase)));
  } 
  /// <summary>
  /// Returns null for an unknown property name or one without a FieldValidatorCallbackAttribute;
  /// otherwise returns the first attribute's CallbackType.
  /// </summary>
  public static Type GetValidateCallback(Type source, string propertyName)
  {
    PropertyInfo propertyInfo = source.GetProperty(propertyName);
    if (propertyInfo == null)
      return null;

    var customAttributes =
      propertyInfo.GetCustomAttributes(typeof (FieldValidatorCallbackAttribute), true)
        .OfType<FieldValidatorCallbackAttribute>();

    if (customAttributes == null)
      return null;

    var fieldValidatorCallbackAttribute = customAttributes.FirstOrDefault();
    return fieldValidatorCallbackAttribute?.CallbackType;
  }
  public static IEnumerable<PropertyInfo> GetAllPropertiesWithFilterKeys(Type source)
  {
    return source.GetProperties().Where(e => e.GetCustomAttributes(typeof(FilterKeyAttribute), true).Any());
  }
  /// <summary>
  /// Output looks like "Ns.ServerAddress{Id = `x`, Status = `0`, ...}". Every public property is
  /// read, including Dirty and the CustomProperties dictionary, and CompareTo sorts on this text.
  /// </summary>
  public override string ToString()
  {
    return $"{GetType().FullName}{{" + string.Join(", ", GetType().GetProperties().Select(p => $"{p.Name} = `{p.GetValue(this)}`").ToArray()) + "}";
  }
 }
}
#endregion

#region RootEntity
namespace DalroTo.AutoConnect.MMC.Data
{
 [Serializable]
 public class RootEntity : DataEntity
 {
  public List<MatchingMapAdditionalPrinters> MapList { set; get; }
  public List<MatchingDynamicPrinterMatrix> DpmList { set; get; }
  public List<ServerAddressGroup> ServerAddressList { set; get; }
  public List<AddressRangeGroup> AddressRangeList { set; get; }
  public List<TargetGroup> TargetList { set; get; }
  public List<FilterMapAdditionalPrinters> FilterMapList { set; get; }
  public List<FilterDynamicPrinterMatrix> FilterDpmList { set; get; }

  /// <summary>
  /// Types are compared exactly, so a subclass of a subset type falls through to default(T), as any
  /// unlisted T does. The subset references the same list instances as the source, so edits made
  /// through it show in the root.
  /// </summary>
  public static T Subset<T>(RootEntity source) where T : DataEntity
  {
   if (source == null) return default(T);

   Type type = typeof(T);
    
   if (ReferenceEquals(type, typeof(MapRootEntity)))
   {
     return new MapRootEntity
     {
       MapList = source.MapList,
       AddressRangeList = source.AddressRangeList,
       TargetList = source.TargetList
     } as T;
   }
   if (ReferenceEquals(type, typeof(DpmRootEntity)))
   {
     return new DpmRootEntity
     {
       DpmList = source.DpmList,
       AddressRangeList = source.AddressRangeList
     } as T;
   }
   if (ReferenceEquals(type, typeof(ServersRootEntity)))
   {
     return new ServersRootEntity
     {
       ServerAddressList = source.ServerAddressList
     } as T;
   }
   if (ReferenceEquals(type, typeof(AddressesRootEntity)))
   {
     return new AddressesRootEntity
     {
       AddressRangeList = source.AddressRangeList
     } as T;
   }
   if (ReferenceEquals(type, typeof(TargetsRootEntity)))
   {
     return new TargetsRootEntity
     {
       TargetList = source.TargetList
     } as T;
   }
   if (ReferenceEquals(type, typeof(FiltersRootEntity)))
   {
     return new FiltersRootEntity
     {
       FilterMapList = source.FilterMapList,
       FilterDpmList = source.FilterDpmList
     } as T;
   }
   return default(T);
 }

 /// <summary>
 /// The inverse of Subset. Lists the subset does not carry stay null in the new root, so
 /// FromSubset(Subset&lt;MapRootEntity&gt;(r)) keeps only MapList, AddressRangeList and TargetList.
 /// </summary>
 public static RootEntity FromSubset(DataEntity subset)
 {
   if (subset == null) return null;

   Type subsetType = subset.GetType();
    
   if (ReferenceEquals(subsetType, typeof(MapRootEntity)))
   {
     var castedSubset = (MapRootEntity) subset;
     return new RootEntity
     {
       MapList = castedSubset.MapList,
       AddressRangeList = castedSubset.AddressRangeList,
       TargetList = castedSubset.TargetList
     };
   }
   if (ReferenceEquals(subsetType, typeof(DpmRootEntity)))
   {
     var castedSubset = (DpmRootEntity) subset;
     return new RootEntity
     {
       DpmList = castedSubset.DpmList,
       AddressRangeList = castedSubset.AddressRangeList,
     };
   }
   if (ReferenceEquals(subsetType, typeof(ServersRootEntity)))
   {
     var castedSubset = (ServersRootEntity) subset;
     return new RootEntity
     {
       ServerAddressList = castedSubset.ServerAddressList
     };
   }
   if (ReferenceEquals(subsetType, typeof(AddressesRootEntity)))
   {
     var castedSubset = (AddressesRootEntity) subset;
     return new RootEntity
     {
       AddressRangeList = castedSubset.AddressRangeList
     };
   }
   if (ReferenceEquals(subsetType, typeof(TargetsRootEntity)))
   {
     var castedSubset = (TargetsRootEntity) subset;
     return new RootEntity
     {
       TargetList = castedSubset.TargetList
     };
   }
   if (ReferenceEquals(subsetType, typeof(FiltersRootEntity)))
   {
     var castedSubset = (FiltersRootEntity) subset;
     return new RootEntity
     {
       FilterMapList = castedSubset.FilterMapList,
       FilterDpmList = castedSubset.FilterDpmList
     };
   }
   return null;
  }
 }
}
#endregion

#region RootEntity Subsets
namespace DalroTo.AutoConnect.MMC.Data
{
 /// <summary>
 /// Each subset root repeats the names and types of the matching RootEntity lists, and Subset and
 /// FromSubset copy those lists by reference.
 /// </summary>
 [Serializable]
 public class MapRootEntity : DataEntity
 {
  public List<MatchingMapAdditionalPrinters> MapList { set; get; }
  public List<AddressRangeGroup> AddressRangeList { set; get; }
  public List<TargetGroup> TargetList { set; get; }
 }

 /// <summary>
 /// Carries the DPM list together with the address ranges, the same pairing that Subset and
 /// FromSubset copy.
 /// </summary>
 [Serializable]
 public class DpmRootEntity : DataEntity
 {
  public List<MatchingDynamicPrinterMatrix> DpmList { set; get; }
  public List<AddressRangeGroup> AddressRangeList { set; get; }
 }

 [Serializable]
 public class ServersRootEntity : DataEntity
 {
  public List<ServerAddressGroup> ServerAddressList { set; get; }
 }

 [Serializable]
 public class AddressesRootEntity : DataEntity
 {
  public List<AddressRangeGroup> AddressRangeList { set; get; }
 }

 [Serializable]
 public class TargetsRootEntity : DataEntity
 {
  public List<TargetGroup> TargetList { set; get; }
 }

 [Serializable]
 public class FiltersRootEntity : DataEntity
 {
  public List<FilterMapAdditionalPrinters> FilterMapList { set; get; }
  public List<FilterDynamicPrinterMatrix> FilterDpmList { set; get; }
 }
}
#endregion

#region ServerAddressGroup
namespace DalroTo.AutoConnect.MMC.Data
{
 /// <summary>
 /// Group identity is its name: Id mirrors Name, so identifier-based equality and merging key on
 /// the group name.
 /// </summary>
 [Serializable]
 [GroupEditorHint(typeof(ServerAddressGroupEditorHints))]
 public class ServerAddressGroup : DataEntity, IIdentityEntity, IGroup<ServerAddress>, IGroup
 {
  protected string name;

  [XmlElement("ID")]
  [Browsable(false)]
  public string Id
  {
   get { return Name; }
   // XmlSerializer only writes public read/write properties, so this empty setter keeps the ID
   // element in the XML while any value read back is discarded; Name restores it.
   set {}
  }

  /// <summary>
  /// [Referenced] makes GetReferencePropertyName return "Name" for this type. Every assigned value
  /// passes through CharactersFilter.applyFilter first.
  /// </summary>
  [Referenced]
  [EditorBrowsable] 
  [LocalizedDisplayName("COLCAP_GroupName")]
  [CueBanner("CUEBANNER_GroupEditor_Textbox_Name")]
  [DefaultColumnWidth(200)]
  [TypeFilter(typeof(CharactersFilter))]
  public string Name 
  {
   get { return name; }
   set { name = CharactersFilter.applyFilter(value); }
  }

  [LocalizedDisplayName("COLCAP_Comment")]
  [DefaultColumnWidth(200)]
  [TypeFilter(typeof(CharactersFilter))]
  [EditorBrowsable]
  public override string Comment
  {
   // Stores the filtered value in the protected comment field instead of the base auto-property.
   get { return comment; }
   set { comment = CharactersFilter.applyFilter(value); }
  }

  [LocalizedDisplayName("COLCAP_GroupMode")]
  [DefaultColumnWidth(100)]
  [InterpretAsType(typeof(ServerAddressGroupMode))]
  [EditorBrowsable]
  public int Mode { get; set; }

  /// <summary>
  /// The one list that DeepOverwriteWith merges for a group, reconciling entries by identifier.
  /// </summary>
  [LocalizedDisplayName("COLCAP_Targets")]
  [AccumulateCollection(typeof (CollectionAccumulator), "ServerName")]
  public List<ServerAddress> Addresses { get; set; }
  
  /// <summary>
  /// Read-only, so DeepOverwriteWith skips it and the same list is not merged twice; XmlIgnore also
  /// keeps it from being written a second time.
  /// </summary>
  [Browsable(false)]
  [XmlIgnore]
  public List<ServerAddress> Items
  {
   get { return Addresses; }
  }

  [Browsable(false)]
  [XmlIgnore]
  IList IGroup.Items
  {
   get { return Items; }
  }
 }
}
#endregion

#region ServerAddress
namespace DalroTo.AutoConnect.MMC.Data
{
 [Serializable] 
 public class ServerAddress : DataEntity, IIdentityEntity, IHasOrder
 {
  /// <summary>
  /// Unlike the group's Id, this one is stored, and it is the key DeepOverwriteWith uses for server
  /// entries.
  /// </summary>
  [XmlElement("ID")]
  [Browsable(false)]
  public string Id { set; get; }

  [LocalizedDisplayName("COLCAP_Status")]
  [TypeFilter(typeof(ServerStatusFilter))]
  [InterpretAsType(typeof(ServerStatus))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DefaultColumnWidth(50)]
  [DefaultCellValue((int)ServerStatus.Pending)]
  public int Status { get; set; }

  [Browsable(false)]
  [TypeFilter(typeof(CharactersFilter))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public string StatusComment { get; set; }

  [Browsable(false)]
  [InterpretAsType(typeof(FailReason))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public int FailedStatusReason { get; set; }

  [Browsable(false)]
  public int Order { get; set; }
  
  [LocalizedDisplayName("COLCAP_ServerName")]
  [TypeFilter(typeof(CharactersFilter))]
  [MappingGridCellTemplate(typeof (SnapIn.Controls.GridViewExtensions.CustomActionTextBoxCell))]
  [DefaultColumnWidth(200)]
  [FilterKey("Name")]
  [ColumnHideability(Hideable = false)]
  public string ServerName { set; get; }

  [LocalizedDisplayName("COLCAP_ServerNameFQDN")]
  [DefaultColumnWidth(200)]
  [DefaultColumnVisibility(false)]
  public string FqdnServerName { set; get; }

  [LocalizedDisplayName("COLCAP_IpAddress4")]
  [TypeFilter(typeof(CharactersFilter))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DefaultColumnWidth(180)]
  public string IpAddress { set; get; }

  [LocalizedDisplayName("COLCAP_IpAddress6")]
  [TypeFilter(typeof(CharactersFilter))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DefaultColumnWidth(180)]
  [DefaultColumnVisibility(true)]
  public string Ip6Address { set; get; }

  /// <summary>
  /// Like the IP, uptime and architecture columns, marked EditorBrowsableState.Never, unlike
  /// ServerName and FqdnServerName.
  /// </summary>
  [LocalizedDisplayName("COLCAP_OperatingSystem")]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [TypeFilter(typeof(CharactersFilter))]
  [DefaultColumnWidth(200)]
  public string OperatingSystem { set; get; }

  [LocalizedDisplayName("COLCAP_Uptime")]
  [TypeFilter(typeof(ServerUpTimeFilter))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DefaultColumnWidth(120)]
  public string Uptime { set; get; }

  [LocalizedDisplayName("COLCAP_OsArch")]
  [TypeFilter(typeof(CharactersFilter))]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [DefaultColumnWidth(75)]
  [DefaultColumnVisibility(false)]
  public string OsArchitecture { set; get; }
 }
}
#endregion
