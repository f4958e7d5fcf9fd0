namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
	/// <summary>
	///     This enum holds readonly state values for specific controls. It should only be used within global property pages.
	/// </summary>
	public enum ReadOnlyState
	{
		/// <summary>
		/// None comes first, so an unset value means the control is not locked.
		/// </summary>
		None,
		GpoPolicyInUse,
		Unauthorized,
		PendingData,
		Unknown,
	}
}
