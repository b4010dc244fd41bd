// The game's part in short: a Lua state with both bindings registered runs the script named on
// the command line.
using System;
using KeraLua;
using WELVANO;

using (Lua lua = new Lua())
{
	WELVANO_NativeProxyWrap.Register(lua.Handle);
	WeakReferenceWrap.Register(lua.Handle);

	if (lua.DoFile(args[0]))
	{
		Console.Error.WriteLine(lua.ToString(-1));
		return 1;
	}
}

return 0;
