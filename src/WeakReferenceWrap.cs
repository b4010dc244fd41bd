/*
 * Exposes .NET WeakReference to Lua under the name System.WeakReference. Register binds three
 * callable methods and three properties, of which only Target can be set. Every callback reads its
 * arguments from the Lua stack and returns how many results it pushed. The property callbacks take
 * the wrapped WeakReference from stack slot 1, and if it is missing they raise a Lua error whose
 * message depends on what that slot holds.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using LuaInterface;
        
namespace WELVANO
{
	public class WeakReferenceWrap
	{
		public static void Register(IntPtr L)
		{
			// Lua names mapped to the static callbacks below; "New" builds the object.
			ULUABase.LuaMethod[] regs = new ULUABase.LuaMethod[]
			{
				new ULUABase.LuaMethod("GetObjectData", GetObjectData),
				new ULUABase.LuaMethod("New", _CreateWeakReference),
				new ULUABase.LuaMethod("GetClassType", GetClassType),
			};
			
			// Each field pairs a getter with a setter; a null setter makes the property read-only
			// from Lua.
			ULUABase.LuaField[] fields = new ULUABase.LuaField[]
			{
				new ULUABase.LuaField("IsAlive", get_IsAlive, null),
				new ULUABase.LuaField("Target", get_Target, set_Target),
				new ULUABase.LuaField("TrackResurrection", get_TrackResurrection, null),
			};

			// Registers the table with object as the base type.
			ULUABase.LuaScriptMgr.RegisterLib(L, "System.WeakReference", typeof(WeakReference), regs, fields, typeof(object));
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int _CreateWeakReference(IntPtr L)
		{
			// The overload is chosen by argument count. One argument gives a short weak reference.
			// Two arguments pass the second as the trackResurrection flag.
			int count = LuaDLL.lua_gettop(L);

			if (count == 1)
			{
				object arg0 = ULUABase.LuaScriptMgr.GetVarObject(L, 1);
				WeakReference obj = new WeakReference(arg0);
				ULUABase.LuaScriptMgr.PushObject(L, obj);
				return 1;
			}
			else if (count == 2)
			{
				object arg0 = ULUABase.LuaScriptMgr.GetVarObject(L, 1);
				bool arg1 = ULUABase.LuaScriptMgr.GetBoolean(L, 2);
				WeakReference obj = new WeakReference(arg0, arg1);
				ULUABase.LuaScriptMgr.PushObject(L, obj);
				return 1;
			}
			
			// Any other count, such as zero or three, raises a Lua error.
			LuaDLL.luaL_error(L, "invalid arguments to method: WeakReference.New");
			return 0;
		}
		
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int GetClassType(IntPtr L)
		{
			// Pushes the cached WeakReference type held in classType.
			ULUABase.LuaScriptMgr.Push(L, classType);
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int get_IsAlive(IntPtr L)
		{
			WeakReference o = (WeakReference)ULUABase.LuaScriptMgr.GetLuaObject(L, 1);
			
			// A table in slot 1 means the member name was not found on it; any other value means
			// Lua indexed nil.
			if (o == null)
			{
				LuaTypes types = LuaDLL.lua_type(L, 1);

				if (types == LuaTypes.LUA_TTABLE)
				{
					LuaDLL.luaL_error(L, "unknown member name IsAlive");
				}
				else
				{
					LuaDLL.luaL_error(L, "attempt to index IsAlive on a nil value");
				}
			}

			ULUABase.LuaScriptMgr.Push(L, o.IsAlive);
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int get_Target(IntPtr L)
		{
			WeakReference o = (WeakReference)ULUABase.LuaScriptMgr.GetLuaObject(L, 1);
			
			if (o == null)
			{
				LuaTypes types = LuaDLL.lua_type(L, 1);

				if (types == LuaTypes.LUA_TTABLE)
				{
					LuaDLL.luaL_error(L, "unknown member name Target");
				}
				else
				{
					LuaDLL.luaL_error(L, "attempt to index Target on a nil value");
				}
			}

			// The target is pushed as a variant, so a collected target comes back as nil.
			ULUABase.LuaScriptMgr.PushVarObject(L, o.Target);
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int get_TrackResurrection(IntPtr L)
		{
			WeakReference o = (WeakReference)ULUABase.LuaScriptMgr.GetLuaObject(L, 1);
			
			if (o == null)
			{
				LuaTypes types = LuaDLL.lua_type(L, 1);

				if (types == LuaTypes.LUA_TTABLE)
				{
					LuaDLL.luaL_error(L, "unknown member name TrackResurrection");
				}
				else
				{
					LuaDLL.luaL_error(L, "attempt to index TrackResurrection on a nil value");
				}
			}

			ULUABase.LuaScriptMgr.Push(L, o.TrackResurrection);
			return 1;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int set_Target(IntPtr L)
		{
			WeakReference o = (WeakReference)ULUABase.LuaScriptMgr.GetLuaObject(L, 1);
			
			if (o == null)
			{
				LuaTypes types = LuaDLL.lua_type(L, 1);

				if (types == LuaTypes.LUA_TTABLE)
				{
					LuaDLL.luaL_error(L, "unknown member name Target");
				}
				else
				{
					LuaDLL.luaL_error(L, "attempt to index Target on a nil value");
				}
			}

			// The new value is read from slot 3, and slot 2 is not read.
			o.Target = ULUABase.LuaScriptMgr.GetVarObject(L, 3);
			return 0;
		}
		
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		static int GetObjectData(IntPtr L)
		{
			// Expects exactly three arguments: self, a SerializationInfo and a StreamingContext.
			ULUABase.LuaScriptMgr.CheckArgsCount(L, 3);
			WeakReference obj = (WeakReference)ULUABase.LuaScriptMgr.GetNetObjectSelf(L, 1, "WeakReference");
			SerializationInfo arg0 = (SerializationInfo)ULUABase.LuaScriptMgr.GetNetObject(L, 2, typeof(SerializationInfo));
			StreamingContext arg1 = (StreamingContext)ULUABase.LuaScriptMgr.GetNetObject(L, 3, typeof(StreamingContext));
			obj.GetObjectData(arg0,arg1);
			return 0;
		}
		
		static Type classType = typeof(WeakReference);
	}
}
