using UnityEngine;

namespace WELVANO
{
	/// <summary>
	/// Hands each call on, under its own name, to the game's Android activity through Unity's
	/// Java bridge.
	/// </summary>
	public class NativeProxy
	{
		static AndroidJavaObject Activity
		{
			get { return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"); }
		}

		public static void Imagecall()
		{
			Activity.Call("Imagecall");
		}

		public static bool IsImageTrackingSupported()
		{
			return Activity.Call<bool>("IsImageTrackingSupported");
		}

		public static void DoTakeImage(string path)
		{
			Activity.Call("DoTakeImage", path);
		}

		public static double DoGetBattery()
		{
			return Activity.Call<double>("DoGetBattery");
		}

		public static long DoGetWifi()
		{
			return Activity.Call<long>("DoGetWifi");
		}

		public static string GetLuaType()
		{
			return Activity.Call<string>("GetLuaType");
		}
	}
}
