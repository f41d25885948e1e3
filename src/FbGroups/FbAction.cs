/*
 * Builds an action from a parsed data dictionary, copying the "name" and "link" values when those
 * keys exist and leaving the matching property null when they do not.
 */
using System.Collections.Generic;
using Facebook;

namespace FbGroups
{
    public class FbAction
    {
        public string Name { get; set; }
        public string Link { get; set; }

        public static FbAction FromData(IDictionary<string, object> data)
        {
            var ret = new FbAction();
            if (data.ContainsKey("name"))
            {
                ret.Name = (string)data["name"];
            }

            if (data.ContainsKey("link"))
            {
                ret.Link = (string)data["link"];
            }

            return ret;
        }
    }
}
