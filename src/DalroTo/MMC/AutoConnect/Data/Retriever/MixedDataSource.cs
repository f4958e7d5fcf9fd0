/*
 * Combines two storage backends. The WMI base class, built for the given server, keeps serving
 * settings. An XmlDataSource bound to the database file handles the location type, downward
 * compatibility, and reading and writing the database structure. Write checks are split the same
 * way per access type.
 */
using System;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    public class MixedDataSource : WmiDataSource
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every delegated member reads and
        /// writes the same database file.
        /// </summary>
        private XmlDataSource directDataSource_;

        public override LocationType LocationType => directDataSource_.LocationType;

        public override bool IsDownwardCompatible
        {
            get => directDataSource_.IsDownwardCompatible;
            // The setter forwards to the XML source, so the flag lives there and the base class
            // value is not changed.
            set => directDataSource_.IsDownwardCompatible = value;
        }

        public MixedDataSource(string serverName, string databaseLocation)
            : base(serverName)
        {
            directDataSource_ = new XmlDataSource { DatabaseLocation = databaseLocation };

            Log.Info("Creating instance of MixedDataSource");
        }

        public override string RetrieveDatabaseStructure()
        {
            Log.Info("Bypassing usage of WMI data source for retrieving database structure");

            return directDataSource_.RetrieveDatabaseStructure();
        }

        public override void WriteDatabaseStructure(string structure)
        {
            Log.Info("Bypassing usage of WMI data source for writing database structure");

            directDataSource_.WriteDatabaseStructure(structure);
        }

        /// <summary>
        /// Settings write access comes from the WMI base class, while table write access comes from
        /// the XML file. Any other access type throws.
        /// </summary>
        public override bool IsWritable(AccessType accessType)
        {
            switch (accessType)
            {
                case AccessType.Settings:
                    return base.IsWritable(accessType);

                case AccessType.Tables:
                    return directDataSource_.IsWritable(accessType);

                default:
                    throw new InvalidOperationException($"{nameof(accessType)} == {accessType} is unhandeled!");
            }
        }
    }
}
