/*
 * Prepares local game resources on a startup screen, then loads the "Main" scene. If the data
 * directory is incomplete or the PlayerPrefs copy flag is unset, it wipes that directory and
 * copies every file listed in the packaged files.txt, starting copies in batches of copyStep. It
 * then asks a server whether this build is under review; if it is not, it fetches version info and
 * compares versions. A higher three-part version opens an external update URL, while a higher
 * fourth part compares file hashes and downloads the changed files. Update redraws the panel from
 * curState every frame until a scene load begins.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using System;

public class CHotUpdate : MonoBehaviour
{
	public Text title;
	public Button settinsBtn;
	public Slider progressBar;
	public Text progressTxt;
	public Button enterBtn;
	public GameObject hotUpdateTips;
	public Text updateTipsTxt;
	public Button hotUpdateOkBtn;
	public Image imgBg;
	public GameObject resetPanel;
	public Button resetOkBtn;
	public Button resetCancelBtn;
	public GameObject popupPanel;
	public Button popupOkBtn;
	public GameObject nodeLoading;
	public Text loadingTxt;
	public GameObject overlap;
	public CanvasScaler canvasScaler;

	private AsyncOperation asyncOpera;

	/// <summary>
	/// Selects which branch BindPanelData draws; the button handlers and each step of the startup
	/// flow set it.
	/// </summary>
	private HotUpdateState curState;
	/// <summary>
	/// Batch size for copying. The next batch starts only when curCopyNum reaches a multiple of
	/// this value, so 40 files are copied as indices 0–14, 15–29 and 30–39.
	/// </summary>
	private int copyStep = 15;
	/// <summary>
	/// Lines of the packaged files.txt; the text before the first '|' on each line is a path
	/// relative to both content and data directories.
	/// </summary>
	private string[] filesNeedToCopy;
	private int curCopyNum;
	private int maxCopyNum;
	private int curHotUpdateNum;
	private int maxHotUpdateNum;
	/// <summary>
	/// Sum in bytes of the third '|' field of every queued file.
	/// </summary>
	private long hotResSize;
	private List<string> needUpdateList = new List<string>();
	/// <summary>
	/// The server's file list, written over the local files.txt once all downloads finish, so the
	/// next comparison starts from it.
	/// </summary>
	private string[] serverFileInfos;
	private string hotResVersionUrl = string.Empty;
	/// <summary>
	/// Starts equal to the local version, so a failed request or a response without code "0" leaves
	/// the two versions equal and no update is made.
	/// </summary>
	private string serverVersionCode = string.Empty;
	private string hotResUrl = string.Empty;
	private string qzUpdateVersion = string.Empty;
	private string qzUpdateUrl = string.Empty;

	void Start()
	{
		Debug.Log (SystemInfo.deviceModel);
		// Setting the value to 1 makes the CanvasScaler match height on iPad models.
		if (SystemInfo.deviceModel.ToLower ().Contains ("ipad")) 
		{
			canvasScaler.matchWidthOrHeight = 1;
		} 
		Debug.Log (SystemInfo.deviceModel + " " + canvasScaler.matchWidthOrHeight);

		if (CGameUtil.GetPlatform () == CGameConst.RuntimePlatform.Windows) 
		{
			imgBg.sprite = CGameUtil.LoadLocalTexture ("/../bg.jpg");
		}

		enterBtn.onClick.AddListener (() => 
		{
			OnEnterGameBtnClick ();
		});
		settinsBtn.onClick.AddListener (() => 
		{
			OnSettingsBtnClick ();
		});
		// Re-runs the full extraction, which deletes and recreates the data directory.
		resetOkBtn.onClick.AddListener (() => 
		{
			resetPanel.SetActive (false);
			progressBar.gameObject.SetActive (false);
			curState = HotUpdateState.HUS_解压资源;
			StartCoroutine (OnExtractResource ());
		});
		resetCancelBtn.onClick.AddListener (() => 
		{
			resetPanel.SetActive (false);
		});
		// Resumes downloading at curHotUpdateNum, which counts only successfully written files, so
		// it is the index of the file that failed.
		popupOkBtn.onClick.AddListener (() => 
		{
			popupPanel.SetActive (false);
			hotUpdateTips.SetActive (false);
			curState = HotUpdateState.HUS_正在热更新;
			StartCoroutine (StartDownLoad (curHotUpdateNum));
		});

		curState = HotUpdateState.HUS_None;
		// Called last so that all listeners are wired before the flow can show any panel.
		CheckExtractResource ();
	}

	void OnSettingsBtnClick()
	{
		resetPanel.SetActive (true);
	}

	void OnEnterGameBtnClick()
	{
		settinsBtn.gameObject.SetActive (false);
		enterBtn.gameObject.SetActive (false);
		nodeLoading.SetActive (true);

		// A non-null asyncOpera makes Update stop calling BindPanelData.
		asyncOpera = SceneManager.LoadSceneAsync ("Main");
	}

	void BindPanelData()
	{

		if (curState == HotUpdateState.HUS_None) 
		{
			title.text = "检测中";
			settinsBtn.gameObject.SetActive (false);
			progressBar.minValue = 0;
			progressBar.maxValue = 1;
			progressBar.value = 1;
			progressTxt.text = string.Empty;
		} 
		else if (curState == HotUpdateState.HUS_解压资源) 
		{
			title.text = "解压资源中，不消耗流量";
			settinsBtn.gameObject.SetActive (false);
			enterBtn.gameObject.SetActive (false);
			progressBar.minValue = 0;
			progressBar.maxValue = maxCopyNum;
			progressBar.value = curCopyNum;
			progressTxt.text = curCopyNum + "/" + maxCopyNum;
		} 
		else if (curState == HotUpdateState.HUS_检测热更新) 
		{
			title.text = "检测热更新";
			settinsBtn.gameObject.SetActive (false);
			progressBar.minValue = 0;
			progressBar.maxValue = 1;
			progressBar.value = 0;
			progressTxt.text = string.Empty;
		} 
		else if (curState == HotUpdateState.HUS_正在热更新) 
		{
			title.text = "正在加载文件";
			settinsBtn.gameObject.SetActive (false);
			progressBar.minValue = 0;
			progressBar.maxValue = maxHotUpdateNum;
			// Eases the bar toward curHotUpdateNum at max(8, gap×8) units per second, capped at
			// the target. With value 2, target 10 and deltaTime 0.02, the step is 0.02×64 = 1.28,
			// giving 3.28.
			if (progressBar.value < curHotUpdateNum) 
			{
				progressBar.value = Mathf.Min (curHotUpdateNum, progressBar.value + Time.deltaTime * Mathf.Max (8, (curHotUpdateNum - progressBar.value) * 8));
			}
			progressTxt.text = curHotUpdateNum + "/" + maxHotUpdateNum;

			// The file list and version are saved only after the bar visibly reaches the total.
			// HotUpdateFinish then sets asyncOpera, so this branch does not run again.
			if (progressBar.value >= maxHotUpdateNum) 
			{
				File.WriteAllLines (CGameUtil.DataPath + "files.txt", serverFileInfos);
				File.WriteAllText (CGameUtil.DataPath + "version.txt", serverVersionCode);

				HotUpdateFinish ();
			}
		} 
		else if (curState == HotUpdateState.HUS_热更完毕) 
		{
			title.text = "热更新完毕";
			settinsBtn.gameObject.SetActive (true);
			enterBtn.gameObject.SetActive (false);
			nodeLoading.SetActive (true);
			progressBar.gameObject.SetActive (false);
		}
	}

	public void CheckExtractResource()
	{
		// The flag is set to 1 only by CopyFinished, so an extraction that was interrupted is
		// redone on the next launch even if some files exist.
		bool isExists = Directory.Exists(CGameUtil.DataPath) && Directory.Exists(CGameUtil.DataPath + "lua/") && File.Exists(CGameUtil.DataPath + "files.txt") && PlayerPrefs.GetInt("shouldCopyPersistent", 0) == 1;
		if (isExists)
		{
			CopyFinished ();
			return;
		}
		// The flag is cleared before any files are deleted, so a crash during extraction cannot
		// leave it at 1.
		PlayerPrefs.SetInt ("shouldCopyPersistent", 0);
		StartCoroutine (OnExtractResource());
	}

	/// <summary>
	/// Copies one file and calls CopyFileFinished exactly once. On Android it reads the source
	/// through a WWW request and writes the bytes out; on other platforms it uses File.Copy with
	/// overwrite. Every call is counted, whether or not the request finished.
	/// </summary>
	IEnumerator Copy1File(string infile, string outfile)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			WWW www = new WWW (infile);
			yield return www;
			yield return new WaitForEndOfFrame ();
			if (www.isDone) 
			{
				File.WriteAllBytes (outfile, www.bytes);
			}
			yield return new WaitForEndOfFrame ();

			www.Dispose ();

			CopyFileFinished ();
		}
		else
		{
			File.Copy (infile, outfile, true);
			yield return new WaitForEndOfFrame ();

			CopyFileFinished ();
		}
	}

	/// <summary>
	/// Starts up to copyStep concurrent copies from index curCopyNum, skipping indices past the end
	/// of the list. The caller must invoke this only when curCopyNum is a batch boundary.
	/// </summary>
	void CopyMultipleFiles()
	{
		string dataPath = CGameUtil.DataPath;
		string resPath = CGameUtil.AppContentPath ();
		for (int i = curCopyNum; i < curCopyNum + copyStep; i++) 
		{
			if (i < filesNeedToCopy.Length) 
			{
				string lineStr = filesNeedToCopy[i];
				string[] strArr = lineStr.Split ('|');
				string fileName = strArr [0];

				string infile = resPath + fileName;
				string outfile = dataPath + fileName;

				// Creates nested folders for the output path before the copy writes into them.
				string dir = Path.GetDirectoryName (outfile);
				if (!Directory.Exists (dir))
				{
					Directory.CreateDirectory (dir);
				}

				StartCoroutine (Copy1File (infile, outfile));
			}
		}
	}

	void CopyInfoFileFinished()
	{
		string dataPath = CGameUtil.DataPath;
		string resPath = CGameUtil.AppContentPath ();
		// Reads the copy of files.txt just written to the data directory; its line count becomes
		// maxCopyNum.
		filesNeedToCopy = File.ReadAllLines(dataPath + "files.txt");
		InitCopyData (filesNeedToCopy.Length);
		CopyMultipleFiles ();
	}

	IEnumerator OnExtractResource()
	{
		string dataPath = CGameUtil.DataPath;  //数据目录
		string resPath = CGameUtil.AppContentPath(); //游戏包资源目录
		// Removes the whole data directory, including any files from earlier hot updates.
		if (Directory.Exists(dataPath))
		{
			Directory.Delete(dataPath, true);
		}
		Directory.CreateDirectory(dataPath);

		string infile = resPath + "files.txt";
		string outfile = dataPath + "files.txt";
		string verInFile = resPath + "version.txt";
		string verOutFile = dataPath + "version.txt";
		if (File.Exists(outfile))
		{
			File.Delete(outfile);
		}

		if (Application.platform == RuntimePlatform.Android)
		{
			WWW www = new WWW(infile);
			yield return www;
			if (www.isDone) 
			{
				File.WriteAllBytes (outfile, www.bytes);
			}
			www.Dispose ();
			www = null;

			www = new WWW(verInFile);
			yield return www;
			if (www.isDone) 
			{
				File.WriteAllBytes (verOutFile, www.bytes);
			}
			www.Dispose ();
			www = null;

			yield return 0;
		}
		else
		{
			File.Copy (infile, outfile, true);
			File.Copy (verInFile, verOutFile, true);
		}

		// Continues in the same frame once both list files exist in the data directory.
		CopyInfoFileFinished ();
	}

	void InitCopyData(int copyNum)
	{
		progressBar.gameObject.SetActive (true);
		curState = HotUpdateState.HUS_解压资源;
		curCopyNum = 0;
		maxCopyNum = copyNum;
	}

	/// <summary>
	/// When the last file finishes, extraction completes. Otherwise, when a full batch is done, the
	/// next batch starts: with copyStep 15, the 15th completion starts indices 15–29.
	/// </summary>
	void CopyFileFinished()
	{
		curCopyNum++;
		if (curCopyNum >= maxCopyNum) 
		{
			CopyFinished ();
		} 
		else if (curCopyNum % copyStep == 0) 
		{
			CopyMultipleFiles ();
		}
	}

	void CopyFinished()
	{
		// Marks extraction as complete so the next launch skips it.
		PlayerPrefs.SetInt ("shouldCopyPersistent", 1);
		curState = HotUpdateState.HUS_检测热更新;
		StartCoroutine (IsReviewing ());
	}

	IEnumerator IsReviewing()
	{
		string version = CGameUtil.getStringFromMetaData ("version");
		string[] tempStr = version.Split ('.');
		version = tempStr [0] + "." + tempStr [1] + "." + tempStr [2];
		WWW temp_www = new WWW(CGameUtil.getStringFromMetaData ("GMCDomainName") + ":" + CGameUtil.getStringFromMetaData ("GMCPort")+string.Format("/server?channel={0}&bundle={1}&version={2}",CGameUtil.getStringFromMetaData ("subChannelID"),CGameUtil.getStringFromMetaData ("bundleid"),version));

		yield return temp_www;
		Debug.LogError ("tishen : " + temp_www.text);
		JsonData jd = JsonMapper.ToObject(temp_www.error == null ? temp_www.text : "{}");
		temp_www.Dispose ();
		Debug.LogError ("the value of isreviewing is " + (((IDictionary)jd).Contains ("isreviewing") ? (string)jd ["isreviewing"] : string.Empty));

		if (((IDictionary)jd).Contains ("isreviewing") && (string)jd ["isreviewing"] == "1") 
		{
			HotUpdateFinish ();
		} 
		else
		{
			StartCoroutine (CheckUpdate ());
		}

	}

	/// <summary>
	/// Fetches /version, fills the server fields through ResolveServerInfo, then compares versions
	/// to pick one of three paths: open the full-update URL, hot-update files, or load the scene.
	/// </summary>
	IEnumerator CheckUpdate()
	{
		hotResSize = 0;
		needUpdateList.Clear();
		string dataPath = CGameUtil.DataPath;
		string localVersionCode = CGameUtil.getStringFromMetaData ("version");
		serverVersionCode = localVersionCode;
		WWW www = new WWW(CGameUtil.getStringFromMetaData ("GMCDomainName") + ":" + CGameUtil.getStringFromMetaData ("GMCPort") + string.Format ("/version?channel={0}&bundle={1}", CGameUtil.getStringFromMetaData ("subChannelID"), CGameUtil.getStringFromMetaData ("bundleid")));
		yield return www;
		if (www.error != null) 
		{
			Debug.LogError (www.error);
		} 
		else
		{
			ResolveServerInfo (www.text);
		}

		www.Dispose ();
		www = null;

		Debug.Log ("本地版本号: " + localVersionCode);
		Debug.Log ("服务器版本： " + serverVersionCode);

		if (localVersionCode != serverVersionCode) 
		{
			string[] lVersion = localVersionCode.Split ('.');
			string[] sVersion = serverVersionCode.Split ('.');
			// Weights the first three parts, so "1.2.3" becomes 1,020,300. The fourth part is
			// compared only when these weighted values are equal.
			int lVersionNum = int.Parse (lVersion [0]) * 1000000 + int.Parse (lVersion [1]) * 10000 + int.Parse (lVersion [2]) * 100;
			int sVersionNum = int.Parse (sVersion [0]) * 1000000 + int.Parse (sVersion [1]) * 10000 + int.Parse (sVersion [2]) * 100;

			if (sVersionNum > lVersionNum)
			{
				// Opens the full-update URL. The coroutine then ends without loading the scene or
				// changing curState.
				Application.OpenURL (qzUpdateUrl);
			}
			else if (sVersionNum == lVersionNum)
			{
				if (int.Parse (sVersion [3]) > int.Parse (lVersion [3])) 
				{
					//热更新
					string[] localFileInfos = File.ReadAllLines(dataPath + "files.txt");
					Dictionary<string, string> localFilesMd5 = new Dictionary<string, string>();
					// Maps each local path to its hash field. Lines without '|' are skipped, and
					// Dictionary.Add throws on a repeated path.
					for (int i = 0; i < localFileInfos.Length; i++) {
						string lineStr = localFileInfos[i];
						if (!lineStr.Contains ("|")) {
							continue;
						}
						string[] strArr = lineStr.Split('|');
						localFilesMd5.Add(strArr[0], strArr[1]);
					}

					serverFileInfos = null;
					www = new WWW(hotResVersionUrl);
					yield return www;

					if (www.error != null) 
					{
						Debug.LogError (www.error);
					} 
					else 
					{
						// Splits the server list on '\n'; blank or malformed lines fall to the '|'
						// check below.
						serverFileInfos = www.text.Split('\n');
						for (int i = 0; i < serverFileInfos.Length; i++) {
							string lineStr = serverFileInfos[i];
							if (!lineStr.Contains ("|")) {
								continue;
							}
							string[] strArr = lineStr.Split('|');
							// Skips entries whose resolved path leaves the data directory, such as
							// "../x".
							if (!IsInsideDataPath (dataPath, strArr [0])) {
								Debug.LogError ("invalid file path: " + strArr [0]);
								continue;
							}
							// Queues a file when it is new or its hash field differs, adding its
							// third field to the total size.
							if (localFilesMd5.ContainsKey (strArr [0])) {
								if (strArr [1] != localFilesMd5 [strArr [0]]) 
								{
									needUpdateList.Add (strArr [0]);
									hotResSize += long.Parse (strArr [2]);
								}
							} else {
								needUpdateList.Add (strArr [0]);
								hotResSize += long.Parse (strArr [2]);
							}

						}
					}

					// Clears earlier listeners so the handler is registered once even if this code
					// runs again.
					hotUpdateOkBtn.onClick.RemoveAllListeners ();
					hotUpdateOkBtn.onClick.AddListener (() => 
					{
						OnHotUpdateOkBtnClick ();
					});

					InitHotUpdate ();
				
					www.Dispose ();
					www = null;
				} 
				else
				{
					HotUpdateFinish ();
				}
			}
			else
			{
				HotUpdateFinish ();
			}
		} 
		else
		{
			HotUpdateFinish ();
		}

		yield return 0;
	}

	/// <summary>
	/// Normalises the base with a trailing separator so that "/p/data2/x" does not pass for base
	/// "/p/data". With base "/p/data/" and name "../x", the full path "/p/x" fails the prefix test.
	/// Any exception from path resolution returns false.
	/// </summary>
	private static bool IsInsideDataPath(string dataPath, string fileName)
	{
		try
		{
			string basePath = Path.GetFullPath (string.IsNullOrEmpty (dataPath) ? "." : dataPath);
			if (!basePath.EndsWith (Path.DirectorySeparatorChar.ToString ()) && !basePath.EndsWith (Path.AltDirectorySeparatorChar.ToString ()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath (dataPath + fileName);
			return fullPath.StartsWith (basePath, StringComparison.Ordinal);
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Fills the fields only when "code" is the string "0". serverVersionCode becomes
	/// qzUpdateVersion + "." + zy_bbh, where qzUpdateVersion comes from this response if present.
	/// </summary>
	void ResolveServerInfo(string info)
	{
		if (info == null || info == string.Empty) 
		{
			return;
		} 
		else 
		{
			JsonData jd = JsonMapper.ToObject (info);
			if (((IDictionary)jd).Contains ("code") && (string)jd ["code"] == "0") 
			{
				if (((IDictionary)jd).Contains ("qzgx_bbh")) 
				{
					qzUpdateVersion = (string)jd ["qzgx_bbh"];
				}
				if (((IDictionary)jd).Contains ("zy_bbh")) 
				{
					serverVersionCode = qzUpdateVersion + "." + (string)jd ["zy_bbh"];
				}
				// The Windows editor reads the same keys as Android.
				if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) 
				{
					if (((IDictionary)jd).Contains ("zygx_az")) 
					{
						hotResVersionUrl = (string)jd ["zygx_az"];
					}
					if (((IDictionary)jd).Contains ("qzgx_az")) 
					{
						qzUpdateUrl = (string)jd ["qzgx_az"];
					}
				} 
				else if (Application.platform == RuntimePlatform.IPhonePlayer) 
				{
					if (((IDictionary)jd).Contains ("zygx_ios")) 
					{
						hotResVersionUrl = (string)jd ["zygx_ios"];
					}
					if (((IDictionary)jd).Contains ("qzgx_ios")) 
					{
						qzUpdateUrl = (string)jd ["qzgx_ios"];
					}
				}
				// Android reads test_resource_url; every other platform reads resource_url.
				if (Application.platform == RuntimePlatform.Android) 
				{
					if (((IDictionary)jd).Contains ("test_resource_url")) 
					{
						hotResUrl = (string)jd ["test_resource_url"];
					}
				} 
				else
				{
					if (((IDictionary)jd).Contains ("resource_url")) 
					{
						hotResUrl = (string)jd ["resource_url"];
					}
				}
			}
		}
	}

	void InitHotUpdate()
	{
		if (needUpdateList.Count > 0) 
		{
			// Converts bytes to MiB and asks for confirmation only above 10; for example,
			// 15,728,640 bytes shows as 15.0.
			float resSizeM = hotResSize / 1024.0f / 1024.0f;
			if (resSizeM > 10) 
			{
				updateTipsTxt.text = string.Format ("大人！这里有{0:F1}M的更新需要下载，是否准奏？", resSizeM);
				hotUpdateTips.SetActive (true);
			} 
			else
			{
				OnHotUpdateOkBtnClick ();
			}
		}
		else 
		{
			HotUpdateFinish ();
		}
	}

	void OnHotUpdateOkBtnClick()
	{
		hotUpdateTips.SetActive (false);
		curState = HotUpdateState.HUS_正在热更新;
		curHotUpdateNum = 0;
		maxHotUpdateNum = needUpdateList.Count;
		StartCoroutine (StartDownLoad (0));
	}

	/// <summary>
	/// Downloads each queued file from hotResUrl + "/" + path into the data directory, starting at
	/// startIndex. On an error it shows the popup and stops, and the popup's button resumes from
	/// the failed index.
	/// </summary>
	IEnumerator StartDownLoad(int startIndex)
	{
		WWW www = null;
		string dataPath = CGameUtil.DataPath;
		for (int i = startIndex; i < needUpdateList.Count; ++i)
		{
			www = new WWW (hotResUrl + "/" + needUpdateList [i]);
			Debug.Log (needUpdateList [i]);
			yield return www;
			if (www.error == null || www.error == string.Empty) 
			{
				string dir = Path.GetDirectoryName (dataPath + needUpdateList [i]);
				if (!Directory.Exists (dir)) 
				{
					Directory.CreateDirectory (dir);
				}

				FileStream fs = File.Create (dataPath + needUpdateList [i]);
				fs.Write (www.bytes, 0, www.bytes.Length);
				fs.Flush ();
				fs.Close ();
				curHotUpdateNum++;
			} 
			else
			{
				Debug.LogError (www.error);

				popupPanel.SetActive (true);

				www.Dispose ();
				yield break;
			}
			www.Dispose ();
			www = null;
		}
		yield return 0;
	}

	/// <summary>
	/// Loading the scene here sets asyncOpera, which ends per-frame panel updates.
	/// </summary>
	void HotUpdateFinish()
	{
		curState = HotUpdateState.HUS_热更完毕;
		settinsBtn.gameObject.SetActive (false);
		enterBtn.gameObject.SetActive (false);
		nodeLoading.SetActive (true);
		progressBar.gameObject.SetActive (false);

		asyncOpera = SceneManager.LoadSceneAsync ("Main");
	}

	/// <summary>
	/// Switches from drawing the panel to showing loading text once any scene load has begun.
	/// </summary>
	void Update()
	{
		if (asyncOpera != null) 
		{
			loadingTxt.text = "努力加载中...";
		}
		else 
		{
			BindPanelData ();
		}
	}

	/// <summary>
	/// Each value selects one branch of BindPanelData.
	/// </summary>
	public enum HotUpdateState
	{
		HUS_None,
		HUS_解压资源,
		HUS_检测热更新,
		HUS_正在热更新,
		HUS_热更完毕,
	}
}
