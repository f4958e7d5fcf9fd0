namespace DalroTo.AutoConnect.MMC
{
    using DalroTo.AutoConnect.MMC.Data;

    /// <summary>
    /// Owns the RootEntity being edited; Merge takes changes in, and Publish persists them and may
    /// throw.
    /// </summary>
    public interface IDataEntityRetriever
    {
        RootEntity Instance { get; }
        bool Dirty { get; set; }

        void Merge(RootEntity changedData);

        /// <summary>
        /// Updates the dataset backing this instance. Throws an exception if something went wrong.
        /// </summary>
        void Publish();
    }
}
