/*
 * Helper object for XSLT stylesheets. It offers a running counter, date formatting with week and
 * weekday tokens, fixed-width padding, and splitting of a string into fixed-size item nodes. The
 * counter belongs to the instance, so it carries across calls on the same object.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace Selletec.ErpLink.FileExport
{
	public class CommonExtension
	{
		private int _index = INDEX_DEFAULT_VALUE;
		private const int INDEX_DEFAULT_VALUE = 1;

		public int GetIndex()
		{
			return _index;
		}

		public int GetIncreasedIndex()
		{
			// Post-increment, so a fresh instance returns 1, 2, 3 on successive calls.
			return _index++;
		}

		public int ClearIndex()
		{
			return _index = INDEX_DEFAULT_VALUE;
		}

		public string FormatDate(string value, string format)
		{
			var d = DateTime.Parse(value);
			// Weeks start on Monday, and week 1 is the one that contains January 1.
			var week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
			var day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(d);
			var dayNumber = day == DayOfWeek.Sunday ? 7 : (int) day;

			// Tokens are replaced before formatting: for a Wednesday in week 3, yyyy-{WW}-{D}
			// becomes yyyy-03-3 before the year is filled in.
			format = format
				.Replace("{WW}", string.Format("{0:00}", week))
				.Replace("{D}", string.Format("{0}", dayNumber));

			return d.ToString(format, CultureInfo.InvariantCulture);
		}

		public string PadRight(string value, int totalWidth)
		{
			return PadRight(value, totalWidth, true);
		}

		public string PadRight(string value, int totalWidth, bool failMaxLengthExceeded)
		{
			// Null or whitespace values become empty, so the result is totalWidth spaces.
			string s = string.IsNullOrWhiteSpace(value) ? string.Empty : value;

			// Over-long values throw by default; with the flag false they are cut to totalWidth.
			if (s.Length > totalWidth)
			{
				if (failMaxLengthExceeded)
					throw new InvalidOperationException(string.Format("Value length of '{0}' exceeded max length {1}.", s, totalWidth));

				return s.Substring(0, Math.Min(s.Length, totalWidth));
			}

			return s.PadRight(totalWidth);
		}

		public XPathNodeIterator Split(string value, int tokenSize)
		{
			var doc = new XmlDocument();
			var root = doc.CreateElement("root");
			doc.AppendChild(doc.CreateElement("root"));

			using (var writer = root.CreateNavigator().AppendChild())
			{
				for (int start = 0; start < value.Length; start += tokenSize)
				{
					writer.WriteElementString("item", value.Substring(start, Math.Min(tokenSize, value.Length - start)));
				}
			}

			return root.CreateNavigator().Select("item");
		}
	}
}
