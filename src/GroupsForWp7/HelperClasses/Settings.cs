/*
 * Holds a static trial flag that CheckTrial always sets to true.
 */
namespace GroupsForWp7.HelperClasses
{
	public class Settings
	{
		// Static current settings
		public static bool IsTrial { get; set; }
		public static void CheckTrial()
		{
			IsTrial = true;
		}
	}
}
