/*
 * Awake loads every AudioItem from Resources into a table keyed by name, and AudioManagerItems in
 * the scene register one AudioSource per AudioSourceTypes value. Each play request goes through
 * CanPlaySound, which resolves a name to its item, the source registered for its type, and its
 * clip. One-shot sounds play through PlayOneShot on that shared source. Looped music and effects
 * each get a new child AudioSource copied from it, tracked by name until StopLooped destroys it.
 * Voice clips duck every looped source for their length, and Update advances queued sequences clip
 * by clip.
 */
using DG.Tweening;
using DRARITEC.Generic.Extensions;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityDI;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement
{
    public class AudioManager : MonoBehaviour
    {
        [SerializeField]
        private List<AudioManagerItem> _audioManagerItems;
        /// <summary>
        /// Awake overwrites this list with what it loads from Resources, so entries set in the
        /// inspector are not kept.
        /// </summary>
        [SerializeField]
        private List<AudioItem> _audioItems;
        [SerializeField]
        private AudioMixer _mixer;

        /// <summary>
        /// Holds one source per type, and a later RegisterItem for the same type replaces the
        /// earlier source.
        /// </summary>
        private Dictionary<AudioSourceTypes, AudioSource> _audioSourcesDictionary = new Dictionary<AudioSourceTypes, AudioSource>();
        private List<AudioManagerItem> _musicSourceItems = new List<AudioManagerItem>();
        /// <summary>
        /// Names passed to PlaySound, kept so StopAllCurrentSounds knows what to stop. A name is
        /// added once per play.
        /// </summary>
        private List<string> _currentPlaySounds;
        private string _activeMusic = string.Empty;
        private string _activeLoop = string.Empty;
        /// <summary>
        /// Active sequences, polled every frame by Update and removed once their last id has been
        /// started.
        /// </summary>
        private List<AudioQueue> _audioQueues = new List<AudioQueue>();
        private Dictionary<string, AudioItem> _audioItemsDictionary = new Dictionary<string, AudioItem>();
        /// <summary>
        /// Keyed by sound name. Each value is a separate looping AudioSource that
        /// PlayLoopedSoundOnSource created and parented under this manager.
        /// </summary>
        private Dictionary<string, AudioSource> _loopedAudioSourcesDictionary = new Dictionary<string, AudioSource>();
        /// <summary>
        /// Wall-clock start time of each PlaySoundExclusive sound, used to refuse a replay before
        /// the clip has run its full length.
        /// </summary>
        private Dictionary<string, TimeSpan> _singleAudioClips  = new Dictionary<string, TimeSpan>();

        [Dependency]
        public PersistentData PersistentData { private get; set; }

        private void Awake()
        {
            var languge = UnityUi.Localization.Localization.language;

            string pathToSoundEffectResources = "Audio/";
            _currentPlaySounds = new List<string>();
            _audioItems = Resources.LoadAll<AudioItem>(pathToSoundEffectResources).ToList();
            List<AudioItem> russianVoice = null;

            // Only the exact string "Russian" selects the Russian voice folder, and every other
            // language falls back to the English one.
            if (languge == "Russian")
            {
                russianVoice = Resources.LoadAll<AudioItem>("RussianVoice/").ToList();
            }
            else
            {
                russianVoice = Resources.LoadAll<AudioItem>("EnglishVoice/").ToList();
            }

            if (!russianVoice.IsEmpty())
            {
                _audioItems.AddRange(russianVoice);
            }

            foreach (var item in _audioItems)
            {
                // When two items share a name, the one loaded last wins, so a voice item replaces
                // an effect of the same name.
                _audioItemsDictionary[item.name] = item;
            }
        }

        private void Update()
        {
            // Uses an index loop rather than foreach because CheckAudioQueue may remove the queue
            // being checked. When that happens, the next queue shifts into slot i and waits until
            // the next frame to be checked.
            for(int i = 0; i < _audioQueues.Count; i++)
            {
                CheckAudioQueue(_audioQueues[i]);
            }
        }

        public void RegisterItem(AudioManagerItem audioManagerItem)
        {
            AudioSourceTypes audioSourceType = audioManagerItem.AudioSourceType;
            if (audioSourceType == AudioSourceTypes.MenuMusic || audioSourceType == AudioSourceTypes.SlideMusic || audioSourceType == AudioSourceTypes.MinigameMusic)
            {
                _musicSourceItems.Add(audioManagerItem);
            }
            _audioManagerItems.Add(audioManagerItem);
            _audioSourcesDictionary[audioSourceType] = audioManagerItem.AudioSource;
        }

        public void UnregisterItem(AudioManagerItem audioManagerItem)
        {
            _audioManagerItems.Remove(audioManagerItem);
            _audioSourcesDictionary.Remove(audioManagerItem.AudioSourceType);
        }

        public void ChangeAudioPreset(string name)
        {
            AudioMixerSnapshot snap = _mixer.FindSnapshot(name);
            snap.TransitionTo(1f);
        }


        public void PlaySound(string soundName)
        {
            if(!PersistentData.IsSoundEnabled)
            {
                return;
            }

            AudioClip clip;
            var canPlay = CanPlaySound(soundName, out AudioSource source, out clip);

            if (!canPlay)
            {
                return;
            }

            if (canPlay && !string.IsNullOrEmpty(soundName))
            {
                _currentPlaySounds.Add(soundName);
            }

            // Looks up which type the source was registered under. If several types share one
            // source, the first pair enumerated wins.
            var type = _audioSourcesDictionary.FirstOrDefault(x => x.Value == source).Key;
            // Voice ducking: each looped source fades to 0.25 at once, and a second tween, delayed
            // by the clip length, raises it back to 1. For a 3 s line, the loops drop between 0
            // and 0.5 s and climb again between 3 and 3.5 s.
            if(type == AudioSourceTypes.MenuVoice || type == AudioSourceTypes.MinigameVoice || type == AudioSourceTypes.SlideVoice)
            {
                foreach(var item in _loopedAudioSourcesDictionary)
                {
                    FadeAudioSource(item.Value, 0.25f,0);
                    FadeAudioSource(item.Value, 1, clip.length);
                }
            }

            // PlayOneShot lets several clips overlap on the one shared source.
            source.PlayOneShot(clip);
        }

        public void StopSound(string soundName)
        {
            if(!PersistentData.IsSoundEnabled)
            {
                return;
            }

            var canPlay = CanPlaySound(soundName, out AudioSource source, out AudioClip clip);

            if (!canPlay)
            {
                return;
            }

            // Stop halts the whole shared source, so every clip playing on it ends, not only
            // soundName. If the source is already silent nothing happens, and soundName stays in
            // _currentPlaySounds.
            if (source.isPlaying)
            {
                try
                {
                    _currentPlaySounds.RemoveAll(x => x == soundName);
                }
                catch(Exception)
                {
                    Debug.LogWarning("Error in StopSound");
                }

                source.Stop();
            }
        }

        public void StopAllCurrentSounds()
        {
            // Iterates over a copy because StopSound removes entries from _currentPlaySounds.
            foreach (var current in _currentPlaySounds.ToList())
            {
                StopSound(current);
            }
        }

        public void AddAudioQueue(params string[] soundIds)
        {
            if(soundIds.Length == 0)
            {
                return;
            }

            _audioQueues.Add(new AudioQueue(soundIds));
        }

        private void CheckAudioQueue(AudioQueue queue)
        {            
            // Trace for ["a","b"]: the first poll hands out "a" and plays it, and later polls wait
            // until a's length has passed before handing out and playing "b". After that _index
            // equals the length and IsSoundPlaying is false, so the next poll drops the queue
            // without waiting for b to finish.
            if(queue.IsSoundPlaying())
            {
                return;
            }

            if(queue.IsLastSound())
            {
                _audioQueues.Remove(queue);
                return;
            }

            var soundId = queue.GetNextSoundId();

            // A null id, disabled sound or an unplayable id each sets the length to 0, so the
            // queue moves on at the next poll.
            if (soundId == null)
            {
                queue.SetCurrentSoundLength(0);
                return;
            }

            if(!PersistentData.IsSoundEnabled)
            {
                queue.SetCurrentSoundLength(0);
                return;
            }

            AudioClip clip;
            AudioSource source;

            var canPlay = CanPlaySound(soundId, out source, out clip);

            if (!canPlay)
            {
                queue.SetCurrentSoundLength(0);
                return;
            }

            queue.SetCurrentSoundLength(clip.length);

            var type = _audioSourcesDictionary.FirstOrDefault(x => x.Value == source).Key;
            if (type == AudioSourceTypes.MenuVoice || type == AudioSourceTypes.MinigameVoice || type == AudioSourceTypes.SlideVoice)
            {
                foreach (var item in _loopedAudioSourcesDictionary)
                {
                    FadeAudioSource(item.Value, 0.25f, 0);
                    FadeAudioSource(item.Value, 1, clip.length);
                }
            }

            source.PlayOneShot(clip);
        }

        public void PlayMusic()
        {
            PlayMusic(_activeMusic);
        }

        public void StopMusic()
        {
            // Dictionary keys are never null, so passing null fades and stops every looped source,
            // including effects started by PlayLooped.
            StopMusic(null);
        }

        // Fades out and stops every looped source except the one of keptMusic.
        private void StopMusic(string keptMusic)
        {
            foreach (var loop in _loopedAudioSourcesDictionary)
            {
                if (loop.Key == keptMusic)
                {
                    continue;
                }

                AudioSource src = loop.Value;
                // Volume reaches 0 after 0.5 s, and then StopLooped stops and destroys the source.
                FadeAudioSource(src, 0, 0).OnComplete(() => StopLooped(src.clip.name));
            }
        }

        public void PlayMusic(string musicName)
        {
            if (_loopedAudioSourcesDictionary == null)
            {
                return;
            }

            if (musicName == null)
            {
                return;
            }

            _loopedAudioSourcesDictionary.TryGetValue(musicName, out AudioSource activeSource);

            AudioClip clip;
            AudioSource source;

            //если нельзя проиграть музыку
            if (!CanPlaySound(musicName, out source, out clip))
            {
                Debug.Log("[AudioManager::PlayMusic] " + _activeMusic + " cannot be played.");
                return;
            }

            // The music flag is checked only after CanPlaySound, so an unknown name is logged even
            // when music is off.
            if (PersistentData.IsMusicEnabled == false)
            {
                return;
            }

            // Finds the registered item that owns the source. Its AudioSource is the one faded up
            // below.
            AudioManagerItem sourceItem = _audioManagerItems.Find(x => x.AudioSource == source);

            // Switching tracks fades out and stops every other looped source, but not the new
            // track.
            if (_activeMusic != musicName)
            {
                StopMusic(musicName);
            }

            _activeMusic = musicName;

            // On first play, a looped copy is made from the registered source, and then the
            // registered source's volume rises to 1 over 0.5 s.
            if (activeSource == null)
            {
                PlayLoopedMusic(_activeMusic);

                FadeAudioSource(sourceItem.AudioSource, 1, 0);
            }
            else if (activeSource.clip.name != _activeMusic)
            {
                FadeAudioSource(activeSource, 0, 0).OnComplete(() =>
                {
                    activeSource.Stop();
                    PlayLoopedMusic(_activeMusic);
                    FadeAudioSource(sourceItem.AudioSource, 1f, 0);
                });
            }
            else if (activeSource.clip.name == _activeMusic)
            {
                // If the same track is already looped, PlayLoopedMusic finds the entry and fades
                // it back to 1. This undoes an earlier fade-out or duck.
                PlayLoopedMusic(_activeMusic);
            }
        }

        public void PlaySoundExclusive(string soundName)
        {
            if (PersistentData.IsSoundEnabled == false)
            {
                return;
            }

            AudioSource source;
            AudioClip clip;

            if (!CanPlaySound(soundName, out source, out clip))
            {
                return;
            }

            //проверка был ли музыкальный звук запущен до этого
            if (_singleAudioClips.ContainsKey(soundName))
            {
                // Example: a 2.5 s clip started at t=0 is ignored if requested again at t=1.8, and
                // plays again at t=2.6.
                TimeSpan startTime = _singleAudioClips[soundName];
                TimeSpan currenTime = TimeSpan.FromTicks(DateTime.Now.Ticks);

                TimeSpan passedTime = currenTime - startTime;
                if (passedTime.TotalSeconds < clip.length)
                {
                    return;
                }
            }

            _singleAudioClips[soundName] = TimeSpan.FromTicks(DateTime.Now.Ticks);

            PlaySound(soundName);
        }

        /// <summary>
        /// Works like PlayLooped but skips the sound-enabled check, because PlayMusic checks the
        /// music flag instead.
        /// </summary>
        private void PlayLoopedMusic(string soundName)
        {
            AudioSource source;
            AudioClip clip;

            if (!CanPlaySound(soundName, out source, out clip))
            {
                return;
            }
            //Если музыка была запущена
            if (_loopedAudioSourcesDictionary.ContainsKey(soundName))
            {
                Debug.LogFormat("Sound {0} is already playing", soundName);
                FadeAudioSource(_loopedAudioSourcesDictionary[soundName], 1, 0);
                return;
            }

            var loopedSource = PlayLoopedSoundOnSource(soundName, source);
            if (source != null)
            {
                _loopedAudioSourcesDictionary[soundName] = loopedSource;
            }
        }

        public void PlayLooped(string soundName)
        {
            if (PersistentData.IsSoundEnabled == false)
            {
                return;
            }

            AudioSource source;
            AudioClip clip;

            if (!CanPlaySound(soundName, out source, out clip))
            {
                return;
            }

            // A name that is already looping is not started twice. Its existing source is faded
            // back to volume 1 instead.
            if (_loopedAudioSourcesDictionary.ContainsKey(soundName))
            {
                Debug.LogFormat("Sound {0} is already playing", soundName);
                FadeAudioSource(_loopedAudioSourcesDictionary[soundName], 1, 0);
                return;
            }

            var loopedSource = PlayLoopedSoundOnSource(soundName, source);
            if (source != null)
            {
                _loopedAudioSourcesDictionary[soundName] = loopedSource;
            }
        }

        public void StopAllLoopedSoundOnSceneLoad()
        {
        }

        public void StopLooped(string soundName)
        {
            if (!_loopedAudioSourcesDictionary.ContainsKey(soundName))
            {
                Debug.LogErrorFormat("Sound with name: {0} not found", soundName);
                return;
            }

            // PlayLoopedSoundOnSource created this GameObject, so destroying it removes only the
            // looped copy and never the registered source.
            _loopedAudioSourcesDictionary[soundName].Stop();
            Destroy(_loopedAudioSourcesDictionary[soundName].gameObject);
            _loopedAudioSourcesDictionary.Remove(soundName);

            Debug.LogFormat(AdditionalColorConsts.Plum, "Sound {0} stopped playing", soundName);
        }

        private AudioSource PlayLoopedSoundOnSource(string soundName, AudioSource audioSource)
        {
            // Indexes the table directly, so callers must have passed CanPlaySound for this name
            // first.
            var item = _audioItemsDictionary[soundName];
            var clip = item.Clip;

            GameObject soundObject = new GameObject("LoopedSfx");

            AudioSource newSource = soundObject.AddComponent<AudioSource>();
            Type objType = typeof(AudioSource);

            // Copies every public, readable, writable, non-obsolete instance property of the
            // registered source, such as volume, pitch and mixer output, so the copy sounds the
            // same. The inherited name is among them, so the object ends up named after the
            // registered source plus "_Looped".
            foreach (var propInfo in objType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!propInfo.CanRead || !propInfo.CanWrite)
                {
                    continue;
                }

                if (Attribute.IsDefined(propInfo, typeof(ObsoleteAttribute)))
                {
                    continue;
                }

                var value = objType.GetProperty(propInfo.Name).GetValue(audioSource, null);
                propInfo.SetValue(newSource, value, null);
            }

            newSource.name += "_Looped";

            // Parenting under the manager ties the copy's lifetime to this GameObject. Loop and
            // clip are set after the copy so they override the copied values.
            newSource.transform.parent = transform;
            newSource.loop = true;
            newSource.clip = clip;
            newSource.Play();

            Debug.LogFormat(AdditionalColorConsts.Plum, "Sound {0} started playing", item.name);

            return newSource;
        }

        private bool CanPlaySound(string soundName, out AudioSource source, out AudioClip clip)
        {
            source = null;
            clip = null;

            AudioItem item;

            // True only when the name is known, a source is registered for the item's type, and
            // the clip is assigned. Unity's object truth test treats destroyed sources and clips
            // as missing. When it returns false, clip stays null but source may already be set.
            bool canPlay = _audioItemsDictionary.TryGetValue(soundName, out item) &&
            _audioSourcesDictionary.TryGetValue(item.AudioSourceType, out source) && item.Clip;

            if (canPlay)
            {
                clip = item.Clip;
            }

            // Logs only the first missing link, and returns canPlay either way.
            if (!item)
            {
                Debug.LogFormat("Sound with name: {0} not found", soundName);
                return canPlay;
            }

            if (!source)
            {
                Debug.LogFormat("Wrong source type: {0}-{1}", item.AudioSourceType, soundName);
                return canPlay;
            }

            if (!clip)
            {
                Debug.LogFormat("Audio clip reference is missing: {0}", soundName);
                return canPlay;
            }

            return canPlay;
        }

        private Tween FadeAudioSource(AudioSource source, float targetValue, float delay)
        {
            // Tweens volume to targetValue over a fixed 0.5 s after waiting delay seconds. The
            // tween is returned so callers can chain OnComplete.
            return DOTween.To(() => source.volume, value => source.volume = value, targetValue, 0.5f).SetDelay(delay);
        }
    }
}
