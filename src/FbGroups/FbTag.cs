/*
 * Builds a tag from a Graph dictionary: id and name come through ParseData, then offset and
 * length, each 0 when missing or not an integer.
 */
using System.Collections.Generic;

namespace FbGroups
{
	public class FbTag : FbBaseObject
	{
		public FbTag() { }
		public int Offset { get; set; }
		public int Length { get; set; }

		public static new FbTag FromData(IDictionary<string, object> data)
		{
			// Parse the data
			var ret = new FbTag();
			ret.ParseData(data);

			// Parse offset and length
			ret.Offset = data.GetInt32("offset", 0);
			ret.Length = data.GetInt32("length", 0);
			return ret;
		}
	}
}
