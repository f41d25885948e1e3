/*
 * Base for parsed Graph objects: ParseData copies "id" and "name" from a decoded JSON dictionary
 * and leaves a property unchanged when its key is absent, while GetFriendlyTime turns a timestamp
 * into a relative English phrase.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Controls;

namespace FbGroups
{
	public class FbBaseObject
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public void ParseData(IDictionary<String, Object> data)
		{
			// Check for ID
			if (data.ContainsKey("id"))
			{
				Id = (string)data["id"];
			}

			// Check for Name
			if (data.ContainsKey("name"))
			{
				Name = (string)data["name"];
			}
		}

		public string GetFriendlyTime(DateTime time)
		{
			// The difference is taken against local DateTime.Now, and a time after now gives a
			// negative delta.
			var timeSpan = new TimeSpan(DateTime.Now.Ticks - time.Ticks);
			double delta = timeSpan.TotalSeconds;

			//In the future
			if (delta < 0)
			{
				return "not yet";
			}

			//Seconds ago
			if (delta < 60)
			{
				return timeSpan.Seconds == 1 ? "one second ago" : timeSpan.Seconds + " seconds ago";
			}

			//A minute ago
			if (delta < 120)
			{
				return "a minute ago";
			}

			//Minutes ago
			if (delta < 2700)
			{
				// Buckets compare total seconds but print the TimeSpan component, so 2699 seconds
				// prints "44 minutes ago".
				return timeSpan.Minutes + " minutes ago";
			}

			//An hour ago
			if (delta < 5400)
			{
				return "an hour ago";
			}

			//3 hours ago
			if (delta < (60 * 60 * 24))
			{
				return timeSpan.Hours + " hours ago";
			}

			//Yesterday
			if (delta < (60 * 60 * 24 * 2))
			{
				return "yesterday";
			}

			//3 days
			if (delta < (60 * 60 * 24 * 30))
			{
				return timeSpan.Days + " days ago";
			}

			//A month worth of days ago
			if (delta < (60 * 60 * 24 * 30 * 12))
			{
				// Months are thirty days here: 95 days gives floor(95 / 30) = 3, "3 months ago".
				int months =
					System.Convert.ToInt32(
						Math.Floor((double)timeSpan.Days / 30));
				return months > 1 ? months + " months ago" : "one month ago";
			}

			//One year+ ago
			int years =
				System.Convert.ToInt32(
					Math.Floor((double)timeSpan.Days / 365));
			// Years are 365 days: 400 days gives floor(400 / 365) = 1, "one year ago".
			return years > 1 ? years + " years ago" : "one year ago";
		}
	}
}
