// Stand-in for Unity's Android Java bridge: no Java here, so every call only prints itself
// ("native <class>.<method>(<arguments>)", so that a job ending in a phone's native call can be seen)
// and answers the default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass)) Print("<init>", args);
		}

		public void Call(string methodName, params object[] args) { Print(methodName, args); }

		public T Call<T>(string methodName, params object[] args) { Print(methodName, args); return default(T); }

		public void CallStatic(string methodName, params object[] args) { Print(methodName, args); }

		public T CallStatic<T>(string methodName, params object[] args) { Print(methodName, args); return default(T); }

		public void Dispose() { }

		void Print(string methodName, object[] args)
		{
			string[] texts = Array.ConvertAll(args ?? new object[0], arg => arg is string ? "\"" + arg + "\"" : Convert.ToString(arg, System.Globalization.CultureInfo.InvariantCulture));
			Console.WriteLine("native " + className + "." + methodName + "(" + string.Join(", ", texts) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
