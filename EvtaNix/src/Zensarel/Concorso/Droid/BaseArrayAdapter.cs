/*
 * Generic ArrayAdapter that passes -1 as its item layout resource id.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.Content;
using Android.Views;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class BaseArrayAdapter<T> : ArrayAdapter<T>
	{
		List<View> Views;

		public BaseArrayAdapter (Context context):base(context, -1)
		{

		}
	}
}
