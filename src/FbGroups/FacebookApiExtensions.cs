/*
 * Extension casts that read a Graph API callback result as a JSON object or array; each cast
 * throws InvalidCastException if the result has another shape.
 */
using System.Collections.Generic;

namespace FbGroups
{
	public static class FacebookApiExtensions
	{
		public static IDictionary<string, object> GetResultObject(this Facebook.FacebookApiEventArgs e)
		{
			return (IDictionary<string,object>)e.GetResultData();
		}

		public static IList<object> GetResultObjectList(this Facebook.FacebookApiEventArgs e)
		{
			return (IList<object>)e.GetResultData();
		}

		public static IList<object> GetResultDataList(this Facebook.FacebookApiEventArgs e)
		{
			// A missing "data" key yields an empty list.
			return e.GetResultObject().GetObjectList("data");
		}

		public static IDictionary<string, object> GetFbObject(this object o)
		{
			return (IDictionary<string, object>)o;
		}
	}
}
