/*
 * Holds one group's name, id, member text, icon and whether it is selected.
 */
namespace ValleRo
{
	public class SelectedGroup
	{
		public string GroupName { get; set; }
		public int GroupId { get; set; }
		public string GroupMembers { get; set; }
		public bool IsSelected { get; set; }
		public string GroupIcon { get; set; }
		public SelectedGroup()
		{
		}
	}
}
