namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc
{
	/// <summary>
	///     Enumerates actions to indicate how logfile previews shall be handled when window closes.
	/// </summary>
	public enum ActionAfterClose
	{
		/// <summary>
		/// None comes first, so an unset value steps to no other log.
		/// </summary>
		None,
		NextLog,
		PreviousLog,
	}
}
