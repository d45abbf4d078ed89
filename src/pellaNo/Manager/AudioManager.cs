/*
 * Plays, pauses, mutes and destroys Unity audio sources, each created on its own GameObject and
 * tracked in a static dictionary under a string key. Sound files and categories are first
 * registered by id, so the id-based Play, PlayCategory and PlayInterrupt overloads can find a clip
 * name and load it from "audio/" under Resources. OnUpdate polls every tracked source each frame
 * and raises AudioComplete on any that is neither playing nor paused. Callbacks on that event
 * either destroy the finished source or resume the sounds that PlayInterrupt paused. The
 * pausedSources set is what keeps a paused source from being treated as finished.
 */
using System;
using System.Collections.Generic;
using pellaNo;
using UnityEngine;
using pellaNo.DataStructures;
using pellaNo.Objects;

namespace pellaNo.Manager
{
    // 1 instance of the AudioManager class at a time; derives from Singleton class. 
    public class AudioManager : gtStaticComponent<AudioManager>
    {
        //-----------------------------------------------------------------------------
        public static readonly int kAudioManagerSaveTypeId =
            gtHelpers.FourCC("ADMG");

        /// <summary>
        /// Paired with kAudioManagerSaveTypeId as identifiers for this manager's saved data;
        /// neither is read in this class.
        /// </summary>
        public static readonly int kAudioManagerSaveVersion = 1;
        //-----------------------------------------------------------------------------

        private List<SoundFile> soundFiles = new List<SoundFile>();
        /// <summary>
        /// Both registries are searched linearly and allow duplicates, so lookups by id always take
        /// the first matching entry.
        /// </summary>
        private List<SoundCategory> soundCategories = new List<SoundCategory>();

        // Tells us whether sound is on or muted. 
        bool m_soundOn = true;

        // AudioSource is attached to a gameObject. gameobject is attached to the object. 
        // Key is audioID, Value is audioSource for easy searching. 
        private static Dictionary<string, AudioResource> audioSources = new Dictionary<string, AudioResource>();
        /// <summary>
        /// Both collections are static, so they are shared by every instance and outlive any one of
        /// them; this set holds AudioSource references rather than keys.
        /// </summary>
        private static HashSet<AudioSource> pausedSources = new HashSet<AudioSource>();

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        // During Runtime called once per frame. 
        protected override void OnUpdate()
        {
            // Raise the completion event for every sound that has stopped playing. 
            List<AudioResource> resources = new List<AudioResource>(audioSources.Values);
            // The values are copied first because AudioComplete callbacks such as AudioDestroy
            // remove dictionary entries, and changing a Dictionary while enumerating it throws.
            for (int i = 0; i < resources.Count; i++)
            {
                AudioResource resource = resources[i];
                // Fires every frame for each registered source that is not playing, including
                // stopped ones but not paused ones, so callbacks that must run once rely on the
                // source being destroyed on the first call.
                if (resource != null && resource.audioSource && !resource.audioSource.isPlaying && !pausedSources.Contains(resource.audioSource))
                {
                    resource.RaiseEvent(EAudioEvent_Type.AudioComplete);
                }
            }
        }

        public void AddLoadedSound(string fileName)
        {
            var loadedSoundFile = new SoundFile();
            // The id is hashed from the full name with extension, while the stored name drops
            // ".mp3" so it can be used as a Resources path; "door.mp3" is played by
            // Hash("door.mp3") and loaded from "audio/door".
            loadedSoundFile.soundId = gtHelpers.Hash(fileName);
            loadedSoundFile.name = fileName.Replace(".mp3", string.Empty);
            soundFiles.Add(loadedSoundFile);
        }

        public void AddSoundCategory(int categoryId)
        {
            var category = new SoundCategory();
            category.id = categoryId;
            // A zero id means the category has no music or ambience, and PlayCategory skips that
            // part.
            category.musicId = 0;
            category.ambientId = 0;
            soundCategories.Add(category);
        }

