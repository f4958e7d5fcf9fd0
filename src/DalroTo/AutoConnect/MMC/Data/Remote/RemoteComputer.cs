/*
 * Pushes settings from a local WMI data source to the same settings on a remote machine's WMI.
 * ApplyConfiguration first checks that the remote version is not older than the source's. It then
 * walks the fields of an enum type; for each field carrying CopyableToRemoteAttribute, it reads
 * the named property from the source and writes it to the remote. The remote is committed once at
 * the end, and versions are read from a packed "Version" WMI value.
 */
using System;
using System.Linq;
using System.Reflection;
using DalroTo.MMC.AutoConnect.Data;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;

using DalroTo.AutoConnect.MMC.Data.Binding;
using Tuple = DalroTo.MMC.CoreUI.Tools.Tuple;

namespace DalroTo.AutoConnect.MMC.Data.Remote
{
    public class RemoteComputer
    {
        readonly WmiDataSource remoteWmi_;
        private IDataSource DataSource { get; set; }

        /// <summary>
        /// A missing value, or one that is not a uint, counts as 0 and gives version 0.0.0.0.
        /// </summary>
        public Version Version =>
                ConvertToVersion((int)((remoteWmi_.GetValue("Version", ClassType.Default) as uint?) ?? 0));

        public RemoteComputer(string machineName, IDataSource localDataSource)
        {
            remoteWmi_ = new WmiDataSource(machineName);
            DataSource = localDataSource;
        }

        public bool ApplyConfiguration(WmiDataSource sourceWmi, Type enumType)
        {
            if (!IsVersionCompatible(ConvertToVersion(GetVersion(sourceWmi)), Version))
            {
                Log.Warn($"Remote version: {GetVersion(sourceWmi)}, local version: {Version}.");
                return false;
            }

            foreach (var fieldSetting in enumType.GetFields()
                .Select(f =>
                       Tuple.New(f,
                           Tuple.New(f.GetCustomAttributes(true).OfType<CopyableToRemoteAttribute>(),
                               f.GetCustomAttributes(true).OfType<WmiPropertyNameAttribute>()))
                )
                .Where(ff => ff.Second.First.Any()))
            {
                var autoConnectCopyableToRemoteAttributes = fieldSetting.Second.First;
                // SingleOrDefault throws when a field has more than one WmiPropertyNameAttribute.
                string propName = fieldSetting.Second.Second.SingleOrDefault()?.Name;
                foreach (
                    var autoConnectCopyableToRemoteAttribute in autoConnectCopyableToRemoteAttributes)
                {
                    // propName is not reset per attribute, so an override set by one attribute
                    // stays in effect for later attributes of the same field that have none.
                    propName = autoConnectCopyableToRemoteAttribute.OverridePropertyName ?? propName;
                    if (propName == null)
                    {
                        Log.Err($"{nameof(CopyableToRemoteAttribute.OverridePropertyName)} is undefined for field {fieldSetting.First.Name}");
                        throw new NullReferenceException($"{nameof(CopyableToRemoteAttribute.OverridePropertyName)} is undefined for field {fieldSetting.First.Name}");
                    }

                    Log.Info($"Setting value {propName}...");
                    try
                    {
                        // On failure the exception is logged and rethrown, and Commit is not
                        // reached.
                        remoteWmi_.SetValue(propName,
                            sourceWmi.GetValue(propName, autoConnectCopyableToRemoteAttribute.ClassType),
                            false, autoConnectCopyableToRemoteAttribute.ClassType);
                    }
                    catch (Exception e)
                    {
                        Log.Err(e, $"Unable to send the property {propName} to the remote machine...");
                        throw;
                    }
                }
            }

            // All values are written uncommitted first and are then committed together for the
            // default class.
            return remoteWmi_.Commit(ClassType.Default);
        }

        private bool IsVersionCompatible(Version local, Version remote) {
            return remote.CompareTo(local) >= 0;
        }

        public bool ApplyLocalAutoConnectConfiguration()
        {
            return ApplyConfiguration(DataSource as WmiDataSource,
            typeof(AutoConnectWmiPropertyType));
        }

        /// <summary>
        /// The top byte is the major part, the next byte the minor part and the low 16 bits the
        /// build; for example, 0x01020003 gives 1.2.3.0.
        /// </summary>
        private static Version ConvertToVersion(int v)
        {
            return new Version((v >> 24) & 0xFF, (v >> 16) & 0xFF, v & 0xFFFF, 0);
        }

        private static int GetVersion(WmiDataSource source)
        {
            return (int)((source?.GetValue("Version", ClassType.Default) as uint?) ?? 0);
        }
    }
}
