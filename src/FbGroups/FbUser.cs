/*
 * Wraps a parsed Graph user, holding only id and name, and derives its profile picture address
 * from the id.
 */
using System.Collections.Generic;

namespace FbGroups
{
	public class FbUser : FbBaseObject
	{
		public FbUser() { }

		public string PictureUrl
		{
			get
			{
				return "https://graph.facebook.com/" + Id + "/picture";
			}
		}

		public static new FbUser FromData(IDictionary<string, object> data)
		{
			// Parse the data
			var ret = new FbUser();
			ret.ParseData(data);
			return ret;
		}
	}
}
