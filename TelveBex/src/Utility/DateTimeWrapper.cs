/*
 * Converts between DateTime and strings in two static, settable formats: an internal one, written
 * and parsed exactly with the invariant culture, and a user one. It also parses values taken from
 * Visio with the current culture. The parse methods never throw: null, empty or unparseable input
 * yields frmTransformsn.MINDateTime. Formatting for the user gives an empty string for the MIN and
 * MAX sentinel dates.
 */
using System;
using System.Threading;
using System.Globalization;

using TelveBex.Reporting;
using TelveBex.MappingUI;

namespace TelveBex.Utility
{
    public class DateTimeWrapper
    {
      
        /// <summary>
        /// The format is static, so a setter call changes the default for every later call in the
        /// process. M/d/yyyy writes month and day without leading zeros.
        /// </summary>
        private static string dateFormatShortInternal="M/d/yyyy";
        private static string dateFormatShortUser="M/d/yyyy";
        
		public static string DateFormatShortInternal 
        {
        	get { return dateFormatShortInternal; }
            set { dateFormatShortInternal=value; }
        }

		public static string DateFormatShortUser 
        {
        	get { return dateFormatShortUser; }
            set { dateFormatShortUser = value; }
        }
		
		public static string GetSystemDateFormatShort()
		{
			string strShortDatePattern=Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
            
            return strShortDatePattern;
		}
		
		public static string GetSystemUIDateFormatShort()
		{
			string strShortDatePattern=Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern;
            
            return strShortDatePattern;
		}
		
		public static DateTime ParseDateFromInternal(string dateTimeVal)
		{
			return ParseDateFromInternal(dateTimeVal, DateFormatShortInternal);
		}
			
		public static DateTime ParseDateFromInternal(string dateTimeVal, string dateFormatShort)
		{
			// MINDateTime is the result for empty or unparseable input, so callers can test for
			// it.
			DateTime dtResult=frmTransformsn.MINDateTime;
		
			try
			{
				if (dateTimeVal != null && dateTimeVal.Length > 0 )
				{
					// ParseExact requires the whole string to match the pattern, so input with a
					// time part or a different separator fails and returns the minimum.
					dtResult=DateTime.ParseExact(dateTimeVal, dateFormatShort, CultureInfo.InvariantCulture);
				}
			}	
			catch (Exception)
			{
			}

			return dtResult;
		}
		
		public static DateTime ParseDateFromVisio(string dateTimeVal)
		{
			DateTime dtResult=frmTransformsn.MINDateTime;
		
			try
			{
				// The culture is rebuilt from the current culture's LCID, and DateTime.Parse then
				// accepts any form that culture recognises.
				CultureInfo ci=new CultureInfo(Thread.CurrentThread.CurrentCulture.LCID);
				if (dateTimeVal != null && dateTimeVal.Length > 0 )
				{
					dtResult=DateTime.Parse(dateTimeVal, ci);
				}
			}	
			catch (Exception)
			{
			}
			return dtResult;
		}

		public static DateTime ParseDateFromUser(string dateTimeVal)
		{
			return ParseDateFromUser(dateTimeVal, DateFormatShortUser);
		}

		public static DateTime ParseDateFromUser(string dateTimeVal, string dateFormatShort)
		{
			DateTime dtResult=frmTransformsn.MINDateTime;
		
			try
			{
				if (dateTimeVal != null && dateTimeVal.Length > 0 )
				{
					dtResult=DateTime.ParseExact(dateTimeVal, dateFormatShort, CultureInfo.InvariantCulture);
				}
			}	
			catch (Exception)
			{
				// Try once more...
				try
				{
					dtResult=DateTime.Parse(dateTimeVal);
				}
				catch (Exception)
				{
				}
			}
			return dtResult;
		}

		public static string DateTimeToInternalString(DateTime dateTimeVal)
		{
			return DateTimeToInternalString(dateTimeVal, DateFormatShortInternal);
		}

		public static string DateTimeToInternalString(DateTime dateTimeVal, string dateFormatShort)
		{
			string strResult=string.Empty;

			// This uses the invariant culture, so separators such as "/" in the format come out
			// the same under every culture. Internal strings therefore round-trip
			// through the invariant parser.
			strResult=dateTimeVal.ToString(dateFormatShort, CultureInfo.InvariantCulture);
			
			return strResult;
		}

		public static string DateTimeToUserString(DateTime dateTimeVal)
		{
			return DateTimeToUserString(dateTimeVal, DateFormatShortUser);
		}
		
		public static string DateTimeToUserString(DateTime dateTimeVal, string dateFormatShort)
		{
			string strResult=string.Empty;

			try
            {
				// The MIN and MAX sentinels mean "no date" and become an empty string.
				if ((dateTimeVal != frmTransformsn.MINDateTime) && (dateTimeVal != frmTransformsn.MAXDateTime))
				{
					// With no provider given, the current culture is used, so a "/" in the format
					// comes out as that culture's date separator, unlike in the internal string.
					strResult=dateTimeVal.ToString(dateFormatShort);
				}
			}
			catch
			{
				// A format error, such as an invalid pattern, also yields an empty string.
				strResult=string.Empty;
			}
			
			return strResult;
		}
    }
}
