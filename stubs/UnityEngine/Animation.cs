// Stand-in for Unity (UnityEngine animation): the Animator keeps its parameters and triggers, plays a state named like one of
// its controller's clips on the game clock, fires the clip's events and calls the state's StateMachineBehaviours; nothing moves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events => _events.ToArray();

        public void AddEvent(AnimationEvent evt) => _events.Add(evt);
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        // The behaviours placed on each state, by state name.
        public Dictionary<string, List<StateMachineBehaviour>> stateBehaviours { get; } = new Dictionary<string, List<StateMachineBehaviour>>();
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public int fullPathHash => Animator.StringToHash("Base Layer." + name);
        public int shortNameHash => Animator.StringToHash(name);
        public float normalizedTime { get; internal set; }
        public bool loop { get; internal set; }

        public bool IsName(string stateName) => name != null && (stateName == name || stateName == "Base Layer." + name);
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> Names = new Dictionary<int, string>();
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private readonly HashSet<string> _pendingTriggers = new HashSet<string>();
        private readonly List<string> _triggers = new List<string>();
        private string _state;
        private float _stateTime;
        private float _stamp;
        private float _speed = 1f;
        private int _playCount;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => isActiveAndEnabled && runtimeAnimatorController != null;
        public int layerCount => isInitialized ? 1 : 0;

        // Every trigger set, in order, for tests to read back.
        public IReadOnlyList<string> Triggers => _triggers;

        public float speed
        {
            get => _speed;
            set
            {
                Advance();
                _speed = value;
            }
        }

        public static int StringToHash(string name)
        {
            var hash = (int)Texture2D.Crc32(Encoding.UTF8.GetBytes(name ?? ""));
            Names[hash] = name;
            return hash;
        }

        public bool HasTrigger(string name) => _pendingTriggers.Contains(name);

        // A trigger named like one of the controller's clips moves to that clip's state, as its transition would.
        public void SetTrigger(string name)
        {
            _pendingTriggers.Add(name);
            _triggers.Add(name);
            if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Any(c => c != null && c.name == name))
            {
                _pendingTriggers.Remove(name);
                Play(name);
            }
        }

        public void ResetTrigger(string name) => _pendingTriggers.Remove(name);
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public bool IsInTransition(int layerIndex) => false;

        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        private T Get<T>(string name) => _parameters.TryGetValue(name, out var v) && v is T t ? t : default;

        private AnimationClip Clip => _state == null ? null : runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == _state);

        private void Advance()
        {
            _stateTime += (Time.time - _stamp) * _speed;
            _stamp = Time.time;
        }

        public void Update(float deltaTime)
        {
            Advance();
            _stateTime += deltaTime * _speed;
        }

        public void SetTime(double time)
        {
            Advance();
            _stateTime = (float)time;
        }

        public void Rebind()
        {
            _state = null;
            _stateTime = 0f;
            _playCount++;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            AnimationClip clip = Clip;
            float length = clip != null && clip.length > 0f ? clip.length : 1f;
            return new AnimatorStateInfo
            {
                name = _state,
                loop = clip != null && clip.isLooping,
                normalizedTime = _stateTime / length
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = Clip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour =>
            runtimeAnimatorController?.stateBehaviours.Values.SelectMany(b => b).OfType<T>().ToArray() ?? new T[0];

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (Names.TryGetValue(stateNameHash, out var name))
            {
                Play(name.StartsWith("Base Layer.") ? name.Substring(11) : name, layer, normalizedTime);
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == _state && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            if (_state != null && _state != stateName)
            {
                Notify(_state, (b, info) => b.OnStateExit(this, info, 0));
            }
            bool entering = _state != stateName;
            _state = stateName;
            AnimationClip clip = Clip;
            _stateTime = (clip != null ? clip.length : 1f) * (normalizedTime > 0f ? normalizedTime : 0f);
            _stamp = Time.time;
            int play = ++_playCount;
            if (entering)
            {
                Notify(stateName, (b, info) => b.OnStateEnter(this, info, 0));
            }
            if (clip != null)
            {
                float fired = _stateTime - 1e-6f;
                Engine.pendingOps.Add(() =>
                {
                    if (destroyed || play != _playCount)
                    {
                        return true;
                    }
                    Advance();
                    if (isActiveAndEnabled)
                    {
                        FireEvents(clip, fired, _stateTime);
                    }
                    fired = _stateTime;
                    return !clip.isLooping && _stateTime >= clip.length;
                });
            }
        }

        private void Notify(string state, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            if (runtimeAnimatorController != null && runtimeAnimatorController.stateBehaviours.TryGetValue(state, out var behaviours))
            {
                AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
                foreach (StateMachineBehaviour b in behaviours.ToArray())
                {
                    call(b, info);
                }
            }
        }

        // Calls each event whose time falls in (from, to], on every loop of the clip that the span covers.
        private void FireEvents(AnimationClip clip, float from, float to)
        {
            float length = clip.length > 0f ? clip.length : float.MaxValue;
            int first = clip.isLooping ? (int)Math.Floor(from / length) : 0;
            int last = clip.isLooping ? (int)Math.Floor(to / length) : 0;
            for (int loop = first; loop <= last; loop++)
            {
                foreach (AnimationEvent e in clip.events.OrderBy(e => e.time))
                {
                    float t = loop * length + e.time;
                    if (t > from && t <= to)
                    {
                        foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                        {
                            Engine.Send(mb, e.functionName, e.stringParameter);
                        }
                    }
                }
            }
        }
    }
}
