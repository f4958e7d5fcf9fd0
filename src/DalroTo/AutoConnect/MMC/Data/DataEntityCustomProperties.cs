/*
 * String keys for entries in a data entity's CustomProperties dictionary; the validator reads the
 * printername entry to require a printer name on each target group item.
 */
namespace DalroTo.AutoConnect.MMC.Data
{
	public class DataEntityCustomProperties
	{
		public const string printername						= "printername";
		public const string dirty							= "dirty";
		public const string server							= "server";
		public const string isnew							= "isnew";
		public const string status_set_by_user				= "status_set_by_user";
		public const string invalidFields                   = "invalidFields";
        public const string color_set_by_user               = "color_set_by_user";
        public const string duplex_set_by_user              = "duplex_set_by_user";
    }
}
