/*
 * Keeps three on/off settings, audio, battery-saving and push alerts, and stores them in
 * PlayerPrefs as 1 or 0. Initialize creates the single instance and loads the saved values, then
 * passes each one through its toggle so the audio manager, frame rate and vsync match what was
 * saved. Every toggle sets its field, applies its side effect and then rewrites all three keys.
 * GetInstance returns null until Initialize has run.
 */
using UnityEngine;


public class KwConfigManager
{
	#region 	M E M B E R S "" "" 


	// PlayerPrefs名
	private const string AUDIO_SETTING = "audio_setting";
	private const string BATTERY_SETTING = "battery_setting";
	private const string PUSH_ALERT_SETTING = "push_alert_setting";


	private static KwConfigManager instance;


	// 音設定
	private bool audioSetting = default(bool);
	public bool AudioSetting { get{ return audioSetting; } }

	// バッテリーセーフモード
	private bool batterySafeMode = default(bool);
	public bool BatterySafeMode { get{ return batterySafeMode; } }

	// プッシュ通知設定
	private bool pushAlertSetting = default(bool);
	public bool PushAlertSetting { get{ return pushAlertSetting; } }

	#endregion


	/// <summary>
	/// コンストラクタ
	/// </summary>
	public KwConfigManager ()
	{
		
	}


	public static void Initialize()
	{
		instance = new KwConfigManager();
		instance.LoadSaveData();
	}


	/// <summary>
	/// インスタンスの取得
	/// </summary>
	public static KwConfigManager GetInstance()
	{
		return instance;
	}


	/// <summary>
	/// セーブデータの読み込み
	/// </summary>
	private void LoadSaveData()
	{
		// 音の設定を読み込み
		int raw_audioSetting = PlayerPrefs.GetInt(AUDIO_SETTING, 1);
		// Audio defaults to on (1) when the key was never saved; any stored value other than 1
		// reads as off.
		audioSetting = (raw_audioSetting == 1) ? true : false;

		// バッテリーセーフモード
		int raw_batterySafeMode = PlayerPrefs.GetInt(BATTERY_SETTING, 0);
		batterySafeMode = (raw_batterySafeMode == 1) ? true : false;

		// プッシュ通知設定
		// Read before the toggles below, as each of them saves all three settings.
		int raw_pushAlertSetting = PlayerPrefs.GetInt (PUSH_ALERT_SETTING, 0);
		pushAlertSetting = (raw_pushAlertSetting == 1) ? true : false;

		// 音の設定を反映
		ToggleAudio(audioSetting);
		// バッテリーセーフモードを反映
		ToggleBatterySafeMode(batterySafeMode);
		TogglePushAlert (pushAlertSetting);

	}


	/// <summary>
	/// セーブデータ更新
	/// </summary>
	public void SaveConfig()
	{
		PlayerPrefs.SetInt(AUDIO_SETTING, (audioSetting ? 1 : 0));
		PlayerPrefs.SetInt(BATTERY_SETTING, (batterySafeMode ? 1 : 0));
		PlayerPrefs.SetInt(PUSH_ALERT_SETTING, (pushAlertSetting ? 1 : 0));

		PlayerPrefs.Save();
	}

	/// <summary>
	/// プッシュ通知設定の切り替え
	/// </summary>
	public void TogglePushAlert (bool status)
	{
		pushAlertSetting = status;

		SaveConfig();
	}


	/// <summary>
	/// 音設定の切り替え
	/// </summary>
	public void ToggleAudio(bool status)
	{
		audioSetting = status;

		KwAudioManager.GetInstance().ToggleAudio(audioSetting);

		SaveConfig();
	}


	/// <summary>
	/// バッテリーセーフモードの切り替え
	/// </summary>
	public void ToggleBatterySafeMode(bool status)
	{
		batterySafeMode = status;

		// Battery mode gives 30 fps with vSyncCount 2, otherwise 60 fps with vSyncCount 1; on a 60
		// Hz display both pairs agree, since 60 / 2 is 30.
		Application.targetFrameRate = (batterySafeMode) ? 30 : 60;
		QualitySettings.vSyncCount = (batterySafeMode) ? 2 : 1;

		SaveConfig();
	}
}
