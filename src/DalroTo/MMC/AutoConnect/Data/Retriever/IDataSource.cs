namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// <summary>
	/// Where the snap-in reads and writes the service settings and the tables: the service over
	/// WMI, or a database file.
	/// </summary>
	public interface IDataSource
	{
		LocationType LocationType { get; }

		bool IsWritable(AccessType accessType);

		object GetValue(string name, ClassType classType);

		bool SetValue(string name, object value, bool bAutoCommit, ClassType classType);

		bool Commit(ClassType classType);

		/// <summary>The tables as XML text.</summary>
		string RetrieveDatabaseStructure();

		void WriteDatabaseStructure(string structure);
	}
}
