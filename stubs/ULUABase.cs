// Stand-in for ulua's script manager: only the members the wraps call, on KeraLua (Lua 5.4).
// A C# object reaches Lua as a userdata with the metatable of its nearest registered type.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using KeraLua;
using LuaInterface;

namespace ULUABase
{
	public class LuaMethod
	{
		public string name;
		public LuaCSFunction func;

		public LuaMethod(string name, LuaCSFunction func)
		{
			this.name = name;
			this.func = func;
		}
	}

	public class LuaField
	{
		public string name;
		public LuaCSFunction getter;
		public LuaCSFunction setter;

		public LuaField(string name, LuaCSFunction getter, LuaCSFunction setter)
		{
			this.name = name;
			this.getter = getter;
			this.setter = setter;
		}
	}

	public static class LuaScriptMgr
	{
		// Makes the nested class table and fills the type's metatable. Each C# function answers
		// true and its results, or false and a message that guard raises once C# has returned.
		const string registerScript = @"
local name, regs, fields, mt = ...
local function check(ok, ...)
	if not ok then error((...), 0) end
	return ...
end
local function guard(f)
	return function(...) return check(f(...)) end
end
local lib = _G
for part in name:gmatch('[^.]+') do
	local t = rawget(lib, part) or {}
	rawset(lib, part, t)
	lib = t
end
for k, f in pairs(regs) do rawset(lib, k, guard(f)) end
for k, f in pairs(fields) do fields[k] = { guard(f[1]), f[2] and guard(f[2]) } end
mt.__index = function(o, k)
	local f = fields[k]
	if f then return f[1](o, k) end
	return rawget(lib, k)
end
mt.__newindex = function(o, k, v)
	local f = fields[k]
	if not (f and f[2]) then error('field or property ' .. tostring(k) .. ' can not be set', 2) end
	f[2](o, k, v)
end
setmetatable(lib, mt)";

		// The objects behind the userdata that Lua holds, by block address, until their __gc.
		static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
		static readonly ConditionalWeakTable<object, object> ids = new ConditionalWeakTable<object, object>();
		static long lastId;

		// Lua calls these, so they must outlive it.
		static readonly List<LuaFunction> functions = new List<LuaFunction>();
		static readonly LuaFunction collect = Collect;

		public static void RegisterLib(IntPtr L, string libName, Type t, LuaMethod[] regs, LuaField[] fields, Type baseType)
		{
			Lua lua = Lua.FromIntPtr(L);
			lua.LoadString(registerScript);
			lua.PushString(libName);
			lua.NewTable();

			foreach (LuaMethod reg in regs)
			{
				PushFunction(lua, reg.func);
				lua.SetField(-2, reg.name);
			}

			lua.NewTable();

			foreach (LuaField field in fields)
			{
				lua.NewTable();
				PushFunction(lua, field.getter);
				lua.RawSetInteger(-2, 1);

				if (field.setter != null)
				{
					PushFunction(lua, field.setter);
					lua.RawSetInteger(-2, 2);
				}

				lua.SetField(-2, field.name);
			}

			PushMetaTable(lua, t);
			lua.Call(4, 0);
		}

		public static void PushObject(IntPtr L, object o)
		{
			Lua lua = Lua.FromIntPtr(L);

			if (o == null)
			{
				lua.PushNil();
				return;
			}

			// One Lua value for each object in a state, kept in a table with weak values.
			if (!lua.GetSubTable((int)LuaRegistry.Index, "ULUABase.objects"))
			{
				lua.NewTable();
				lua.PushString("v");
				lua.SetField(-2, "__mode");
				lua.SetMetaTable(-2);
			}

			long id = (long)ids.GetValue(o, key => ++lastId);

			if (lua.RawGetInteger(-1, id) == LuaType.Nil)
			{
				lua.Pop(1);
				objects[lua.NewUserData(0)] = o;
				Type t = o.GetType();

				while (t != typeof(object) && lua.GetMetaTable(t.FullName) == LuaType.Nil)
				{
					lua.Pop(1);
					t = t.BaseType;
				}

				if (t == typeof(object))
				{
					PushMetaTable(lua, t);
				}

				lua.SetMetaTable(-2);
				lua.PushCopy(-1);
				lua.RawSetInteger(-3, id);
			}

			lua.Remove(-2);
		}

