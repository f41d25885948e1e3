using System.Collections.Generic;

namespace FbGroups
{
	public class FbComments : FbBaseObject
	{
		public FbComments() { }
		public int Count { get; set; }
		public List<FbPost> Comments { get; set; }

		public static new FbComments FromData(IDictionary<string, object> data)
		{
			// Parse the data
			var ret = new FbComments();
			ret.ParseData(data);

			// Parse count
			ret.Count = data.GetInt32("count", 0);

			// Create Comments Collection
			ret.Comments = new List<FbPost>();

			// Check for comments
			if (data.ContainsKey("data"))
			{
				// Each comment entry is parsed as a full FbPost. The array must be a List<object>
				// exactly, or the cast throws.
				var comments = (List<object>)data["data"];

				// Add comments
				foreach (var d in comments)
				{
					// Parse comment object and add
					FbPost comment =
						FbPost.FromData((IDictionary<string, object>)d);
					ret.Comments.Add(comment);
				}
			}

			return ret;
		}
	}
}
