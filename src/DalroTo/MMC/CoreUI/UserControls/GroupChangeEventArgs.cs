using System;

namespace DalroTo.MMC.CoreUI.UserControls
{
	/// <summary>A group was chosen in a group list.</summary>
	public class GroupChangeEventArgs : EventArgs
	{
		public GroupChangeEventArgs(object group)
		{
			Group = group;
		}

		public object Group { get; }
	}
}
