/*
 * Models one group returned by the Graph API. FromData builds it from a parsed JSON dictionary:
 * the base ParseData fills the shared fields first, and then each group key is read into a
 * property. Two properties are derived rather than stored, the picture address and HasUpdates, so
 * they follow Id, the shared access token and Unread whenever those change.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace FbGroups
{  
    public class FbGroup : FbBaseObject
    {
        public FbGroup()
        {
        }        

        public string PictureUrl
        {
            get
            {
                // Built on every read from Id and the current shared token, which is URL-encoded
                // so characters such as '+' or '/' in the token survive the query string.
                return "https://graph.facebook.com/" + this.Id + "/picture?access_token=" + HttpUtility.UrlEncode(GroupsForWp7.Fb.Shared.AccessToken);
            }
        }

        public string Description
        {
            get;
            set;
        }

        public string Link
        {
            get;
            set;
        }

        public FbUser Owner
        {
            get;
            set;
        }

        public int Version
        {
            get;
            set;
        }

        public int Unread
        {
            get;
            set;
        }

        public bool HasUpdates
        {
            get
            {
                // True for any positive count: Unread 3 gives true, and Unread 0 gives false.
                return this.Unread > 0;
            }
        }

        public int BookmarkOrder
        {
            get;
            set;
        }

        public bool Administrator
        {
            get;
            set;
        }

        public string Privacy
        {
            get;
            set;
        }

        public string Icon
        {
            get;
            set;
        }

        public DateTime? UpdatedTime
        {
            get;
            set;
        }

        public string Email
        {
            get;
            set;
        }        

        public new static FbGroup FromData(IDictionary<String, Object> data)
        {
            var group = new FbGroup();
            group.ParseData(data);
            group.Description = data.GetString("description");
            group.Owner = FbUser.FromData(data.GetObject("owner"));
            group.Link = data.GetString("link");
            group.Version = data.GetInt32("version");
            group.Unread = data.GetInt32("unread");
            // A group read with -1 here sorts ahead of every non-negative order in the ascending
            // BookmarkOrder sorts of GroupsViewModel.
            group.BookmarkOrder = data.GetInt32("bookmark_order", -1);
            group.Administrator = data.GetBool("administrator");
            group.Privacy = data.GetString("privacy");
            group.Icon = data.GetString("icon");
            group.UpdatedTime = data.GetDateTime("updated_time");
            group.Email = data.GetString("email");
            return group;
        }
    }
}
