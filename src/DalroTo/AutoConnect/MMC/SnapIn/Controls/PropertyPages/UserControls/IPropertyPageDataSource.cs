using System;
using System.Collections.Generic;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
	/// <summary>
	///     The purpose of IdataSource is to ease the repeatable retrieval and storage of configurational data values or stated. In this case,
	///     PropertyPages are the data source, whereas a single UserControl mostly represents one single property. However also UserControl
	///     might be data sources i.e. when getting readonly state values for child controls.
	/// </summary>
	public interface IPropertyPageDataSource
	{
		/// <summary>
		/// Loads values into the given controls and calls onReadyFunc afterwards, so the caller can
		/// continue once the view is filled.
		/// </summary>
		void ApplyDataToView(PropertyPageType pageType, IEnumerable<UserControlHandler> controls, Action onReadyFunc);
		/// <summary>
		/// Copies control values back into the source; nothing is persisted until CommitDataSource
		/// is called.
		/// </summary>
		void ApplyDataToSource(PropertyPageType pageType, IEnumerable<UserControlHandler> controls);
		void CommitDataSource(PropertyPageType pageType);
		/// <summary>
		/// Returns the value a single control should display for the given page.
		/// </summary>
		object GetToBeSetValueForControl(PropertyPageType pageType, UserControlHandler control);
		ReadOnlyState GetReadOnlyState(UserControlHandler control);
	}
}
