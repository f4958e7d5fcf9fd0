/*
 * Holds group policy settings as grid rows and adds a generic deep-copy helper. ObjectCloner
 * copies any serializable object by writing it through a BinaryFormatter into memory and reading
 * it back. GroupPolicyEntity.Clone uses that helper and then gives the copy its own dictionary of
 * original values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.AutoConnect.MMC.Data.Filters;

namespace DalroTo.AutoConnect.MMC.Data
{
	/// <summary>
	/// Works as an extension method on any object, so every type in the source's object graph must
	/// be marked Serializable or serialization throws.
	/// </summary>
	public static class ObjectCloner
	{	
		//Return a deep copy, the type to be returned is defined through generics
		public static T Clone<T>(this object source)
		{
			// Don't serialize a null object, simply return the default for that object
			if (Object.ReferenceEquals(source, null))
			{
				// For reference types this returns null, so callers get null back for a null
				// source.
				return default(T);
			}
			System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			using (System.IO.Stream stream = new System.IO.MemoryStream())
			{
				formatter.Serialize(stream, source);
				// Rewinds to the start, because after writing the position sits at the end and
				// reading from there would find no data.
				stream.Seek(0, System.IO.SeekOrigin.Begin);
				// Throws InvalidCastException if the copied object is not a T.
				return (T)formatter.Deserialize(stream);
			}
		}
	}
    [Serializable]
    public class GroupPolicyEntity : DataEntity
    {
        public enum GroupPolicyUID
        {
           DatabaseConnectionString = 0
        }

        public enum Status
        { 
             /// <summary>
             /// Enabled is 0, so a newly created entity reports Enabled until State is set.
             /// </summary>
             Enabled = 0,
             Disabled = 1,
             NotConfigured = 2
        }
        [Referenced]
        [FilterKey("UID")]
        [Browsable(false)]
        public GroupPolicyUID UID { get; set; }
        
        [LocalizedDisplayName("COLCAP_Setting")]
        [DefaultColumnWidth(200)]
        [FilterKey("GroupPolicy")]
        
        public string GroupPolicyName { get; set; }

        [LocalizedDisplayName("COLCAP_State")]
        [DefaultColumnWidth(200)]
        [FilterKey("State")]
        public Status State { get; set; }


        [LocalizedDisplayName("COLCAP_Value")]
        [DefaultColumnWidth(200)]
        [FilterKey("Value")]
        public String Value { get; set; }

        [FilterKey("SupportedOn")]
        [Browsable(false)]
        public String SupportedOn { get; set; }
        
        [FilterKey("Comment")]
        [Browsable(false)]
        public override string Comment { get; set; }
        protected Dictionary<string, object> mOriginalValues = new Dictionary<string, object>();
        /// <summary>
        /// Keys are copied into a new dictionary, but the value objects are the same references the
        /// source holds.
        /// </summary>
        public object Clone()
        {
            GroupPolicyEntity newElement = this.Clone<GroupPolicyEntity>();
            newElement.mOriginalValues = new Dictionary<string, object>(mOriginalValues);
            return newElement;
        }

    }

}
