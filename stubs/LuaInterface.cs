// Stand-in for ulua's LuaInterface: only the members the wraps call, handed on to KeraLua (Lua 5.4).
using System;
using KeraLua;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr L);

	// Lua's own type numbers.
	public enum LuaTypes
	{
		LUA_TNONE = -1,
		LUA_TNIL,
		LUA_TBOOLEAN,
		LUA_TLIGHTUSERDATA,
		LUA_TNUMBER,
		LUA_TSTRING,
		LUA_TTABLE,
		LUA_TFUNCTION,
		LUA_TUSERDATA,
		LUA_TTHREAD,
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}

	/// <summary>
	/// A Lua error raised from C#. RegisterLib's wrapper raises it in Lua once the C# frames have
	/// returned, as Lua's own error would longjmp over them, which .NET does not survive on Linux.
	/// </summary>
	public class LuaException : Exception
	{
		public LuaException(string message) : base(message)
		{
		}
	}

	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr L)
		{
			return Lua.FromIntPtr(L).GetTop();
		}

		public static LuaTypes lua_type(IntPtr L, int index)
		{
			return (LuaTypes)Lua.FromIntPtr(L).Type(index);
		}

		public static int luaL_error(IntPtr L, string message)
		{
			throw new LuaException(message);
		}
	}
}
