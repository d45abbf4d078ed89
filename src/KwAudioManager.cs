/*
 * Manages game audio as one persistent instance: it owns BGM, SE, jingle and ambient sources and
 * switches the shared mixer between named snapshots to pick which layer is audible. Awake
 * registers the first instance, starts the mixer muted, and indexes the clip and per-scene BGM
 * lists by name. Clips are played through PlayAudioByName, which sends each clip to its source by
 * type and records the current BGM. Scene changes call PreSceneChange to fade to ambient and then
 * ChangeSceneBGM to fade back and start the new scene's BGM. The playAmbient flag tells a finished
 * jingle which snapshot to return to.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;
using pellaNo.Manager;
using pellaNo.Objects;

//音声用Manager 
public class KwAudioManager : MonoBehaviour 
{//シングルトンパターン 
 //音源用Mixer
	public AudioMixer mixer;
 
	//BGM音源用Source
	public AudioSource bgmSource;
 
	//SE音源用Source
	public AudioSource seSource;

	// 環境音用
	public AudioSource ambientSource;

	// ジングル音用
	public AudioSource jingleSource;
 
	//Default用スナップショット(BGM用)
	public AudioMixerSnapshot defaultSnapShot;

	// SE用スナップショット
	public AudioMixerSnapshot playSESnapShot;

	// ジングル用スナップショット
	public AudioMixerSnapshot playJingleSnapShot;

	// 環境音用スナップショット
	public AudioMixerSnapshot playAmbientSnapShot;

	// ミュート用スナップショット
	public AudioMixerSnapshot muteSnapShot;
 
	//ゲーム中に使用する音源クリップのリスト 
	public AudioContent[] contentList;

	/// <summary>
	/// Per-scene BGM entries, indexed by locationSceneName in Awake.
	/// </summary>
	public LocationBGM[] locationBGMList;

	/// <summary>
	/// Snapshot last transitioned to; ChangeSnapShot blends from it to the next one.
	/// </summary>
	private AudioMixerSnapshot currentSnapShot;

	private static KwAudioManager sharedInstance;

	/// <summary>
	/// Name of the BGM clip last started through PlayAudioByName; scene changes compare against it
	/// to skip replaying the same track.
	/// </summary>
	private string currentBGM = string.Empty;

	public float fadeDuration = 5.0f; 

	public float waitDuration = 5.0f;

	private Dictionary<string, AudioContent> contentDictionary = new Dictionary<string, AudioContent>();

	private Dictionary<string, LocationBGM> locationBGMDictionary = new Dictionary<string, LocationBGM>();

	private bool playAmbient = false;

	/// <summary>
	/// Countdown in seconds read by Update; timedAction fires once it drops below zero.
	/// </summary>
	private float timer = 0;
	private System.Action timedAction;

	public string CurrentBGM
	{
		get{ return currentBGM; }
	}

	public static KwAudioManager GetInstance()
	{
		return sharedInstance;
	}
 
	//awake時処理 
	void Awake()
	{	//重複チェック
		// A later copy, for example from reloading a scene that holds this object, destroys itself
		// so only the first instance stays.
		if(sharedInstance != null)
		{
			Destroy(gameObject);
			return;
		}

		sharedInstance = this;
		DontDestroyOnLoad(gameObject);

		//defaultのスナップショットへ変更
		currentSnapShot = defaultSnapShot;
		// The mixer starts on the mute snapshot, reached after 0.1 seconds.
		ChangeSnapShot(AudioClipType.MUTE, 0.1f);
		
		//BGM登録
		foreach(var content in contentList)
		{
			// Dictionary.Add throws on a repeated name, so every clip name and scene name in the
			// lists must be unique.
			contentDictionary.Add(content.name, content);
		}

		foreach(var list in locationBGMList)
		{
			locationBGMDictionary.Add(list.locationSceneName, list);
		}
	}

	public void ToggleAudio(bool status)
	{
		if(status)
		{
			ChangeSnapShot(AudioClipType.BGM, 0);
			bgmSource.Play();
		}
		else
		{
			ChangeSnapShot(AudioClipType.MUTE, 0);
			bgmSource.Stop();
		}
	}

	// delayした後にshapSnotさせる時に使用 
	IEnumerator DelayedChangeSnapShot(AudioClipType type, float delay, float duration)
	{
		yield return new WaitForSeconds(delay);
		ChangeSnapShot(type, duration);
	}
	
	// Snapshotを変更する２ 
	public void ChangeSnapShot(AudioClipType type, float duration)
	{
		// A type not covered by the switch falls back to the default (BGM) snapshot.
		AudioMixerSnapshot shotToChange = defaultSnapShot;

		switch(type)
		{
		case AudioClipType.BGM:
			shotToChange = defaultSnapShot;
			break;
		case AudioClipType.JINGLE:
			shotToChange = playJingleSnapShot;
			break;
		case AudioClipType.AMBIENT:
			shotToChange = playAmbientSnapShot;
			break;
		case AudioClipType.SE:
			shotToChange = playSESnapShot;
			break;
		case AudioClipType.MUTE:
			shotToChange = muteSnapShot;
			break;
		}

		//指定されたスナップショットに変更
		mixer.TransitionToSnapshots(new AudioMixerSnapshot[] {currentSnapShot, shotToChange}, new float[] {0, 1}, duration);
		currentSnapShot = shotToChange;
	}

	public void PreSceneChange(string sceneName, float duration = 3.0f)
	{
		// Scenes without a BGM entry are ignored and the mixer is left as it is.
		if(!locationBGMDictionary.ContainsKey(sceneName))
		{
			return;
		}

		LocationBGM bgm = locationBGMDictionary[sceneName];	
		if(currentBGM == bgm.BGMName)
		{
			return;
		}
		
		ChangeSnapShot(AudioClipType.AMBIENT, duration);
	}

	public void ChangeSceneBGM(string sceneName, float delay, float duration = 3.0f)
	{
		if(!locationBGMDictionary.ContainsKey(sceneName))
		{
			return;
		}

		LocationBGM bgm = locationBGMDictionary[sceneName];

		StopCoroutine("DelayedPlayAmbient");
		StopCoroutine("DelayedPlayBGM");

		if(!locationBGMDictionary.ContainsKey(sceneName))
		{
			return;
		}

		if(currentBGM != bgm.BGMName)
		{
			// The sequence waits for delay, then fades to the BGM snapshot over duration and
			// starts the clip. For example, delay 1 and duration 3 means the fade starts at 1 s
			// and ends at 4 s.
			StartCoroutine(ChangeSceneBGMSequence(bgm, delay, duration));
		}
	}

	void Update()
	{
		if(timedAction == null)
		{
			return;
		}
		
		timer -= Time.deltaTime;
		// Each timed action sets a new timer and action itself, so they alternate instead of
		// firing on every frame.
		if(timer < 0 && timedAction != null)
		{
			timedAction();
		}
	}

	IEnumerator ChangeSceneBGMSequence(LocationBGM bgm, float delay, float duration = 3.0f)
	{
		// Clearing the timed action stops any ambient/BGM alternation that is still pending.
		timedAction = null;
		timer = 0;
		yield return new WaitForSeconds(delay);
		ChangeSnapShot(AudioClipType.BGM, duration);
		PlayAudioByName(bgm.BGMName);
	}

	void DelayedPlayAmbient(LocationBGM bgm)
	{
		if(!string.IsNullOrEmpty(bgm.ENVName))
		{
			ChangeSnapShot(AudioClipType.AMBIENT, fadeDuration);
		}

		timer = this.GetDurationByName(bgm.ENVName) + fadeDuration;
		timedAction = () => 
		{
			DelayedPlayBGM(bgm);	
		};
	}

	void DelayedPlayBGM(LocationBGM bgm)
	{
		if(!string.IsNullOrEmpty(bgm.BGMName))
		{
			ChangeSnapShot(AudioClipType.BGM, fadeDuration);
		}

		timer = this.GetDurationByName(bgm.BGMName) + fadeDuration;
		timedAction = () => 
		{
			DelayedPlayAmbient(bgm);
		};
	}

	private float GetDurationByName(string name)
	{
		AudioContent content;
		if(contentDictionary.TryGetValue(name, out content))
		{
			return content.duration;
		}

		// Clips not in the list count as 90 seconds long, so with fadeDuration 5 the timer becomes
		// 95.
		return 90; // let's do 90 sec if timer not implemented
	}

	public AudioContent PlayAudioByName(string name)
	{
		// Returns null and plays nothing when there is no config manager or audio is switched off
		// in it.
		if(KwConfigManager.GetInstance() == null || !KwConfigManager.GetInstance().AudioSetting)
		{
			return null;
		}

		AudioContent content = null;

		contentDictionary.TryGetValue(name, out content);

		if(content != null)
		{
			switch(content.type)
			{
			case AudioClipType.BGM:
				// Only BGM clips change currentBGM; playAmbient is cleared here and set by ambient
				// clips.
				currentBGM = name;
				PlayBGM(content.clip);
				playAmbient = false;
				break;
			case AudioClipType.SE:
				PlaySE(content.clip, content.duration);
				break;
			case AudioClipType.JINGLE:
				PlayJingle(content.clip, content.duration);
				break;
			case AudioClipType.AMBIENT:
				PlayAmbient(content.clip);
				playAmbient = true;
				break;
			}
		}

		return content;
	}

	void PlayBGM(AudioClip clip)
	{
		bgmSource.clip = clip;
		bgmSource.Play();
	}

	public IEnumerator PlayBGMRoutine(string bgmName)
	{
		AudioContent content = null;

		if(bgmName != null)
		{
			contentDictionary.TryGetValue(bgmName, out content);
		}

		if(content != null)
		{
			// Fades to ambient over 0.3 s and waits for that fade, then jumps straight to the BGM
			// snapshot as the new clip starts. This path skips the audio-setting check.
			ChangeSnapShot(AudioClipType.AMBIENT, 0.3f);

			yield return new WaitForSeconds(0.3f);

			ChangeSnapShot(AudioClipType.BGM, 0.001f);
			PlayBGM(content.clip);
		}
	}
	
	void PlaySE(AudioClip clip, float duration)
	{
		// Each sound effect plays on its own clone of seSource, so effects can overlap. The clone
		// is parented here and destroyed after the clip's listed duration.
		GameObject gObj = Instantiate(seSource.gameObject);
		gObj.GetComponent<AudioSource>().clip = clip;
		gObj.GetComponent<AudioSource>().Play();
		gObj.transform.SetParent(this.transform);
		Destroy(gObj, duration);
	}

	void PlayJingle(AudioClip clip, float duration)
	{
		ChangeSnapShot(AudioClipType.JINGLE, 0.1f);
		// After the jingle's duration the mixer goes back to ambient or BGM, depending on what was
		// last played, over 0.3 s. For example, a duration of 4 starts the return at 4 s and ends
		// it at 4.3 s.
		StartCoroutine(DelayedChangeSnapShot((playAmbient)?AudioClipType.AMBIENT:AudioClipType.BGM, duration, 0.3f));
		jingleSource.clip = clip;
		jingleSource.Play();
	}

	void PlayAmbient(AudioClip clip)
	{
		ambientSource.clip = clip;
		ambientSource.Play();
	}
}
