/*
 * Holds one feed post, builds it from a parsed data dictionary and exposes display-ready values
 * for the page. FromData first lets the base class parse the dictionary. It then copies the
 * sender, recipients, text fields, type, times, application, comments, likes and actions, adding
 * nested items to the lists the constructor created. The formatted and Show properties derive text
 * and flags from those fields each time they are read. Expand can be called afterwards so that
 * likes and comments are never null for readers of the post.
 */
using System;
using System.Collections.Generic;

namespace FbGroups
{
    public class FbPost : FbBaseObject
    {
        /// <summary>
        /// Every list starts empty, so FromData can add items without null checks, and a post with
        /// no recipients, tags or actions has empty lists rather than null.
        /// </summary>
        public FbPost()
        {
            To = new List<FbUser>();
            MessageTags = new List<FbTag>();
            StoryTags = new List<FbTag>();
            Actions = new List<FbAction>();
        }

        public FbUser From { get; set; }
        public List<FbUser> To { get; set; }
        public List<FbTag> MessageTags { get; set; }
        public List<FbTag> StoryTags { get; set; }
        public string Picture { get; set; }
        public string Link { get; set; }
        public string Caption { get; set; }
        public string Description { get; set; }
        public string Source { get; set; }
        public string Icon { get; set; }
        public string Message { get; set; }
        public FbPostType Type { get; set; }
        public string Place { get; set; }
        public string ObjectId { get; set; }
        public string Story { get; set; }
        public FbBaseObject Application { get; set; }
        public DateTime? CreatedTime { get; set; }
        public DateTime? UpdatedTime { get; set; }
        public FbComments Comments { get; set; }
        public FbLikes Likes { get; set; }
        public List<FbAction> Actions { get; set; }

        public string FormattedTime
        {
            get
            {
                // A post with no creation time is shown relative to the current local time.
                var myDate = CreatedTime ?? DateTime.Now;
                return GetFriendlyTime(myDate);
            }
        }

        public string FormattedShortLink
        {
            get
            {
                try
                {
                    // The Uri constructor throws for a null, empty or relative link, and the catch
                    // turns that into a null result. An absolute link yields only its host name,
                    // without scheme or path.
                    var linkUri = new Uri(Link);

                    return linkUri.Host;
                } 
                catch {
                }

                return null;
            }
        }

        public bool ShowName
        {
            get
            {
                // Each Show property is true only when its field holds at least one character, so
                // null and empty both count as absent.
                return !string.IsNullOrEmpty(Name);
            }
        }

        public bool ShowPicture
        {
            get
            {
                return !string.IsNullOrEmpty(Picture);
            }
        }

        public bool ShowLink
        {
            get
            {
                return !string.IsNullOrEmpty(Link);
            }
        }

        public bool ShowCaption
        {
            get
            {
                return !string.IsNullOrEmpty(Caption);
            }
        }

        public bool ShowDescription
        {
            get
            {
                return !string.IsNullOrEmpty(Description);
            }
        }

        public bool ShowMessage
        {
            get
            {
                return !string.IsNullOrEmpty(Message);
            }
        }

        public string FormattedLikes
        {
            get
            {
                // A Likes count of 3 gives "3 likes". A null Likes or a count of zero gives an
                // empty string, so nothing is shown.
                if (Likes != null && Likes.Count > 0)
                {
                    return Likes.Count + " likes";
                }
                return "";
            }
        }

        public string FormattedComments
        {
            get
            {
                if (Comments != null && Comments.Count > 0)
                {
                    return Comments.Count + " comments";
                }
                return "";
            }
        }

        /// <summary>
        /// Fills in what a post may lack, so that the post page can read it: empty likes and
        /// comments (count 0) where the post had none.
        /// </summary>
        public void Expand()
        {
            // Only missing objects are replaced, so calling Expand again, or on a post whose likes
            // were parsed, keeps the existing data.
            if (Likes == null)
            {
                Likes = new FbLikes { Likes = new List<FbUser>() };
            }

            if (Comments == null)
            {
                Comments = new FbComments { Comments = new List<FbPost>() };
            }
        }

        public static FbPost FromData(IDictionary<string, object> data)
        {
            var ret = new FbPost();

            // The base class parses the dictionary first. Name is then assigned again below from
            // the same "name" key.
            ret.ParseData(data);

            ret.From = FbUser.FromData(data.GetObject("from"));

            if (data.ContainsKey("to"))
            {
                var recipients = data.GetObject("to").GetObjectList("data");
                foreach (var item in recipients)
                {
                    // A recipient is added only when FbUser.FromData returns an object for it.
                    var to = FbUser.FromData(item.GetFbObject());
                    if (to != null)
                    {
                        ret.To.Add(to);
                    }
                }
            }

            ret.Picture = data.GetString("picture", null);
            ret.Link = data.GetString("link", null);
            ret.Name = data.GetString("name", null);
            ret.Caption = data.GetString("caption", null);
            ret.Description = data.GetString("description", null);
            ret.Source = data.GetString("source", null);
            ret.Story = data.GetString("story", null);
            // Message passes string.Empty to GetString, where the other text fields pass null.
            ret.Message = data.GetString("message", string.Empty);
            // Status is the default. The type text is lower-cased before matching, so "Photo" maps
            // to Photo, and any value other than link, photo or video keeps Status.
            ret.Type = FbPostType.Status;
            if (data.ContainsKey("type"))
            {
                var postType = data.GetString("type", string.Empty);
                switch (postType.ToLower())
                {
                    case "link":
                        ret.Type = FbPostType.Link;
                        break;
                    case "photo":
                        ret.Type = FbPostType.Photo;
                        break;
                    case "video":
                        ret.Type = FbPostType.Video;
                        break;
                }
            }

            ret.CreatedTime = data.GetDateTime("created_time", null);
            ret.UpdatedTime = data.GetDateTime("updated_time", null);

            ret.ObjectId = data.GetString("object_id", null);

            if (data.ContainsKey("application"))
            {
                var app = new FbBaseObject();
                app.ParseData(data.GetObject("application"));
                ret.Application = app;
            }

            if (data.ContainsKey("comments"))
            {
                ret.Comments = FbComments.FromData(data.GetObject("comments"));
            }

            if (data.ContainsKey("likes"))
            {
                // If the likes value cannot be read as an object, it is treated as a plain count.
                // A value of 5 gives an empty like list with Count 5, and text that does not parse
                // as a number gives Count 0.
                try
                {
                    ret.Likes = FbLikes.FromData(data.GetObject("likes"));
                }
                catch
                {
                    int count = 0;
                    Int32.TryParse(data["likes"].ToString(), out count);
                    ret.Likes = new FbLikes();
                    ret.Likes.Likes = new List<FbUser>();
                    ret.Likes.Count = count;
                }
            }

            if (data.ContainsKey("actions"))
            {
                var actions = data.GetObjectList("actions");
                foreach (var item in actions)
                {
                    // Each action object is parsed on its own and appended in the order the list
                    // gives.
                    var action = FbAction.FromData(item.GetFbObject());
                    if (action != null)
                    {
                        ret.Actions.Add(action);
                    }
                }
            }

            return ret;
        }
    }
}
