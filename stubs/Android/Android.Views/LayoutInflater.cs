// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds views from Resources/layout/NAME.xml (or .axml), one per tag.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		protected LayoutInflater(Context context) { Context = context; }

		public Context Context { get; }

		/// <summary>
		/// Each call builds a new inflater, while Android's From returns the inflater the context
		/// supplies as a system service.
		/// </summary>
		public static LayoutInflater From(Context context) => new LayoutInflater(context);
		public static LayoutInflater FromContext(Context context) => From(context);

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var doc = XDocument.Load(LayoutFile(resource));
			var top = doc.Root;
			if (top.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot)
					throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				AddChildren(top, root);
				return root;
			}
			var view = Create(top, root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		static string LayoutFile(int resource)
		{
			var name = HostEnvironment.ResourceName(resource);
			var dir = HostEnvironment.AppFile("Resources/layout");
			var file = name == null || !Directory.Exists(dir) ? null : Directory.GetFiles(dir).FirstOrDefault(f =>
				string.Equals(Path.GetFileNameWithoutExtension(f), name.Value.Name, StringComparison.OrdinalIgnoreCase) &&
				(f.EndsWith(".xml") || f.EndsWith(".axml")));
			return file ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + " is not a layout");
		}

		View Create(XElement e, ViewGroup parent)
		{
			var attrs = new XmlAttributeSet(e, Context);
			View view;
			if (e.Name.LocalName == "include")
			{
				// An included layout whose root is merge throws here, because it is inflated
				// without attaching; Android adds the merge's children to the parent instead.
				view = Inflate(attrs.Ref("layout"), parent, false);
				if (attrs.Get("id") != null)
					view.Id = attrs.Ref("id");
			}
			else
			{
				var type = Find(e.Name.LocalName) ?? throw new InflateException("Error inflating class " + e.Name.LocalName);
				var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
				view = (View)(ctor != null ? ctor.Invoke(new object[] { Context, attrs }) : Activator.CreateInstance(type, Context));
				if (ctor == null)
					view.Read(attrs);
				if (view is ViewGroup g)
					AddChildren(e, g);
			}
			if (e.Name.LocalName != "include" || attrs.Get("layout_width") != null)
				view.LayoutParameters = attrs.LayoutParams();
			if (e.Elements().Any(c => c.Name.LocalName == "requestFocus"))
				view.RequestFocus();
			return view;
		}

		void AddChildren(XElement e, ViewGroup group)
		{
			foreach (var c in e.Elements().Where(c => c.Name.LocalName != "requestFocus"))
				group.AddView(Create(c, group));
		}

		/// <summary>A short name is looked up in Android.Widget, Android.Views, Android.Webkit; a dotted one by full name, ignoring case.</summary>
		static Type Find(string tag)
		{
			lock (types)
			{
				if (types.TryGetValue(tag, out var t))
					return t;
				var assemblies = new List<Assembly> { typeof(View).Assembly };
				var app = HostEnvironment.AppAssembly;
				if (app != null)
					assemblies.AddRange(app.GetReferencedAssemblies().Select(Assembly.Load).Append(app)
						.Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")));
				var names = tag.Contains('.') ? new[] { tag } : new[] { "Android.Widget." + tag, "Android.Views." + tag, "Android.Webkit." + tag };
				// Names are matched ignoring case here, so a tag whose case Android would reject
				// still inflates.
				t = assemblies.SelectMany(a => a.GetTypes())
					.FirstOrDefault(x => typeof(View).IsAssignableFrom(x) && names.Contains(x.FullName, StringComparer.OrdinalIgnoreCase));
				if (t != null)
					types[tag] = t;
				return t;
			}
		}
	}

	public class InflateException : Java.Lang.Exception
	{
		public InflateException(string message) : base(message) { }
	}
}
