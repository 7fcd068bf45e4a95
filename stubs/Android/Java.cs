// Stand-in for Java.Lang, Java.IO, Java.Util.Regex and Android.Runtime as Xamarin binds them: plain C# objects.
using System;
using System.Text.RegularExpressions;

namespace Java.Lang
{
	public interface ICharSequence
	{
	}

	public class Object : IDisposable
	{
		public Object()
		{
		}

		/// <summary>
		/// The handle and ownership are ignored, and no Java peer is made.
		/// </summary>
		public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string value)
		{
			return new Boxed(value);
		}

		public static implicit operator Object(int value)
		{
			return new Boxed(value);
		}

		public static explicit operator int(Object value)
		{
			return (int)((Boxed)value).Value;
		}
	}

	/// <summary>A .NET value carried as a Java object.</summary>
	public class Boxed : Object, ICharSequence
	{
		public readonly object Value;

		public Boxed(object value)
		{
			Value = value;
		}

		public override string ToString()
		{
			return Value?.ToString();
		}
	}

	public class Boolean : Object
	{
		public readonly bool Value;

		Boolean(bool value)
		{
			Value = value;
		}

		public static Boolean False { get; } = new Boolean(false);
	}

	public class Class : Object
	{
		public Type Type { get; private set; }

		public static Class FromType(Type type)
		{
			return new Class { Type = type };
		}
	}

	public class Exception : System.Exception
	{
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public override string ToString()
		{
			return Path;
		}

		public static File CreateTempFile(string prefix, string suffix, File directory)
		{
			System.IO.Directory.CreateDirectory(directory.Path);
			var path = System.IO.Path.Combine(directory.Path, prefix + Guid.NewGuid().ToString("N").Substring(0, 12) + suffix);
			System.IO.File.WriteAllBytes(path, new byte[0]);
			return new File(path);
		}
	}
}

namespace Java.Util.Regex
{
	public class Pattern : Java.Lang.Object
	{
		readonly System.Text.RegularExpressions.Regex mRegex;

		public Pattern(string pattern)
		{
			mRegex = new System.Text.RegularExpressions.Regex("^(?:" + pattern + ")$");
		}

		public Matcher Matcher(string input)
		{
			// A null input counts as an empty string here, whereas Java throws a
			// NullPointerException.
			return new Matcher(mRegex.IsMatch(input ?? ""));
		}
	}

	public class Matcher : Java.Lang.Object
	{
		readonly bool mMatches;

		internal Matcher(bool matches)
		{
			mMatches = matches;
		}

		public bool Matches()
		{
			return mMatches;
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute
	{
	}
}

// Namespaces the app imports and takes nothing from.
namespace Android.Animation { class Placeholder { } }
namespace Android.Support.Design.Circularreveal.Coordinatorlayout { class Placeholder { } }
namespace Android.Support.V7.Widget { class Placeholder { } }
namespace Android.Text.Style { class Placeholder { } }
