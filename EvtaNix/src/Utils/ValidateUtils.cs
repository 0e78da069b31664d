using System;
using System.Globalization;

namespace EvtaNix.Utils
{
	/// <summary>
	/// A date read from text; null stands for text that does not parse.
	/// </summary>
	public class TDateTime
	{
		public DateTime dateTime { get; private set; }

		public TDateTime(DateTime dateTime)
		{
			this.dateTime = dateTime;
		}
	}

	/// <summary>
	/// Field checks and the date forms: dd/MM/yyyy on the device, yyyy-MM-dd for the server.
	/// </summary>
	public static class ValidateUtils
	{
		public static bool isValidLogin(string email, string password)
		{
			return !string.IsNullOrWhiteSpace(email) && !string.IsNullOrEmpty(password);
		}

		public static bool isValidInteger(string value)
		{
			int n;
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
		}

		public static bool isLeapYear(int year)
		{
			return DateTime.IsLeapYear(year);
		}

		/// <summary>
		/// Null when value is empty or matches none of the formats.
		/// </summary>
		public static TDateTime TDateTimeFromString(string value, params string[] formats)
		{
			DateTime date;
			if (string.IsNullOrEmpty(value) || !DateTime.TryParseExact(value.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return null;
			return new TDateTime(date);
		}

		/// <summary>
		/// Day, month and year joined by separator, e.g. 22/02/2017, or 22.02.17 without the full
		/// year; withTime adds " HH:mm".
		/// </summary>
		public static string DateToString(DateTime date, char separator = '/', bool fullYear = true, bool withTime = false)
		{
			var s = "'" + separator + "'";
			return date.ToString("dd" + s + "MM" + s + (fullYear ? "yyyy" : "yy") + (withTime ? " HH:mm" : ""), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// From unpadded parts, e.g. "5", "3", "1990" gives 05/03/1990.
		/// </summary>
		public static string CreateDateString(string day, string month, string year)
		{
			return day.PadLeft(2, '0') + "/" + month.PadLeft(2, '0') + "/" + year;
		}

		public static string CreateDateStringForServer(DateTime date)
		{
			return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// From the dd/MM/yyyy text of a form field; text in another form is passed on as it is.
		/// </summary>
		public static string CreateDateStringForServer(string date)
		{
			var tdt = TDateTimeFromString(date, "dd/MM/yyyy");
			return tdt == null ? date : CreateDateStringForServer(tdt.dateTime);
		}

		/// <summary>
		/// True from the 18th birthday on.
		/// </summary>
		public static bool AdultWithBirthDay(DateTime birthDay)
		{
			return birthDay.Date.AddYears(18) <= DateTime.Today;
		}
	}
}
