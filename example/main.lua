-- Asks the device through NativeProxy, then holds a proxy by a weak reference.
local proxy = WELVANO.NativeProxy
print("battery", proxy.DoGetBattery())
print("wifi", proxy.DoGetWifi())
proxy.Imagecall()
proxy.DoTakeImage("photo.png")

local obj = proxy.New()
local ref = System.WeakReference.New(obj)
print("alive", ref.IsAlive, ref.Target == obj)
