// Stand-in for Android.Util (Mono.Android): IAttributeSet (a layout element's XML attributes) and DisplayMetrics.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Util
{
	public interface IAttributeSet
	{
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// A new DisplayMetrics here starts with the host's density, while on Android its fields
		/// stay zero until they are filled in.
		/// </summary>
		public float Density { get; set; } = HostEnvironment.Density;
	}

	/// <summary>The attributes of one layout element, read by the views the inflater builds.</summary>
	internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly XAttribute[] attrs;
		readonly Context context;

		public XmlAttributeSet(XElement e, Context context)
		{
			attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
			this.context = context;
		}

		public string GetAttributeValue(string @namespace, string name) =>
			attrs.FirstOrDefault(a => a.Name.LocalName == name && (@namespace == null || a.Name.NamespaceName == @namespace))?.Value;

		public string Get(string name) => GetAttributeValue(null, name);

		public bool Bool(string name, bool def) => bool.TryParse(Get(name), out var b) ? b : def;

		public int Int(string name, int def) => int.TryParse(Get(name), out var i) ? i : def;

		/// <summary>Resource.Kind.x for "@kind/x" or "@+kind/x"; Android.Resource.Kind.X for "@android:kind/x"; -1 when none.</summary>
		public int Ref(string name)
		{
			var m = Regex.Match(Get(name) ?? "", @"^@\+?(android:)?([a-z]+)/(\w+)$");
			if (!m.Success)
				return -1;
			if (!m.Groups[1].Success)
				return HostEnvironment.ResourceId(m.Groups[2].Value, m.Groups[3].Value);
			var f = typeof(Android.Resource).GetNestedType(m.Groups[2].Value == "anim" ? "Animation" : m.Groups[2].Value, BindingFlags.Public | BindingFlags.IgnoreCase)?
				.GetFields(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(x => string.Equals(x.Name, m.Groups[3].Value.Replace("_", ""), StringComparison.OrdinalIgnoreCase));
			return f == null ? -1 : (int)f.GetValue(null);
		}

		/// <summary>"@string/x" read through the context's resources, or the literal text.</summary>
		public string Text(string name)
		{
			var v = Get(name);
			if (v == null || !v.StartsWith("@string/"))
				return v?.Replace("\\n", "\n").Replace("\\'", "'");
			return context.Resources.GetString(HostEnvironment.ResourceId("String", v.Substring(8)));
		}

		public int Dimension(string name, int def)
		{
			var v = Get(name);
			if (v == null)
				return def;
			if (v == "match_parent" || v == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			if (v == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			var m = Regex.Match(v ?? "", @"^(-?[\d.]+)\s*([a-z]*)$");
			if (!m.Success)
				return def;
			var n = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			// Every unit but px, sp, pt, in and mm included, is scaled by the density alone;
			// Android converts sp by the font scale and pt, in and mm by the screen's dpi.
			return (int)Math.Round(m.Groups[2].Value == "px" ? n : n * HostEnvironment.Density);
		}

		public ViewGroup.MarginLayoutParams LayoutParams()
		{
			return new ViewGroup.MarginLayoutParams(Dimension("layout_width", -2), Dimension("layout_height", -2));
		}
	}
}
