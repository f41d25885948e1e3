using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Controls;

namespace FbGroups
{
	public static class IDictionaryExtension
	{
		
		// Gets an object or an emtpy one of none are found
		public static IDictionary<string, object> GetObject(
			this IDictionary<string, object> data,
			string key)
		{
			// A missing key gives a new empty dictionary, so callers can chain lookups without
			// null checks. A present value of another type still throws on the cast.
			if (data.ContainsKey(key))
			{
				return (IDictionary<string, object>)data[key];
			} 
			else
			{
				return new Dictionary<string, object>();
			}
		}

		// Gets an object or an emtpy one of none are found
		public static IList<object> GetObjectList(
			this IDictionary<string, object> data,
			string key)
		{
			// A missing key gives a new empty list. A present value of another type still throws
			// on the cast.
			if (data.ContainsKey(key))
			{
				return (IList<object>)data[key];
			}
			else
			{
				return new List<object>();
			}

		}

		//Generic convert
		public static T GetValue<T>(
			this IDictionary<string, object> data,
			string key,
			T defaultValue = default(T))
		{
			if (data.ContainsKey(key))
			{
				T result = defaultValue;

				// A failed cast is swallowed and the default is returned. An unboxing cast needs
				// the exact boxed type, so a boxed long read as int falls back to the default.
				try
				{
					result = (T)data[key];
				}
				catch
				{
				}

				return result;
			}

			return defaultValue;
		}

		public static string GetString(
			this IDictionary<string, object> data,
			string key,
			string defaultValue = null)
		{
			if (data.ContainsKey(key))
			{
				// Throws InvalidCastException when the value is not a string.
				return (string)data[key];
			}

			return defaultValue;
		}

		public static int GetInt32(
			this IDictionary<string, object> data,
			string key,
			int defaultValue = -1)
		{
			// Check for contains key
			if (data.ContainsKey(key))
			{
				int result = defaultValue;

				// When the key exists but parsing fails, defaultValue is returned. A null value
				// throws on ToString.
				if (!int.TryParse(data[key].ToString(), out result))
				{
					result = defaultValue;
				}

				return result;
			}

			return defaultValue;
		}

		public static bool GetBool(
			this IDictionary<string, object> data,
			string key,
			bool defaultValue = false)
		{
			// Check for contains key
			if (data.ContainsKey(key))
			{
				bool result = defaultValue;

				// When parsing fails, defaultValue is returned.
				if (!bool.TryParse(data[key].ToString(), out result))
				{
					result = defaultValue;
				}

				return result;
			}

			return defaultValue;
		}

		public static DateTime? GetDateTime(
			this IDictionary<string, object> data,
			string key,
			DateTime? defaultValue = null)
		{
			if (data.ContainsKey(key))
			{
				DateTime result = DateTime.MinValue;

				// Parsing uses the current culture, and a null value throws on ToString.
				if (DateTime.TryParse(data[key].ToString(), out result))
				{
					return result;
				}

				return defaultValue;
			}

			return defaultValue;
		}
	}
}
