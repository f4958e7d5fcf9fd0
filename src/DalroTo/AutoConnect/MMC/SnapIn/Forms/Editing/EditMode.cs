/*
 * Two edit modes; New is the zero value, so an unset EditMode is New.
 */
namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing
{
	public enum EditMode
	{
		New,
		Edit,
	}
}