        public void AddSoundCategoryMusic(int categoryId, int musicId)
        {
            // SoundCategory is a reference type, since GetSoundCategory can return null, so the
            // change made through the local variable persists in the list; an unknown categoryId
            // is silently ignored.
            for (int index = 0; index < soundCategories.Count; index++)
            {
                SoundCategory category = soundCategories[index];
                if (category.id == categoryId)
                {
                    category.musicId = musicId;
                    break;
                }
            }
        }

        public void AddSoundCategoryAmbient(int categoryId, int ambientId)
        {
            for (int index = 0; index < soundCategories.Count; index++)
            {
                SoundCategory category = soundCategories[index];
                if (category.id == categoryId)
                {
                    category.ambientId = ambientId;
                    break;
                }
            }
        }

        public void Play(int soundID)
        {
            var filename = GetSoundFileName(soundID);
            if (filename != null)
            {
                var audioClip = Resources.Load("audio/" + filename) as AudioClip;
                // The key is the id as text, so asking for the same id while its source is still
                // alive does nothing; a finished non-looping copy is destroyed by its completion
                // callback, after which the id can play again.
                Play(soundID.ToString(), audioClip, Vector3.zero,
                     false, null, true, 1f, 1f);
            }
        }

        public void PlayCategory(int categoryId)
        {
            var category = GetSoundCategory(categoryId);
            if (category != null)
            {
                if (category.musicId != 0)
                {
                    var filename = GetSoundFileName(category.musicId);
                    var audioClip = Resources.Load("audio/" + filename) as AudioClip;
                    // Music uses the category id as key and ambience a suffixed key, so both can
                    // play together.
                    Play(categoryId.ToString(), audioClip, Vector3.zero,
                         true, null, true, 1f, 1f);
                }
                if (category.ambientId != 0)
                {
                    var filename = GetSoundFileName(category.ambientId);
                    var audioClip = Resources.Load("audio/" + filename) as AudioClip;
                    Play(categoryId.ToString() + "_ambient", audioClip, Vector3.zero,
                         true, null, true, 1f, 1f);
                }
            }
        }

        public void PlayInterrupt(int soundID)
        {
            var filename = GetSoundFileName(soundID);
            if (filename != null)
            {
                var audioClip = Resources.Load("audio/" + filename) as AudioClip;
                PlayInterrupt(soundID.ToString(), audioClip, Vector3.zero,
                              false, null, true, 1f, 1f);
            }
        }

        public void PlayInterrupt(string audioKeyName, AudioClip clip, Vector3 position, bool loop = false, Transform parent = null, bool destroy = true, float volume = 1, float pitch = 1)
        {
            // Pausing runs before the new sound starts, so the new source is not in pausedSources.
            PauseAll();

            Play(audioKeyName, clip, position, loop, parent, destroy, volume, pitch);

            AudioResource audio;
            // The else branch covers a clip that failed to load, and an already live key, which
            // Play left untouched and PauseAll just paused; both cases resume everything at once.
            if (audioSources.TryGetValue(audioKeyName, out audio) && !pausedSources.Contains(audio.audioSource))
            {
                // UnpauseAll also reaches this finished source, but a finished sound is not
                // paused, so it stays stopped. A kept (destroy false) sound raises its completion
                // every frame, so only the first one resumes the others.
                bool resumed = false;
                audio.AddCallback(EAudioEvent_Type.AudioComplete, (gtEvent pEvent) => { if (!resumed) { resumed = true; UnpauseAll(pEvent); } });
            }
            else
            {
                UnpauseAll();
            }
        }

