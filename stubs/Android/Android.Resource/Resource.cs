// Stand-in for Android.Resource (Mono.Android): the framework resource ids the app names, with Android's values.
namespace Android
{
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
			public const int List = 16908298;
		}

		public sealed class Animation
		{
			public const int SlideInLeft = 17432578;
			public const int SlideOutRight = 17432579;
		}
	}
}
