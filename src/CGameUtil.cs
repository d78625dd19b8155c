/*
 * Static helpers used from both C# and Lua: they work out where writable data, packaged content
 * and Lua sources live, report device and network state, hash strings and files to lowercase hex
 * MD5, and bridge into Lua. Lua calls go through CLuaManager.Inst and asynchronous loads run as a
 * coroutine on CMain.Inst, so those singletons must exist first. The configuration lookups share
 * DataPath, which is also where version.txt is read from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using LitJson;
using LuaInterface;

public class CGameUtil
{
	static Dictionary<string, int> cache;

	#region 全局 路径方法

	/// <summary>
	/// 有更新，可写目录路径
	/// </summary>
	public static string DataPath {
		get {
			// The folder name is the lowercased AppName, so an AppName of "Game" gives
			// persistentDataPath + "/game/"; the trailing slash lets callers append file names
			// directly.
			string g = AppConst.AppName.ToLower();
			if (Application.isMobilePlatform) {// iOS与Android
                return Application.persistentDataPath + "/" + g + "/";
            }
			return Application.persistentDataPath + "/" + g + "/";
		}
	}

	/// <summary>
	/// 原始资源目录，可读目录路径
	/// </summary>
	public static string AbOriginPath {
		get {
            // Resolves to the same writable folder as DataPath, so original and updated resources
            // share one location.
            return DataPath;
        }
	}

	public static string AppContentPath () {
		string path = string.Empty;
		switch (Application.platform) {
		case RuntimePlatform.Android:
			// On Android the result is a jar: URL into the APK's assets rather than a plain file
			// path, so File APIs cannot open it.
			path = "jar:file://" + Application.dataPath + "!/assets/";
		break;
		case RuntimePlatform.IPhonePlayer:
			path = Application.dataPath + "/Raw/";
			break;
		default:
			path = Application.dataPath + "/StreamingAssets/";
			break;
		}
        return path;
    }

    public static string LuaPath {
        get {
            return LuaConst.luaResDir;
        }
    }
    #endregion

    #region 类型转换方法

	/// <summary>
	/// 对象转换为GameObject类型，如果不是则为NULL。
	/// </summary>
	public static GameObject ObjToGameObject (UnityEngine.Object obj)
	{
		return obj as GameObject;
	}

    #endregion

    #region 和设备环境有关的方法

	public static int GetPlatform() {
		return 3;
	}

	/// <summary>
	/// 获取设备的唯一ID
	/// </summary>
	public static string DeviceID ()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// 获取设备类型(android/ios)
	/// </summary>
	public static string GetDeviceType ()
	{
		return "android";
	}

	/// <summary>
	/// 是否wifi环境
	/// </summary>
	public static bool IsWifi {
		get {
			// Only a local-area connection counts; mobile carrier data returns false.
			if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 是否有网络
	/// </summary>
	public static bool NetAvailable {
		get {
			// Any reachability other than NotReachable, carrier data included, counts as
			// available; only the reported reachability state is checked.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				return false;
			}
			return true;
		}
	}

    #endregion

    #region 字符串加密解密方法

	/// <summary>
	/// 从文件中读取字符串
	/// </summary>
	public static string GetFileText(string path)
	{
		return File.ReadAllText(path);
	}

    /// <summary>
    /// 计算文件的MD5值
    /// </summary>
    public static string Md5file(string file)
    {
        try {
            // Hashes the whole file as a stream; each of the 16 hash bytes becomes two lowercase
            // hex digits, giving 32 characters.
            FileStream fs = new FileStream(file, FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++) {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        } catch (Exception ex) {
            // Any failure, such as a missing file, is rethrown as a plain Exception carrying only
            // the original message.
            throw new Exception("md5file() fail, error:" + ex.Message);
        }
    }

    /// <summary>
    /// 计算文件大小函数(字节)
    /// </summary>
    public static long LenOfFile(string file) {
        // FileMode.Open throws if the file does not exist.
        FileStream fs = new FileStream(file, FileMode.Open);
        long size = fs.Length;
        fs.Close();
        return size;
    }

	public static string Md5(string source)
	{
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] data = Encoding.UTF8.GetBytes(source);
		byte[] md5Data = md5.ComputeHash(data, 0, data.Length);
		md5.Clear();

		string destString = string.Empty;
		for (int i = 0; i < md5Data.Length; i++) {
			// Base-16 ToString drops leading zeros and is lowercase, so byte 0x0A becomes "a" and
			// PadLeft restores "0a".
			destString += System.Convert.ToString(md5Data[i], 16).PadLeft(2, '0');
		}
		destString = destString.PadLeft(32, '0');
		return destString;
	}

	public static String HashToMD5Hex(string sourceStr)
	{
		// Gives the same result as Md5, the lowercase 32-digit hex of the UTF-8 bytes; the using
		// block disposes the provider.
		byte[] bytesToHash = System.Text.Encoding.UTF8.GetBytes(sourceStr);
		using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
		{
			byte[] hashBytes = md5.ComputeHash(bytesToHash);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < hashBytes.Length; i++)
			{
				sb.Append(hashBytes[i].ToString("x2"));
			}
			return sb.ToString();
		}
	}

    #endregion

	#region 各种Lua相关的方法

	/// <summary>
	/// 调用指定的Lua函数
	/// </summary>
	public static object[] CallMethod (string module, string func, params object[] args)
	{
        // Returns null when no Lua manager exists, so callers must handle a null result.
        if (CLuaManager.Inst == null) {
            return null;
        }
		string funcName = module + "." + func;
		// Instantiated objects carry "(Clone)" in their names, so a module of "Panel(Clone)" with
		// func "Show" calls "Panel.Show".
		funcName = funcName.Replace ("(Clone)", string.Empty);
		return CLuaManager.Inst.CallLuaFunction(funcName, args);
	}

	public static Sprite TransToSprite (Texture2D t)
	{
		// Uses the full texture as the sprite rect, with the pivot at the bottom-left corner.
		return Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero);
	}

	public static Sprite LoadLocalTexture (string texName)
	{
		// texName is appended to dataPath with no separator, so it must start with "/".
		string p = Application.dataPath + texName;
		byte[] b = null;
		Texture2D tx = null;
		if (File.Exists(p)) {
			b = System.IO.File.ReadAllBytes(p);
			// The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
			tx = new Texture2D(2, 2);
			tx.LoadImage(b);
		} else {
			Debug.LogError("load native image error : " + texName);
			return null;
		}
        
		return TransToSprite(tx);
	}

	/// <summary>
	/// Lua中加载资源时候，调用的接口方法
	/// </summary>
	public static void StartLoadResByAsync (string path, LuaFunction luaFunc, LuaTable lt = null)
	{
		// Returns immediately; the load runs as a coroutine on CMain.Inst, which must already
		// exist.
		CMain.Inst.StartCoroutine(CMain.Inst.LoadResByAsync(path, luaFunc, lt));
	}

	/// <summary>
	/// 按键取默认配置值，这个方法是专门为Lua提供的接口方法。
	/// </summary>
	public static string getDefaultStringFromMetaData (string key)
	{
		// Keys are matched exactly and case-sensitively; an unknown key returns an empty string.
		if (key == "bundleid") {
            return Application.bundleIdentifier;
		} else if (key == "version") {
			// Read from DataPath on every call, so version.txt must exist there or ReadAllText
			// throws.
			return File.ReadAllText(DataPath + "version.txt");
		} else if (key == "GMCDomainName") {
			return "http://gmc-server.example";
		} else if (key == "GMCPort") {
			return "9801";
		} else if (key == "channelID") {
			return "selnolin";
		} else if (key == "subChannelID") {
			return "400001";
		} else if (key == "rechargeChannelID") {
			return "1";
		} else if (key == "qq") {
			return "100000001";
		} else if (key == "wechat") {
			return "水浒大官人";
		} else if (key == "dataEyeAppID") {
			return "DATAEYE_APP_ID";
		} else if (key == "dataEyeAppKey") {
			return "DATAEYE_APP_KEY";
		} else if (key == "reyunAppID") {
			return "REYUN_APP_ID";
		} else if (key == "reyunAppKey") {
			return "REYUN_APP_KEY";
		} else if (key == "gameid") {
			return "941";
		} else if (key == "productName") {
			return Application.productName;
		}
		return string.Empty;
	}
    /// <summary>
    /// 按键取配置值
    /// </summary>
    public static string getStringFromMetaData (string key)
	{
		// Every key, listed or not, is forwarded to getDefaultStringFromMetaData, so both methods
		// return the same value.
		if (key == "channelID") {
			return getDefaultStringFromMetaData(key);
		} else if (key == "version") {
			return getDefaultStringFromMetaData(key);
		} else if (key == "bundleid") {
			return getDefaultStringFromMetaData(key);
		}

		return getDefaultStringFromMetaData(key);
	}

    #endregion
}
