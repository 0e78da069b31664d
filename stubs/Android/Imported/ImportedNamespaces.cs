// Stand-in for namespaces of Mono.Android and the support library that the app only imports: one real type each (empty) so that `using` compiles.
namespace Android.Accounts
{
	public class AccountManager : Java.Lang.Object { }
}

namespace Android.Animation
{
	public abstract class Animator : Java.Lang.Object { }
}

namespace Android.Pdf
{
	public sealed class PdfRenderer : Java.Lang.Object { }
}

namespace Android.Provider
{
	public sealed class MediaStore : Java.Lang.Object { }
}

namespace Android.Renderscripts
{
	public class RenderScript : Java.Lang.Object { }
}

namespace Android.Support.V4.Content
{
	public class ContextCompat : Java.Lang.Object { }
}

namespace Java.Interop
{
	public static class JavaObjectExtensions { }
}

namespace Java.Text
{
	public class SimpleDateFormat : Java.Lang.Object { }
}
