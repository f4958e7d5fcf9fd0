namespace DalroTo.AutoConnect.MMC.Data.EditorSelectionHelpers
{
    using System.Collections.Generic;
    using DalroTo.AutoConnect.MMC.Data.Filters;

    /// <summary>
    /// Defines an object that acts as an item selector
    /// for DataBinding-ObservableList objects
    /// </summary>
    public interface ISelectionHelper
    {
        /// <summary>
        /// Has a setter, so the data source can be replaced after the helper exists.
        /// </summary>
        ISelectionHelperDataSource BackingData { get; set; }

        IDisplayableValueFilter Filter { get; }
    }

    /// <summary>
    /// Base class for loading data used in the selection helpers that implement
    /// this interface
    /// </summary>
    public interface ISelectionHelperDataSource
    {
        /// <summary>
        /// Supplies the entities offered for selection in the helper.
        /// </summary>
        IEnumerable<DataEntity> GetSelectionHelperData();
    }
}