        public void Play(string audioKeyName, AudioClip clip, Vector3 position, bool loop = false, Transform parent = null, bool destroy = true, float volume = 1, float pitch = 1)
        {
            AudioResource result = null;
            // A key whose source is still alive is kept as it is and every argument is ignored; a
            // key whose source was destroyed by Unity only leaves a stale entry, which is removed
            // so the key can be reused.
            if (audioSources.TryGetValue(audioKeyName, out result))
            {
                if (result.audioSource)
                {
                    return;
                }

                Destroy(audioKeyName);
            }

            // Skip invalid clips. 
            if (!clip)
            {
                return;
            }

            // Attach the sound to an empty gameobject and location, like an object. 
            GameObject soundObject = new GameObject(audioKeyName + "_" + clip.name);
            soundObject.transform.position = position;

            if (parent)
            {
                soundObject.transform.parent = parent;
            }


            // Add the audioSource and clip each for each soundObject 
            AudioSource audioSource = soundObject.AddComponent<AudioSource>();
            audioSource.clip = clip;
            // The requested volume is stored in the AudioResource even while muted, so SoundOn can
            // restore it later.
            audioSource.volume = m_soundOn ? volume : 0.0f;
            audioSource.pitch = pitch;
            audioSource.loop = loop;
            audioSource.Play();

            AudioResource resource = new AudioResource(audioSource, volume);
            audioSources.Add(audioKeyName, resource);

            // Looping sounds, and sounds asked not to be destroyed, stay registered after they
            // stop, and OnUpdate keeps raising AudioComplete on them.
            if (!loop && destroy)
            {
                resource.AddCallback(EAudioEvent_Type.AudioComplete, AudioDestroy, audioKeyName);
            }
        }

        public void AudioDestroy(gtEvent pEvent)
        {
            // The key is passed as user data when Play registers this callback.
            string audioKeyName = (string)pEvent.UserData;
            if (string.IsNullOrEmpty(audioKeyName))
            {
                return;
            }
            Destroy(audioKeyName);
        }

        public void Play(string audioKeyName, AudioClip clip, Transform emitter, bool loop = false, Transform parent = null, bool destroy = true, float volume = 1, float pitch = 1)
        {
            AudioResource result = null;
            // Unlike the position overload, this one always replaces an existing entry, even one
            // that is still playing.
            if (audioSources.TryGetValue(audioKeyName, out result))
            {
                Destroy(audioKeyName);
            }

            // Skip invalid clips. 
            if (!clip)
            {
                return;
            }

            // Attach the sound to an empty gameobject, like an object. 
            GameObject soundObject = new GameObject(audioKeyName + "_" + clip.name);
            // The position is copied before reparenting; setting transform.parent keeps world
            // position, so a given parent takes over from the emitter while the sound still starts
            // where the emitter was.
            soundObject.transform.position = emitter.position;
            soundObject.transform.parent = emitter;

            if (parent)
            {
                soundObject.transform.parent = parent;
            }

            // Add the audioSource and clip each for each soundObject 
            AudioSource audioSource = soundObject.AddComponent<AudioSource>();
            audioSource.clip = clip;
            audioSource.volume = m_soundOn ? volume : 0.0f;
            audioSource.pitch = pitch;
            audioSource.loop = loop;
            audioSource.Play();

            AudioResource resource = new AudioResource(audioSource, volume);
            audioSources.Add(audioKeyName, resource);

            if (!loop && destroy)
            {
                resource.AddCallback(EAudioEvent_Type.AudioComplete, AudioDestroy, audioKeyName);
            }
        }

        public void Destroy(string audioKeyName)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            // Unity's bool test is false for a destroyed component, so a dead source is only
            // dropped from the dictionary.
            if (result.audioSource)
            {
                // The source is removed from the paused set before it is destroyed so the set
                // holds no dead references.
                pausedSources.Remove(result.audioSource);
                GameObject goHandle = result.audioSource.transform.gameObject;
                UnityEngine.Object.Destroy(result.audioSource);

                if (goHandle)
                {
                    UnityEngine.Object.Destroy(goHandle);
                }
            }
            audioSources.Remove(audioKeyName);
        }

        public void DestroyAll()
        {
            // Keys are copied because Destroy removes entries during the loop.
            foreach (string key in new List<string>(audioSources.Keys))
            {
                Destroy(key);
            }
            audioSources.Clear();
        }


