/*
 * Shows one emotion icon at a time above this object. Awake maps ten string keys to prefab fields.
 * GenerateEmotion removes the current icon, creates the one for the key as a child at
 * emotionOffset, draws it one sorting order above this object's FlashScene and plays a sound
 * chosen by key. Pause and Restart only toggle the current icon's active state; the customization
 * screen uses Pause. With isDebugMode on, Start cycles through every key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EmotionController : MonoBehaviour
{
    public GameObject ase;
    public GameObject bikkuri;
    public GameObject hatena;
    public GameObject heart;
    public GameObject ikari;
    public GameObject kaminari;
    public GameObject kirakira;
    public GameObject komaru;
    public GameObject moyamoya;
    public GameObject onpu;

    /// <summary>
    /// Filled in Awake with fixed keys; GenerateEmotion looks prefabs up here and the debug loop
    /// iterates its keys.
    /// </summary>
    private Dictionary<string, GameObject> emotionDictionary = new Dictionary<string, GameObject>();
    public Vector3 emotionOffset;

    private GameObject currentEmotion;

    public bool isDebugMode;

    void Awake()
    {
        emotionDictionary.Add("ase", ase);
        emotionDictionary.Add("bikkuri", bikkuri);
        emotionDictionary.Add("hatena", hatena);
        emotionDictionary.Add("heart", heart);
        emotionDictionary.Add("ikari", ikari);
        emotionDictionary.Add("kaminari", kaminari);
        emotionDictionary.Add("kirakira", kirakira);
        emotionDictionary.Add("komaru", komaru);
        emotionDictionary.Add("moyamoya", moyamoya);
        emotionDictionary.Add("onpu", onpu);
    }

    public void GenerateEmotion(string emotionType)
    {
        // The previous icon is removed even when the key is unknown; in that case no icon is
        // created and the sound switch does nothing.
        RemoveEmotion();
        GameObject emotionPrefab;
        if (emotionDictionary.TryGetValue(emotionType, out emotionPrefab))
        {
            GameObject emotion = GameObject.Instantiate<GameObject>(emotionPrefab);
            emotion.transform.SetParent(transform);
            emotion.transform.localPosition = emotionOffset;
            emotion.transform.localScale = Vector3.one;
            // Both the prefab and this object need a FlashScene, so the icon draws just above the
            // object it belongs to.
            emotion.GetComponent<pellaNo.Rendering.FlashScene>().SetSortingOrder(GetComponent<pellaNo.Rendering.FlashScene>().LayerSortingOrder + 1);
            currentEmotion = emotion;
        }

        PlaySEByType(emotionType);
    }

    /// <summary>
    /// Several keys share a sound: "bikkuri", "heart" and "kirakira" all play "emotion_emb".
    /// </summary>
    private void PlaySEByType(string emotionType)
    {
        switch (emotionType)
        {
            case "ase":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_enjoy");
                break;
            case "bikkuri":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_emb");
                break;
            case "hatena":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_anoy");
                break;
            case "heart":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_emb");
                break;
            case "ikari":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_angry");
                break;
            case "kaminari":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_angry");
                break;
            case "kirakira":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_emb");
                break;
            case "komaru":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_cry");
                break;
            case "moyamoya":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_anoy");
                break;
            case "onpu":
                KwAudioManager.GetInstance().PlayAudioByName("emotion_enjoy");
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// currentEmotion is not set to null here; once Unity destroys the object, the null checks in
    /// Pause and Restart treat it as null.
    /// </summary>
    public void RemoveEmotion()
    {
        if (currentEmotion != null)
        {
            Destroy(currentEmotion);
        }
    }

    public void RestartEmotion()
    {
        if (currentEmotion != null)
        {
            currentEmotion.gameObject.SetActive(true);
        }
    }

    public void PauseEmotion()
    {
        if (currentEmotion != null)
        {
            currentEmotion.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Runs as a coroutine and returns at once when isDebugMode is off. Otherwise it shows each key
    /// for 1.5 seconds, so a pass over all ten keys takes 15 seconds, and it repeats while the flag
    /// stays on.
    /// </summary>
    IEnumerator Start()
    {
        while (isDebugMode)
        {
            foreach (string key in emotionDictionary.Keys)
            {
                GenerateEmotion(key);
                yield return new WaitForSeconds(1.5f);
            }
        }
    }
}
