// Stand-in for Unity (UnityEngine animation): the Animator plays its controller's data: states with their clips, the default
// state entered when it is enabled, transitions on triggers, parameters or a clip's end, the StateMachineBehaviours on each
// state, and each clip's events at their time (a looping clip's again each loop); nothing moves.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    [Serializable]
    public class AnimationEvent
    {
        public string functionName;
        public string stringParameter;
        public float time;
    }

    public class AnimationClip : Object
    {
        private List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get; set; }
        public bool isLooping { get; set; }
        public AnimationEvent[] events { get => _events.ToArray(); set => _events = new List<AnimationEvent>(value); }

        public void AddEvent(AnimationEvent evt) => _events.Add(evt);
    }

    // A state of a controller: its clip (or the clip named like it) and the behaviours' type names.
    [Serializable]
    public class AnimatorState
    {
        public string name;
        public AnimationClip clip;
        public List<string> behaviours = new List<string>();
    }

    // From a state (none: any state) to another, when its trigger is set, its parameter equals its value, and, with exitTime,
    // once the state's clip has played through; a transition needs one of these conditions at least.
    [Serializable]
    public class AnimatorTransition
    {
        public string from;
        public string to;
        public string trigger;
        public string parameter;
        public float value;
        public bool exitTime;
    }

    public class RuntimeAnimatorController : Object
    {
        private List<AnimatorState> _states = new List<AnimatorState>();
        private List<AnimatorTransition> _transitions = new List<AnimatorTransition>();
        private string _defaultState = null;

        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        internal string defaultState => _defaultState;
        internal IEnumerable<AnimatorTransition> transitions => _transitions;

        // The controller's states; a controller that lists none has a state for each clip, named like it.
        internal IEnumerable<AnimatorState> States => _states.Count > 0 ? _states
            : animationClips.Where(c => c != null).Select(c => new AnimatorState { name = c.name, clip = c });

        internal AnimatorState State(string name) => States.FirstOrDefault(s => s.name == name);

        internal AnimationClip ClipOf(AnimatorState state) => state?.clip ?? animationClips.FirstOrDefault(c => c != null && c.name == state?.name);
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
        [NonSerialized] private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        [NonSerialized] private HashSet<string> _pendingTriggers = new HashSet<string>();
        [NonSerialized] private List<string> _triggers = new List<string>();
        [NonSerialized] private Dictionary<string, List<StateMachineBehaviour>> _behaviours;
        private RuntimeAnimatorController m_Controller;
        [NonSerialized] private string _state;
        [NonSerialized] private float _stateTime;
        [NonSerialized] private float _fired;
        [NonSerialized] private bool _running;
        [NonSerialized] private bool _entered;
        private float _speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                _behaviours = null;
                _running = false;
                Refresh();
            }
        }

        public bool isInitialized => isActiveAndEnabled && runtimeAnimatorController != null;
        public int layerCount => isInitialized ? 1 : 0;

        // Every trigger set, in order, for tests to read back.
        public IReadOnlyList<string> Triggers => _triggers;

        public float speed
        {
            get => _speed;
            set => _speed = value;
        }

        public static int StringToHash(string name)
        {
            var hash = (int)Texture2D.Crc32(Encoding.UTF8.GetBytes(name ?? ""));
            Names[hash] = name;
            return hash;
        }

        // Enabled, the animator starts over from its default state, as Unity's does; disabled, it leaves its state.
        internal override void Refresh()
        {
            bool run = isInitialized && !destroyed && !gameObject.isAsset && Engine.suspended == 0;
            if (run != _running)
            {
                _running = run;
                _state = null;
                _entered = false;
                _pendingTriggers.Clear();
            }
        }

        public void SetTrigger(string name)
        {
            _pendingTriggers.Add(name);
            _triggers.Add(name);
        }

        public void ResetTrigger(string name) => _pendingTriggers.Remove(name);
        /// <summary>
        /// Any name is stored here, whether or not the controller defines such a parameter, whereas
        /// Unity warns and ignores a parameter its controller does not have.
        /// </summary>
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetFloat(string name, float value) => _parameters[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        /// <summary>
        /// Only the base layer exists in this stub, so any other name gives -1, as Unity gives for
        /// a layer it does not have.
        /// </summary>
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        /// <summary>
        /// Transitions here switch state within one update with no blend, so this is always false,
        /// whereas Unity reports true while a transition's blend is running.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;

        /// <summary>
        /// Layer weights are dropped in this stub, whereas Unity stores the weight and blends the
        /// layer by it.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
        }

        /// <summary>
        /// An unknown name or a value of another type gives the type's default here with no
        /// warning, whereas Unity warns about a parameter that does not exist.
        /// </summary>
        private T Get<T>(string name) => _parameters.TryGetValue(name, out var v) && v is T t ? t : default;

        private float Number(string name) => _parameters.TryGetValue(name, out var v) ? v is bool b ? (b ? 1f : 0f) : Convert.ToSingle(v) : 0f;

        private AnimationClip Clip => _state == null ? null : runtimeAnimatorController?.ClipOf(runtimeAnimatorController.State(_state));

        private float Length => Clip != null && Clip.length > 0f ? Clip.length : 1f;

        // The frame's animation update (Unity's runs after Update), or a manual one.
        public void Update(float deltaTime)
        {
            if (!_running)
            {
                return;
            }
            if (!_entered)
            {
                _entered = true;
                if (_state == null && runtimeAnimatorController.defaultState != null)
                {
                    Enter(runtimeAnimatorController.defaultState, 0f);
                }
            }
            if (_state == null)
            {
                return;
            }
            _stateTime += deltaTime * _speed;
            AnimationClip clip = Clip;
            if (clip != null)
            {
                FireEvents(clip, _fired, _stateTime);
            }
            _fired = _stateTime;
            AnimatorTransition next = runtimeAnimatorController.transitions.FirstOrDefault(Ready);
            if (next != null)
            {
                if (next.trigger != null)
                {
                    _pendingTriggers.Remove(next.trigger);
                }
                Enter(next.to, 0f);
            }
        }

        internal void Tick()
        {
            if (!destroyed && isActiveAndEnabled)
            {
                Update(Time.deltaTime);
            }
        }

        private bool Ready(AnimatorTransition t)
        {
            bool any = string.IsNullOrEmpty(t.from);
            if (!(any ? t.to != _state || t.trigger != null : t.from == _state) || t.trigger == null && t.parameter == null && !t.exitTime)
            {
                return false;
            }
            return (t.trigger == null || _pendingTriggers.Contains(t.trigger))
                && (t.parameter == null || Math.Abs(Number(t.parameter) - t.value) < 1e-4f)
                && (!t.exitTime || _stateTime >= Length);
        }

        public void SetTime(double time)
        {
            _stateTime = _fired = (float)time;
        }

        public void Rebind()
        {
            _state = null;
            _entered = false;
            _stateTime = _fired = 0f;
        }

        /// <summary>
        /// The layer index is ignored here and in GetCurrentAnimatorClipInfo because this stub has
        /// only its base layer, whereas Unity reads the layer it is given.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = Clip;
            return new AnimatorStateInfo
            {
                name = _state,
                loop = clip != null && clip.isLooping,
                normalizedTime = _stateTime / Length
            };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = Clip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => Behaviours.Values.SelectMany(b => b).OfType<T>().ToArray();

        // This animator's own instances of the behaviours that its controller places on each state.
        private Dictionary<string, List<StateMachineBehaviour>> Behaviours
        {
            get
            {
                if (_behaviours == null)
                {
                    _behaviours = new Dictionary<string, List<StateMachineBehaviour>>();
                    foreach (AnimatorState s in runtimeAnimatorController?.States ?? Enumerable.Empty<AnimatorState>())
                    {
                        _behaviours[s.name] = s.behaviours.Select(n => (StateMachineBehaviour)ScriptableObject.CreateInstance(Resources.FindType(n, typeof(StateMachineBehaviour)))).ToList();
                    }
                }
                return _behaviours;
            }
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // A hash resolves only if StringToHash has already produced it in this process, and
            // any other hash is ignored, whereas Unity's Play accepts any state hash.
            if (Names.TryGetValue(stateNameHash, out var name))
            {
                Play(name.StartsWith("Base Layer.") ? name.Substring(11) : name, layer, normalizedTime);
            }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // A state the controller does not have is ignored silently here, whereas Unity logs a
            // warning that the state could not be found.
            if (runtimeAnimatorController?.State(stateName) == null || stateName == _state && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            // The switch happens at once, and the exit and enter callbacks run inside this call,
            // whereas Unity applies Play at the animator's next update.
            _entered = true;
            Enter(stateName, normalizedTime > 0f ? normalizedTime : 0f);
        }

        private void Enter(string stateName, float normalizedTime)
        {
            string previous = _state;
            if (previous != null && previous != stateName)
            {
                Notify(previous, (b, info) => b.OnStateExit(this, info, 0));
            }
            _state = stateName;
            _stateTime = Length * normalizedTime;
            _fired = _stateTime - 1e-6f;
            if (previous != stateName)
            {
                Notify(stateName, (b, info) => b.OnStateEnter(this, info, 0));
            }
        }

        private void Notify(string state, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            if (Behaviours.TryGetValue(state, out var behaviours))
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
                            if (!Engine.Send(mb, e.functionName, e.stringParameter ?? ""))
                            {
                                Engine.Send(mb, e.functionName);
                            }
                        }
                    }
                }
            }
        }
    }
}