		public static void Push(IntPtr L, object o)
		{
			PushVarObject(L, o);
		}

		public static void PushVarObject(IntPtr L, object o)
		{
			Lua lua = Lua.FromIntPtr(L);

			switch (o)
			{
				case string s:
					lua.PushString(s);
					break;
				case bool b:
					lua.PushBoolean(b);
					break;
				case long n:
					lua.PushInteger(n);
					break;
				case double d:
					lua.PushNumber(d);
					break;
				default:
					PushObject(L, o);
					break;
			}
		}

		public static object GetVarObject(IntPtr L, int index)
		{
			Lua lua = Lua.FromIntPtr(L);

			switch (lua.Type(index))
			{
				case LuaType.Boolean:
					return lua.ToBoolean(index);
				case LuaType.Number:
					return lua.ToNumber(index);
				case LuaType.String:
					return lua.ToString(index, false);
				default:
					return GetLuaObject(L, index);
			}
		}

		public static object GetLuaObject(IntPtr L, int index)
		{
			object o;
			objects.TryGetValue(Lua.FromIntPtr(L).ToUserData(index), out o);
			return o;
		}

		public static object GetNetObjectSelf(IntPtr L, int index, string typeName)
		{
			object o = GetLuaObject(L, index);

			for (Type t = o?.GetType(); t != null; t = t.BaseType)
			{
				if (t.Name == typeName)
				{
					return o;
				}
			}

			throw new LuaException(typeName + " expected at argument " + index);
		}

		public static object GetNetObject(IntPtr L, int index, Type t)
		{
			object o = GetLuaObject(L, index);

			if (!t.IsInstanceOfType(o))
			{
				throw new LuaException(t.Name + " expected at argument " + index);
			}

			return o;
		}

		public static string GetLuaString(IntPtr L, int index)
		{
			Lua lua = Lua.FromIntPtr(L);

			// A number converts, as Lua's own string functions take it.
			if (!lua.IsStringOrNumber(index))
			{
				throw new LuaException("string expected at argument " + index);
			}

			return lua.ToString(index, false);
		}

		public static bool GetBoolean(IntPtr L, int index)
		{
			return Lua.FromIntPtr(L).ToBoolean(index);
		}

		public static void CheckArgsCount(IntPtr L, int count)
		{
			int given = Lua.FromIntPtr(L).GetTop();

			if (given != count)
			{
				throw new LuaException("invalid arguments: " + count + " expected, " + given + " given");
			}
		}

		// Pushes the metatable of type t, made on first use with a __gc that lets the object go.
		static void PushMetaTable(Lua lua, Type t)
		{
			if (lua.NewMetaTable(t.FullName))
			{
				lua.PushCFunction(collect);
				lua.SetField(-2, "__gc");
			}
		}

		// Wraps a C# function so that what it throws comes back to Lua as false and the message.
		static void PushFunction(Lua lua, LuaCSFunction func)
		{
			LuaFunction guarded = L =>
			{
				Lua state = Lua.FromIntPtr(L);

				try
				{
					int count = func(L);
					state.PushBoolean(true);
					state.Insert(-count - 1);
					return count + 1;
				}
				catch (Exception e)
				{
					state.PushBoolean(false);
					state.PushString(e.Message);
					return 2;
				}
			};

			functions.Add(guarded);
			lua.PushCFunction(guarded);
		}

		static int Collect(IntPtr L)
		{
			objects.Remove(Lua.FromIntPtr(L).ToUserData(1));
			return 0;
		}
	}
}
