/*
 * Boots the game as a singleton MonoBehaviour. Awake stores the instance and runs Init, which logs
 * the paths, keeps the object across scenes, starts the Lua framework, and sets the sleep timeout
 * and frame rate. Once the framework flag is set, each Update forwards the tick to the Lua and
 * network managers. Other members copy packaged files into the data directory and schedule Android
 * notifications through a Java class. They also load asset bundles asynchronously for Lua
 * callbacks and, off Windows, shrink the resolution toward a 720x1280 design size.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

public class CMain : MonoBehaviour
{
    private static CMain _instance = null;
    public static CMain Inst { get { return _instance; } }

    /// <summary>
    /// Only StartFramework sets this, and Update skips all manager calls until it is true.
    /// </summary>
    private bool isInitFramework = false;

    private void Awake()
    {
        _instance = this;
        // Init runs inside Awake, so the framework starts before this object's Start.
        Init();
    }

    void Start()
    {
        Application.runInBackground = true;
        InitCrashEye();
    }

    void InitCrashEye()
    {
        Crasheye.RegisterLogCallback();
    }

    void Update()
    {
        if(isInitFramework == true)
        {
            if(Input.GetKeyDown(KeyCode.Escape) == true)
            {
                Debug.LogError("enter Escape");
            }
            CLuaManager.Inst.Update();
            CNetworkManager.Inst.Update();
        }
    }

    void Init()
    {
        //输出路径
        string dataPath = CGameUtil.DataPath; //数据目录 
        string resPath = CGameUtil.AppContentPath(); //游戏包资源目录
        Debug.Log(dataPath);
        Debug.Log(resPath);

        DontDestroyOnLoad(gameObject);  //防止销毁自己
        // Calls StartFramework directly, so isInitFramework is already true when Awake returns.
        CheckExtractResource(); //释放资源
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = AppConst.GameFrameRate;   // 设置帧率为60
    }

    
    void PushMessage()
    {
        try
        {

            AndroidJavaObject jo = new AndroidJavaObject("com.orange.shdgr.PushManager");
            jo.CallStatic("RegisterPushAndClearLocalNotifications"); 
         
            // Finds the next 12:00 and 20:00 after now: today if that hour has not started yet,
            // otherwise tomorrow. Each gets a notification, with the delay in whole seconds. For
            // example, at 13:30 the noon delay is 81000 and the 20:00 delay is 23400.
            System.DateTime current = System.DateTime.Now;
            System.DateTime tomorrow = current.AddDays(1);
            System.DateTime time12 = System.DateTime.Now;
            if(current.Hour<12)
            {
                time12 = new System.DateTime(current.Year, current.Month, current.Day, 12, 0, 0);
            }
            else
            {
                time12 = new System.DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 12, 0, 0);
            }
            System.DateTime time20 = System.DateTime.Now;
            if (current.Hour < 20)
            {
                time20 = new System.DateTime(current.Year, current.Month, current.Day, 20, 0, 0);
            }
            else
            {
                time20 = new System.DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 20, 0, 0);
            }
            System.TimeSpan ts = time12.Subtract(current);
            System.TimeSpan ts2 = time20.Subtract(current);

            PushMessage(Application.productName, "副本开启啦~请大人速速前往参战！", (int)ts.TotalSeconds, true);
            PushMessage(Application.productName, "副本开启啦~请大人速速前往参战！", (int)ts2.TotalSeconds, true);
           
        }
        catch(System.Exception e)
        {

        }
        
    }

    /// <summary>
    /// The Java method gets the product name, title, content, delay in seconds and loop flag in
    /// that order.
    /// </summary>
    void PushMessage(string pTitle,string pContent,int delayTime,bool isLoop)
    {
        AndroidJavaObject jo = new AndroidJavaObject("com.orange.shdgr.PushManager");
        jo.CallStatic("ShowNotification", Application.productName, pTitle, pContent, delayTime, isLoop);
    }

    public void CheckExtractResource()
    {
        StartFramework();
    }

    IEnumerator OnExtractResource()
    {
        string dataPath = CGameUtil.DataPath;  //数据目录
        string resPath = CGameUtil.AppContentPath(); //游戏包资源目录

        Debug.Log(dataPath);
        Debug.Log(resPath);

        // Deletes the whole data directory first, so every listed file is written fresh.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        Directory.CreateDirectory(dataPath);

        string infile = resPath + "files.txt";
        string outfile = dataPath + "files.txt";
        if (File.Exists(outfile)) File.Delete(outfile);

        // On Android the packaged path is read with WWW instead of File.Copy, and its bytes are
        // written only once the request reports done.
        if (Application.platform == RuntimePlatform.Android)
        {
            WWW www = new WWW(infile);
            yield return www;

            if (www.isDone)
            {
                File.WriteAllBytes(outfile, www.bytes);
            }
            www.Dispose();
            www = null;
            yield return 0;
        }
        else File.Copy(infile, outfile, true);
        yield return new WaitForEndOfFrame();

        //释放所有文件到数据目录
        string[] files = File.ReadAllLines(outfile);
        // files.txt holds one relative path per line, and each line is joined to both the content
        // root and the data root.
        foreach (var file in files)
        {
            infile = resPath + file;
            outfile = dataPath + file;

            string dir = Path.GetDirectoryName(outfile);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(infile);
                yield return www;

                if (www.isDone)
                {
                    File.WriteAllBytes(outfile, www.bytes);
                }
                www.Dispose();
                www = null;
                yield return 0;
            }
            else
            {
                if (File.Exists(outfile)) File.Delete(outfile);
                File.Copy(infile, outfile, true);
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.1f);

        StartFramework();    //释放完成，开始启动框架
    }
    
    void CheckUpdate()
    {

    }
    
    //------------------------------分隔------------------------------------

    void StartFramework()
    {
        // The flag is set only after InitStart returns, because Update calls into CLuaManager as
        // soon as it is true.
        CLuaManager.Inst.InitStart();
        isInitFramework = true;
        if(CGameUtil.GetPlatform() != CGameConst.RuntimePlatform.Windows)
        {
            StartCoroutine(ResetScreenResolution());    //重设窗口分辨率
        }
    }
    
    /// <summary>
    /// 异步加载本地AB
    /// </summary>
    public IEnumerator LoadResByAsync(string path, LuaInterface.LuaFunction luaFunc, LuaInterface.LuaTable lt)
    {
        // The callback gets the AssetBundleCreateRequest itself, not the bundle. When lt is given
        // it goes first, like a Lua method call with self.
        AssetBundleCreateRequest abCr = AssetBundle.LoadFromFileAsync(path);
        yield return abCr;
        if (lt != null)
            luaFunc.Call(lt, abCr);
        else
            luaFunc.Call(abCr);
    }
    
    /// <summary>
    /// 游戏退出
    /// </summary>
    void OnApplicationQuit()
    {
        CLuaManager.Inst.GameQuit();
    }
    
    /// <summary>
    /// 避免极端小画面显示
    /// </summary>
    IEnumerator ResetScreenResolution()
    {       
        // Waits one frame so Screen.width and Screen.height hold the real display size before
        // resizing.
        yield return new WaitForEndOfFrame();

        float SrcWidth = Screen.width;
        float SrcHeight = Screen.height;

        float width = SrcWidth;
        float height = SrcHeight;
        float DesignWidth = 720;
        float DesignHeight = 1280;
        
        // Width is capped at 720, or at 640 for screens 640 to 719 wide, and narrower screens keep
        // their width. It is then raised to Screen.width / 1.5, so the screen is scaled down by at
        // most 1.5. For example, a 1440-wide screen gives 960 and a height of 960*1280/720 = 1706.
        if (width >= DesignWidth)
        {
            width = DesignWidth;
        }
        else if (width >= 640)
        {
            width = 640;
        }

        if (width * 1.5 < Screen.width)
        {
            width = Screen.width / 1.5f;
        }

        // Height follows the 720:1280 design ratio, not the screen's own ratio.
        height = (width * DesignHeight )/ DesignWidth;

        Screen.SetResolution((int)width, (int)height, true);

        // Waits another frame so the logged current size shows what SetResolution actually
        // applied.
        yield return new WaitForEndOfFrame();
        float CurrentWidth = Screen.width;
        float CurrentHeight = Screen.height;
        Debug.Log(string.Format("实际分辨率={0},{1} 应用分辨率={2},{3} 生效分辨率={4},{5}", (int)SrcWidth, (int)SrcHeight, (int)width, (int)height, (int)CurrentWidth, (int)CurrentHeight));

        yield break;
    }
    
}