        public bool IsPlaying(string audioKeyName)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                // An unknown key reports false.
                return false;
            }
            return result.audioSource.isPlaying;
        }

        public void Pause(string audioKeyName)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            // A dead source found here is unregistered instead of paused; the same cleanup appears
            // in every per-key setter below.
            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }
            result.audioSource.Pause();
            // Marking the source as paused keeps OnUpdate from raising AudioComplete on it.
            pausedSources.Add(result.audioSource);
        }

        public void Unpause(string audioKeyName)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }
            // Resumes from the paused position; a sound that was stopped stays stopped.
            result.audioSource.UnPause();
            pausedSources.Remove(result.audioSource);
        }

        public void PauseAll()
        {
            foreach (string key in new List<string>(audioSources.Keys))
            {
                Pause(key);
            }
        }

        /// <summary>
        /// The event parameter lets this be registered as an AudioComplete callback, as
        /// PlayInterrupt does; it is not read.
        /// </summary>
        public void UnpauseAll(gtEvent pEvent = null)
        {
            foreach (string key in new List<string>(audioSources.Keys))
            {
                Unpause(key);
            }
        }

        public void Stop(string audioKeyName, bool stopResume = false)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }

            // A paused source reports isPlaying false, so without stopResume a paused source is
            // left as it is.
            if (result.audioSource.isPlaying)
            {
                // The entry stays registered; on the next frame OnUpdate sees it stopped and
                // raises AudioComplete, which destroys it if Play registered AudioDestroy.
                result.audioSource.Stop();
            }

            else if (stopResume)
            {
                // The source leaves the paused set and Play is called on it again.
                pausedSources.Remove(result.audioSource);
                result.audioSource.Play();
            }
        }

        public void StopAll()
        {
            // Keys are copied because Stop can call Destroy, which removes entries.
            foreach (string key in new List<string>(audioSources.Keys))
            {
                Stop(key);
            }
        }

        public void IncrementVolume(string audioKeyName, float value)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }

            // The stored volume changes even while muted and is not bounded here; at 0.5 plus 0.25
            // it becomes 0.75, applied now if sound is on, or otherwise at SoundOn.
            result.volume += value;
            if (m_soundOn)
            {
                result.audioSource.volume = result.volume;
            }
        }

        public void SetVolume(string audioKeyName, float newVolume)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }

            result.volume = newVolume;
            if (m_soundOn)
            {
                result.audioSource.volume = result.volume;
            }
        }

        public void IncrementPitch(string audioKeyName, float value)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }

            // Pitch is applied to the source directly and kept nowhere else, so muting does not
            // affect it.
            result.audioSource.pitch += value;
        }

        public void SetPitch(string audioKeyName, float newPitch)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return;
            }

            if (!result.audioSource)
            {
                Destroy(audioKeyName);
                return;
            }

            result.audioSource.pitch = newPitch;
        }

        public AudioResource GetAudioSource(string audioKeyName)
        {
            AudioResource result = null;
            if (!audioSources.TryGetValue(audioKeyName, out result))
            {
                return null;
            }
            if (!result.audioSource)
            {
                // The stale entry is removed but the resource is still returned, so callers test
                // its audioSource before use.
                Destroy(audioKeyName);
            }
            return result;
        }

        public void SoundOff()
        {
            // The flag also makes later Play calls and volume setters keep the source at zero
            // while storing the requested volume.
            m_soundOn = false;
            List<AudioResource> resources = new List<AudioResource>(audioSources.Values);
            for (int i = 0; i < resources.Count; i++)
            {
                AudioResource resource = resources[i];
                if (resource != null && resource.audioSource && resource != null)
                {
                    resource.audioSource.volume = 0.0f;
                }
            }
        }

        public void SoundOn()
        {
            m_soundOn = true;
            List<AudioResource> resources = new List<AudioResource>(audioSources.Values);
            for (int i = 0; i < resources.Count; i++)
            {
                AudioResource resource = resources[i];
                if (resource != null && resource.audioSource && resource != null)
                {
                    // The stored per-source volume is restored, including changes made while
                    // muted.
                    resource.audioSource.volume = resource.volume;
                }
            }
        }

        private string GetSoundFileName(int soundID)
        {
            foreach (SoundFile soundFile in soundFiles)
            {
                if (soundFile.soundId == soundID)
                {
                    return soundFile.name;
                }
            }
            // Null means the id was never registered through AddLoadedSound.
            return null;
        }

        private SoundCategory GetSoundCategory(int categoryId)
        {
            // Search for the category 
            for (int index = 0; index < soundCategories.Count; index++)
            {
                SoundCategory category = soundCategories[index];
                if (category.id == categoryId)
                {
                    return category;
                }
            }
            return null;
        }
    }
}
