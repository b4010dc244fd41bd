/*
 * Makes NativeProxy's static calls usable from Lua scripts. Each wrapper reads its arguments from
 * the Lua stack at L, calls NativeProxy, pushes any result and returns how many values it pushed,
 * which is how many results Lua receives. Register must run on a Lua state before scripts can call
 * these names. The only shared state is classType, which GetClassType reads.
 */
using System;
using UnityEngine;

namespace WELVANO
{
    public class WELVANO_NativeProxyWrap
    {
        public static void Register(IntPtr L)
        {
            // Each string is the name Lua scripts use; "New" is bound to the constructor wrapper
            // rather than to a method of that name.
            ULUABase.LuaMethod[] regs = new ULUABase.LuaMethod[]
            {
                new ULUABase.LuaMethod("Imagecall", new LuaInterface.LuaCSFunction(Imagecall)),
                new ULUABase.LuaMethod("IsImageTrackingSupported", new LuaInterface.LuaCSFunction(IsImageTrackingSupported)),
                new ULUABase.LuaMethod("DoTakeImage", new LuaInterface.LuaCSFunction(DoTakeImage)),
                new ULUABase.LuaMethod("DoGetBattery", new LuaInterface.LuaCSFunction(DoGetBattery)),
                new ULUABase.LuaMethod("DoGetWifi", new LuaInterface.LuaCSFunction(DoGetWifi)),
                new ULUABase.LuaMethod("GetLuaType", new LuaInterface.LuaCSFunction(GetLuaType)),
				new ULUABase.LuaMethod("New", new LuaInterface.LuaCSFunction(_CreateWELVANO_NativeProxy)),
				new ULUABase.LuaMethod("GetClassType", new LuaInterface.LuaCSFunction(GetClassType)),
			};

			// The array is empty, so no fields or properties are exposed to Lua, only the methods
			// in regs.
			ULUABase.LuaField[] fields = new ULUABase.LuaField[]
			{
			};

			// Registers the methods as the Lua table "WELVANO.NativeProxy" bound to NativeProxy
			// with object as its base type; the names in regs are what scripts call.
			ULUABase.LuaScriptMgr.RegisterLib(L, "WELVANO.NativeProxy", typeof(WELVANO.NativeProxy), regs, fields, typeof(object));
		}

		[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		static int _CreateWELVANO_NativeProxy(IntPtr L)
		{
			// lua_gettop gives the number of arguments passed. New() has a count of 0 and returns
			// one new object, while New(5) has a count of 1 and falls through to the error.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				WELVANO.NativeProxy obj = new WELVANO.NativeProxy();
				ULUABase.LuaScriptMgr.PushObject(L, obj);
				return 1;
			}

			// The error is raised in the calling script; the return 0 only satisfies the int
			// signature.
			LuaInterface.LuaDLL.luaL_error(L, "invalid arguments to method: WELVANO.NativeProxy.New");
			return 0;
		}

		[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
		static int GetClassType(IntPtr L)
		{
			ULUABase.LuaScriptMgr.Push(L, classType);
			return 1;
		}

        [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        static int Imagecall(IntPtr L)
        {
            // Exactly zero arguments are required; returning 0 tells Lua this call yields no
            // values.
            ULUABase.LuaScriptMgr.CheckArgsCount(L, 0);
            WELVANO.NativeProxy.Imagecall();
            return 0;
        }

        [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        static int IsImageTrackingSupported(IntPtr L)
        {
            ULUABase.LuaScriptMgr.CheckArgsCount(L, 0);
            bool o = WELVANO.NativeProxy.IsImageTrackingSupported();
            ULUABase.LuaScriptMgr.Push(L, o);
            return 1;
        }

        [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        static int DoTakeImage(IntPtr L)
        {
            ULUABase.LuaScriptMgr.CheckArgsCount(L, 1);
            // Index 1 is the first Lua argument, the only one CheckArgsCount allows here.
            string arg0 = ULUABase.LuaScriptMgr.GetLuaString(L, 1);
            WELVANO.NativeProxy.DoTakeImage(arg0);
            return 0;
        }

        [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        static int DoGetBattery(IntPtr L)
        {
            ULUABase.LuaScriptMgr.CheckArgsCount(L, 0);
            double o = WELVANO.NativeProxy.DoGetBattery();
            ULUABase.LuaScriptMgr.Push(L, o);
            return 1;
        }

        [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        static int DoGetWifi(IntPtr L)
        {
            ULUABase.LuaScriptMgr.CheckArgsCount(L, 0);
            long o = WELVANO.NativeProxy.DoGetWifi();
            ULUABase.LuaScriptMgr.Push(L, o);
            return 1;
        }

        [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
        static int GetLuaType(IntPtr L)
        {
            ULUABase.LuaScriptMgr.CheckArgsCount(L, 0);
            string o = WELVANO.NativeProxy.GetLuaType();
            ULUABase.LuaScriptMgr.Push(L, o);
            return 1;
        }

        /// <summary>
        /// GetClassType pushes this Type object itself, not a NativeProxy instance.
        /// </summary>
        static Type classType = typeof(WELVANO.NativeProxy);
    }
}
