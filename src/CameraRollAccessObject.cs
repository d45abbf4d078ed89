using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.InteropServices;

public class CameraRollAccessObject : MonoBehaviour
{
	public delegate void CameraRollSavePhotoCallback(bool everSaved, string errorDescription);

	public delegate void CameraRollAddLogCallback(string newLog);

	private CameraRollAccessObject.CameraRollSavePhotoCallback savePhotoCallback;

	private CameraRollAccessObject.CameraRollAddLogCallback addLogCallback;

	[DllImport("__Internal")]
	private static extern void _WriteImageToAlbum(string filePath, string ansObjName, string ansObjMethod);

	[DllImport("__Internal")]
	private static extern string _GetCameraRollAuthorizationStatus();

	public Text logText;

	public string savePath;

	public string saveFilePath = string.Empty;

	private bool enableWriteExternalStorage = true; //保存出来たらtrue


	// Androidの場合、保存成功するとスキャンしてライブラリに見えるようにする。
	public string GetSavePath()
	{
		return this.savePath;
	}

	public void SavePhotoInAlbum(string filePath)
	{
		this.AddLog("android SavePhotoInAlbum");
		this.saveFilePath = filePath;
		this.ScanMedia(filePath);

		#if XCODE
		_WriteImageToAlbum(filePath, base.gameObject.name, "FinishCameraWriteToIOS");
		#endif

		if (savePhotoCallback != null)
		{
			//保存できていたらOKと通知する。そうでなかったらfalse
			if (this.enableWriteExternalStorage)
			{
				savePhotoCallback(true, string.Empty);
			}
			else
			{
				savePhotoCallback(false, "enableWriteExternalStorage:false");
			}
		}
	}

	public void UpdateAccessStatus()
	{
		this.AddLog(GetAccessStatus());
	}

	public string GetAccessStatus()
	{
		#if XCODE
		return _GetCameraRollAuthorizationStatus();
		#else
		return CameraRollAuthorizationStatus.Undefined;
		#endif
	}

	public void ScanMedia(string filePath)
	{
		this.AddLog("call ScanMedia : " + filePath);
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject applicationContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext", new object[0]))
				{
					using (AndroidJavaClass mediaScannerClass = new AndroidJavaClass("android.media.MediaScannerConnection"))
					{
						// MediaScannerConnection.scanFile()
						mediaScannerClass.CallStatic("scanFile", new object[]
							{
								applicationContext,
								new string[]
							{
								filePath
							},
								new string[]
							{
								"image/jpeg"
							},
								null
							});
					}
				}
			}
		}
	}

	public void SetPath()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaObject applicationContext = currentActivity.Call<AndroidJavaObject>("getApplicationContext", new object[0]))
				{
					using (AndroidJavaClass environmentClass = new AndroidJavaClass("android.os.Environment"))
					{
						string saveFolder = this.GetSaveFolder();
						using (AndroidJavaObject publicDirectory = environmentClass.CallStatic<AndroidJavaObject>("getExternalStoragePublicDirectory", new object[]
						{
							saveFolder
						}))
						{
							// 外部ストレージマウントOK?
							bool isEmulated = environmentClass.CallStatic<bool>("isExternalStorageEmulated", new object[0]);
							this.AddLog("isExternalStorageEmulated : " + isEmulated.ToString());
							if (isEmulated)
							{
								// 直接ExternalStorageDirectory使ってOKならここで保存先を得る。
								this.savePath = publicDirectory.Call<string>("toString", new object[0]);
								string externalStorageState = environmentClass.CallStatic<string>("getExternalStorageState", new object[0]);
								this.AddLog("externalStorageState : " + externalStorageState);
								if (externalStorageState == "mounted")
								{
									if (!Directory.Exists(this.savePath))
									{
										this.AddLog("savePath not exist, To Create Directory : " + this.savePath);
										Directory.CreateDirectory(this.savePath);
										if (Directory.Exists(this.savePath))
										{
											this.AddLog("Create Directory success!");
										}
										else
										{
											this.AddLog("Create Directory fail!");
											this.enableWriteExternalStorage = false;
										}
									}
									else
									{
										this.AddLog("savePath has existed, Directory : " + this.savePath);
									}
								}
								else
								{
									this.AddLog("android write photo in ExternalStorage is failed! reason:isExternalStorageEmulated is false");
									this.enableWriteExternalStorage = false;
								}
							}
							else
							{
								this.AddLog("android write photo in ExternalStorage is failed! reason:isExternalStorageEmulated is false");
								this.enableWriteExternalStorage = false;
							}
						}
					}
				}
			}
		}
	}

	public string GetSaveFolder()
	{
		return "MIRAMIRA";
	}

	public void AddLog(string newLog)
	{
		if (addLogCallback != null)
		{
			addLogCallback(newLog);
		}
		if (this.logText != null)
		{
			Text logLabel = this.logText;
			logLabel.text = logLabel.text + newLog + "\n";
		}
	}

	public void SetCameraRollSavePhotoCallback(CameraRollAccessObject.CameraRollSavePhotoCallback callback)
	{
		savePhotoCallback = callback;
	}

	public void SetCameraRollAddLogCallback(CameraRollAccessObject.CameraRollAddLogCallback callback)
	{
		addLogCallback = callback;
	}

	public bool GetEnableWriteExternalStorage()
	{
		return this.enableWriteExternalStorage;
	}
}
