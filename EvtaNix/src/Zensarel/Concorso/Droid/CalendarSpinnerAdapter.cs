/*
 * Only holds an enum naming the three date parts: day, month and year.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class CalendarSpinnerAdapter 
	{
		public enum Type {
            Day,
			Month,
			Year
		};
	}
}
