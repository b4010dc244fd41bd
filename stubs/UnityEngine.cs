// Stand-in for the Unity engine and the Android device behind it: only the Java bridge that
// NativeProxy calls. Each call prints what the device is asked; a call that returns a value
// answers from the environment variable named after the method.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public void Call(string methodName, params object[] args)
		{
			Console.WriteLine("device: " + methodName + "(" + string.Join(", ", args) + ")");
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Call(methodName, args);
			string answer = Environment.GetEnvironmentVariable(methodName);

			// A device without an answer gives the type's default.
			return answer == null ? default(T) : (T)Convert.ChangeType(answer, typeof(T), CultureInfo.InvariantCulture);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}

		public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
		{
			return new T();
		}
	}
}
