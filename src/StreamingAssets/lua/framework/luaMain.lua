-- Entry of the Lua layer: CLuaManager loads this file and calls the luaMain functions below.
protocol = { reflections = {} }

ProtocolManager = {}

function ProtocolManager.recieve(buffer)
	print("ProtocolManager.recieve", buffer)
end

luaMain = {}

local audioManager = {}

function audioManager:playSound(name, force)
	print("audioManager.playSound", name, force)
end

function luaMain:start()
	networkMgr = CNetworkManager.Inst
	print("luaMain.start")
end

function luaMain:update()
	print("luaMain.update")
end

function luaMain.getAudioManager()
	return audioManager
end

function luaMain:onConnectServer(state)
	print("luaMain.onConnectServer", state)
end

function luaMain:onDisconnectServer(state)
	print("luaMain.onDisconnectServer", state)
end

function luaMain:onUserDisconnectServer(state)
	print("luaMain.onUserDisconnectServer", state)
end

function luaMain:OnReconnectServer(state)
	print("luaMain.OnReconnectServer", state)
end

function luaMain:OnConnectException(reason)
	print("luaMain.OnConnectException", reason)
end

function luaMain:onApplicationQuit()
	print("luaMain.onApplicationQuit")
end
