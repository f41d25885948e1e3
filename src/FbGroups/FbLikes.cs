using System.Collections.Generic;

namespace FbGroups
{
	public class FbLikes : FbBaseObject
	{
		public FbLikes() { }
		public int Count { get; set; }
		public List<FbUser> Likes { get; set; }

		public static FbLikes FromData(IDictionary<string, object> data)
		{
			// Parse the data
			var ret = new FbLikes();
			ret.ParseData(data);

			// Parse count
			if (data.ContainsKey("count"))
			{
				// The count stays 0 when the key is absent or cannot be parsed.
				ret.Count = data.GetInt32("count", 0);
			}

			// Create Likes Collection
			ret.Likes = new List<FbUser>();

			// Check for likes
			if (data.ContainsKey("data"))
			{
				// Needs the parsed array to be a List<object> exactly. Another IList type throws
				// here.
				var likes = (List<object>)data["data"];

				// Add users
				foreach (var d in likes)
				{
					// Parse user object and add
					FbUser like =
						FbUser.FromData((IDictionary<string, object>)d);
					ret.Likes.Add(like);
				}
			}

			return ret;
		}
	}
}
