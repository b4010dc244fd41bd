/*
 * Each test gets a fresh Lua state with both wraps registered, then runs Lua chunks and checks the
 * results from C#. Console output is captured in a StringWriter, so the "device:" lines that the
 * UnityEngine bridge prints can be asserted on. Run reports a chunk's error message, and Global
 * maps a Lua global back to the C# object behind it. Values the device returns are taken from
 * environment variables set before the chunk runs.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using KeraLua;
using ULUABase;
using WELVANO;
using Xunit;

// Each test runs Lua through both wraps, registered as the game registers them.
public class WrapTests : IDisposable
{
	readonly Lua lua = new Lua();
	readonly StringWriter device = new StringWriter();

	public WrapTests()
	{
		WELVANO_NativeProxyWrap.Register(lua.Handle);
		WeakReferenceWrap.Register(lua.Handle);
		// Redirecting output lets tests read the "device: Method(args)" lines that
		// AndroidJavaObject.Call writes.
		Console.SetOut(device);
	}

	public void Dispose()
	{
		lua.Dispose();
	}

	// The Lua error message, or null when the chunk ran through.
	string Run(string chunk)
	{
		// DoString returns true on error, and the message is then on top of the stack.
		return lua.DoString(chunk) ? lua.ToString(-1) : null;
	}

	object Global(string name)
	{
		lua.GetGlobal(name);
		// Only userdata made by PushObject map back to an object; any other value gives null.
		return LuaScriptMgr.GetLuaObject(lua.Handle, -1);
	}

	[Fact]
	public void DeviceAnswersComeBackAsLuaValues()
	{
		// The bridge parses these with the invariant culture, so "0.8" becomes the double 0.8 and
		// "3" becomes a long, which PushVarObject pushes as a Lua integer.
		Environment.SetEnvironmentVariable("DoGetBattery", "0.8");
		Environment.SetEnvironmentVariable("DoGetWifi", "3");
		Environment.SetEnvironmentVariable("IsImageTrackingSupported", "true");
		Environment.SetEnvironmentVariable("GetLuaType", "luajit");

		Assert.Null(Run(@"local p = WELVANO.NativeProxy
			assert(p.DoGetBattery() == 0.8)
			assert(math.type(p.DoGetWifi()) == 'integer' and p.DoGetWifi() == 3)
			assert(p.IsImageTrackingSupported() == true)
			assert(p.GetLuaType() == 'luajit')"));
	}

	[Fact]
	public void ImageCallsReachTheDevice()
	{
		Assert.Null(Run("WELVANO.NativeProxy.Imagecall() WELVANO.NativeProxy.DoTakeImage('a.png')"));

		Assert.Contains("device: Imagecall()", device.ToString());
		Assert.Contains("device: DoTakeImage(a.png)", device.ToString());
	}

	[Fact]
	public void NewGivesAProxyAndTakesNoArguments()
	{
		Assert.Null(Run("proxy = WELVANO.NativeProxy.New()"));
		Assert.IsType<NativeProxy>(Global("proxy"));

		Assert.Equal("invalid arguments to method: WELVANO.NativeProxy.New", Run("WELVANO.NativeProxy.New(1)"));
	}

	[Fact]
	public void GetClassTypeGivesTheType()
	{
		Assert.Null(Run("a = WELVANO.NativeProxy.GetClassType() b = System.WeakReference.GetClassType()"));

		Assert.Equal(typeof(NativeProxy), Global("a"));
		Assert.Equal(typeof(WeakReference), Global("b"));
	}

	[Fact]
	public void WeakReferenceFieldsReadAndSet()
	{
		Assert.Null(Run(@"local obj, other = WELVANO.NativeProxy.New(), WELVANO.NativeProxy.New()
			local ref = System.WeakReference.New(obj)
			assert(ref.IsAlive and ref.Target == obj and ref.TrackResurrection == false)
			assert(System.WeakReference.New(obj, true).TrackResurrection)
			ref.Target = other
			assert(ref.Target == other)"));
	}

	[Fact]
	public void WeakReferenceRaisesTheWrapsErrors()
	{
		Assert.Equal("invalid arguments to method: WeakReference.New", Run("System.WeakReference.New()"));
		Assert.Equal("unknown member name IsAlive", Run("return System.WeakReference.IsAlive"));
		// Contains rather than Equal, because __newindex raises at level 2, so Lua puts the chunk
		// position in front of the message.
		Assert.Contains("IsAlive can not be set", Run("System.WeakReference.New(1).IsAlive = false"));
	}

	[Fact]
	public void TargetGoesOnceCollected()
	{
		// collectgarbage runs __gc, which drops the proxy from LuaScriptMgr's map; after that the
		// WeakReference is the only C# reference left, so GC.Collect can clear it.
		Assert.Null(Run("ref = System.WeakReference.New(WELVANO.NativeProxy.New()) collectgarbage()"));
		GC.Collect();
		GC.WaitForPendingFinalizers();

		Assert.Null(Run("assert(not ref.IsAlive and ref.Target == nil)"));
	}

	[Fact]
	public void GetObjectDataFillsTheInfo()
	{
		SerializationInfo info = new SerializationInfo(typeof(WeakReference), new FormatterConverter());
		// SerializationInfo has no registered metatable, so PushObject walks up its base types and
		// falls back to the metatable for object.
		LuaScriptMgr.PushObject(lua.Handle, info);
		lua.SetGlobal("info");
		LuaScriptMgr.PushObject(lua.Handle, new StreamingContext());
		lua.SetGlobal("context");

		Assert.Null(Run("obj = WELVANO.NativeProxy.New() ref = System.WeakReference.New(obj, true) ref:GetObjectData(info, context)"));
		Assert.Same(Global("obj"), info.GetValue("TrackedObject", typeof(object)));
		Assert.True(info.GetBoolean("TrackResurrection"));

		Assert.Equal("SerializationInfo expected at argument 2", Run("ref:GetObjectData(context, context)"));
		// A dot call passes obj as self, so the type check fails on argument 1.
		Assert.Equal("WeakReference expected at argument 1", Run("ref.GetObjectData(obj, info, context)"));
	}

	[Fact]
	public void WrongArgumentsRaiseAndTheStateGoesOn()
	{
		Assert.Equal("invalid arguments: 0 expected, 1 given", Run("WELVANO.NativeProxy.Imagecall(1)"));
		Assert.Equal("string expected at argument 1", Run("WELVANO.NativeProxy.DoTakeImage({})"));

		// GetLuaString accepts numbers, so 7 reaches the device as "7".
		Assert.Null(Run("WELVANO.NativeProxy.DoTakeImage(7)"));
		Assert.Contains("device: DoTakeImage(7)", device.ToString());
	}
}
