// Stand-in for UnityEngine: Animator, RuntimeAnimatorController, AnimatorOverrideController, AnimatorStateInfo,
// AnimatorControllerParameter(Type), AnimatorUpdateMode, and the placeholder controller files.
//
// Controller file (.controller, JSON), read by Resources.Load:
//   {
//     "base": "Prefab/Fighter/Knight",  // optional: start from another controller's states/triggers/bools
//     "override": true,                 // optional: an AnimatorOverrideController over "base" (same states, own clips)
//     "default": "Idle",                // entry state (default: the first state)
//     "states": [
//       { "name": "Idle",   "length": 1.0, "loop": true },
//       { "name": "Attack", "length": 0.8, "next": "Idle",          // "next": played when a non-loop state ends
//         "events": [ { "time": 0.3, "function": "OnAttackHit" },   // time in seconds into the state
//                     { "time": 0.8, "function": "OnAttackEnd", "int": 1 } ] }   // optional "int"/"float"/"string"
//     ],
//     "triggers": { "Attack": "Attack",                             // SetTrigger(name) plays that state
//                   "Hit": { "state": "Hit", "from": ["Idle", "Walk"] } },   // optional: only from these states
//     "bools": { "Walking": { "true": "Walk", "false": "Idle" } },  // on a change: true plays "true"; false plays
//                                                                    // "false" if the current state is the "true" one
//     "ints": ["Combo"], "floats": ["Speed"]                        // other parameters (kept, pick nothing)
//   }
// Each frame (after Update, coroutines and EngineLoop.Updating, before LateUpdate) an active animator advances its
// state by deltaTime (unscaledDeltaTime in UnscaledTime mode) * speed: pending bool changes and then one set trigger
// pick the next state (a trigger is consumed when it picks one), the state's time advances, the events whose time is
// crossed call that function on the GameObject's MonoBehaviours (SendMessage semantics, as a clip's events do), and a
// finished non-loop state goes to "next". While the step is zero (speed 0, time scale 0) nothing moves.
// Play/CrossFade switch at once. Deactivating the object resets the animator (default state, parameters cleared).
// Assigning another controller starts its default state; an override over the same base as the current controller
// only changes the clips, so the playing state goes on (same name, same time), as when an override's clips change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash => Animator.StringToHash(name);
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash, m_FullHash;
        internal float m_Normalized, m_Length, m_Speed;
        internal bool m_Loop;

        public float normalizedTime => m_Normalized;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool loop => m_Loop;
        public int shortNameHash => m_Hash;
        public int fullPathHash => m_FullHash;
        public int nameHash => m_FullHash;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash || Animator.StringToHash(name) == m_FullHash;
    }

    public class RuntimeAnimatorController : Object
    {
        [NonSerialized] internal ControllerData m_Data = new ControllerData();
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        RuntimeAnimatorController m_Base;

        public AnimatorOverrideController() { }

        /// <summary>
        /// An override here shares its base controller's state data object and has no clip table of
        /// its own, while Unity's AnimatorOverrideController holds a replacement clip for each clip
        /// of its base.
        /// </summary>
        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Base;
            set
            {
                m_Base = value;
                if (value != null) m_Data = value.m_Data;
            }
        }
    }

    internal sealed class ControllerData
    {
        internal sealed class State
        {
            public string Name;
            public float Length = 1f, Speed = 1f;
            public bool Loop;
            public string Next;
            public int Hash, FullHash;
            public List<Event> Events = new List<Event>();
        }

        internal sealed class Event
        {
            public float Time;
            public string Function;
            public object Arg;
        }

        internal sealed class Transition
        {
            public string State;
            public HashSet<string> From;
        }

        public readonly Dictionary<string, State> States = new Dictionary<string, State>();
        public readonly List<State> Order = new List<State>();
        public readonly Dictionary<string, Transition> Triggers = new Dictionary<string, Transition>();
        public readonly Dictionary<string, (string onTrue, string onFalse)> Bools = new Dictionary<string, (string, string)>();
        public readonly List<AnimatorControllerParameter> Parameters = new List<AnimatorControllerParameter>();
        public string Default;
        public ControllerData Root;          // the base an override's states come from (itself otherwise)

        internal ControllerData RootData => Root ?? this;

        public State DefaultState => Default != null && States.TryGetValue(Default, out var s) ? s : Order.FirstOrDefault();

        public State ByHash(int hash) => Order.FirstOrDefault(s => s.Hash == hash || s.FullHash == hash);

        public void AddParameter(string name, AnimatorControllerParameterType type)
        {
            Parameters.RemoveAll(p => p.name == name);
            Parameters.Add(new AnimatorControllerParameter { name = name, type = type });
        }
    }

    internal static class AnimatorControllerFile
    {
        internal static RuntimeAnimatorController Load(string file, string path, Type type)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true
            });
            var root = doc.RootElement;
            var data = new ControllerData();
            if (root.TryGetProperty("base", out var b))
            {
                var baseController = Resources.Load<RuntimeAnimatorController>(b.GetString());
                if (baseController != null) CopyInto(baseController.m_Data, data);
            }
            if (root.TryGetProperty("states", out var states))
                foreach (var s in states.EnumerateArray())
                {
                    var st = new ControllerData.State { Name = s.GetProperty("name").GetString() };
                    if (s.TryGetProperty("length", out var len)) st.Length = (float)len.GetDouble();
                    if (s.TryGetProperty("speed", out var sp)) st.Speed = (float)sp.GetDouble();
                    if (s.TryGetProperty("loop", out var loop)) st.Loop = loop.GetBoolean();
                    if (s.TryGetProperty("next", out var next)) st.Next = next.GetString();
                    st.Hash = Animator.StringToHash(st.Name);
                    st.FullHash = Animator.StringToHash("Base Layer." + st.Name);
                    if (s.TryGetProperty("events", out var evs))
                        foreach (var e in evs.EnumerateArray())
                        {
                            var ev = new ControllerData.Event
                            {
                                Time = e.TryGetProperty("time", out var t) ? (float)t.GetDouble() : 0f,
                                Function = e.GetProperty("function").GetString()
                            };
                            if (e.TryGetProperty("int", out var i)) ev.Arg = i.GetInt32();
                            else if (e.TryGetProperty("float", out var f)) ev.Arg = (float)f.GetDouble();
                            else if (e.TryGetProperty("string", out var str)) ev.Arg = str.GetString();
                            st.Events.Add(ev);
                        }
                    st.Events.Sort((x, y) => x.Time.CompareTo(y.Time));
                    data.Order.RemoveAll(x => x.Name == st.Name);
                    data.Order.Add(st);
                    data.States[st.Name] = st;
                }
            if (root.TryGetProperty("default", out var def)) data.Default = def.GetString();
            if (root.TryGetProperty("triggers", out var triggers))
                foreach (var p in triggers.EnumerateObject())
                {
                    var tr = new ControllerData.Transition();
                    if (p.Value.ValueKind == JsonValueKind.String) tr.State = p.Value.GetString();
                    else
                    {
                        tr.State = p.Value.GetProperty("state").GetString();
                        if (p.Value.TryGetProperty("from", out var from))
                            tr.From = new HashSet<string>(from.EnumerateArray().Select(x => x.GetString()));
                    }
                    data.Triggers[p.Name] = tr;
                    data.AddParameter(p.Name, AnimatorControllerParameterType.Trigger);
                }
            if (root.TryGetProperty("bools", out var bools))
                foreach (var p in bools.EnumerateObject())
                {
                    string onTrue = null, onFalse = null;
                    if (p.Value.ValueKind == JsonValueKind.Object)
                    {
                        if (p.Value.TryGetProperty("true", out var t)) onTrue = t.GetString();
                        if (p.Value.TryGetProperty("false", out var f)) onFalse = f.GetString();
                    }
                    data.Bools[p.Name] = (onTrue, onFalse);
                    data.AddParameter(p.Name, AnimatorControllerParameterType.Bool);
                }
            foreach (var (key, kind) in new[] { ("ints", AnimatorControllerParameterType.Int), ("floats", AnimatorControllerParameterType.Float) })
                if (root.TryGetProperty(key, out var list))
                    foreach (var x in list.EnumerateArray()) data.AddParameter(x.GetString(), kind);

            var controller = type == typeof(AnimatorOverrideController) || (root.TryGetProperty("override", out var ov) && ov.GetBoolean())
                ? new AnimatorOverrideController()
                : new RuntimeAnimatorController();
            controller.m_Data = data;
            if (controller is AnimatorOverrideController && root.TryGetProperty("base", out var overridden))
                data.Root = Resources.Load<RuntimeAnimatorController>(overridden.GetString())?.m_Data.RootData;
            controller.name = path.Substring(path.LastIndexOf('/') + 1);
            return controller;
        }

        static void CopyInto(ControllerData from, ControllerData to)
        {
            foreach (var s in from.Order)
            {
                to.Order.Add(s);
                to.States[s.Name] = s;
            }
            foreach (var kv in from.Triggers) to.Triggers[kv.Key] = kv.Value;
            foreach (var kv in from.Bools) to.Bools[kv.Key] = kv.Value;
            foreach (var p in from.Parameters) to.AddParameter(p.name, p.type);
            to.Default = from.Default;
        }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> s_All = new List<Animator>();

        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;
        AnimatorUpdateMode m_UpdateMode;

        [NonSerialized] ControllerData.State m_State;
        [NonSerialized] double m_StateTime;          // seconds in the current state
        [NonSerialized] bool m_FreshState;           // events at time 0 still to fire
        [NonSerialized] int m_Version;               // bumped on every state/controller change
        [NonSerialized] readonly HashSet<string> m_Triggers = new HashSet<string>();
        [NonSerialized] readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        [NonSerialized] readonly List<string> m_BoolChanges = new List<string>();
        [NonSerialized] readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
        [NonSerialized] readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        [NonSerialized] bool m_Registered;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                bool sameBase = m_Controller != null && value != null && m_Controller.m_Data.RootData == value.m_Data.RootData;
                m_Controller = value;
                if (sameBase && m_State != null && value.m_Data.States.TryGetValue(m_State.Name, out var playing))
                {
                    m_State = playing;
                    return;
                }
                m_Version++;
                m_State = null;      // the new controller starts in its default state
                if (isActiveAndEnabled) EnterDefault();
            }
        }

        public float speed
        {
            get => m_Speed;
            set => m_Speed = value;
        }

        public AnimatorUpdateMode updateMode
        {
            get => m_UpdateMode;
            set => m_UpdateMode = value;
        }

        public bool isInitialized => m_Controller != null && isActiveAndEnabled;

        public AnimatorControllerParameter[] parameters => Data?.Parameters.ToArray() ?? new AnimatorControllerParameter[0];

        public int parameterCount => Data?.Parameters.Count ?? 0;

        ControllerData Data => m_Controller != null ? m_Controller.m_Data : null;

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // ---------- parameters ----------

        public void SetTrigger(string name) => m_Triggers.Add(name);
        /// <summary>
        /// Trigger and bool names the controller has no parameter for are stored without the
        /// warning Unity logs for a parameter that does not exist; here they never pick a state. A
        /// hash that matches no parameter is ignored.
        /// </summary>
        public void SetTrigger(int id) { var n = NameOf(id); if (n != null) m_Triggers.Add(n); }
        public void ResetTrigger(string name) => m_Triggers.Remove(name);
        public void ResetTrigger(int id) { var n = NameOf(id); if (n != null) m_Triggers.Remove(n); }

        /// <summary>
        /// In Unity a bool condition is checked on every update; here only a change of value is
        /// queued, so setting the value the bool already has does nothing.
        /// </summary>
        public void SetBool(string name, bool value)
        {
            if (m_Bools.TryGetValue(name, out var old) && old == value) return;
            m_Bools[name] = value;
            if (!m_BoolChanges.Contains(name)) m_BoolChanges.Add(name);
        }

        public void SetBool(int id, bool value) { var n = NameOf(id); if (n != null) SetBool(n, value); }
        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var v) && v;
        public bool GetBool(int id) => GetBool(NameOf(id) ?? "");
        public void SetInteger(string name, int value) => m_Ints[name] = value;
        public int GetInteger(string name) => m_Ints.TryGetValue(name, out var v) ? v : 0;
        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var v) ? v : 0f;

        string NameOf(int id) => Data?.Parameters.FirstOrDefault(p => StringToHash(p.name) == id)?.name;

        // ---------- states ----------

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime, stateName);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(stateNameHash, layer, normalizedTime, null);

        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) =>
            Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) => Play(stateHashName);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) => Play(stateName);

        /// <summary>
        /// The layer argument is ignored, as every state sits in one layer; Unity looks the state
        /// up in the given layer, or in every layer for -1.
        /// </summary>
        void Play(int hash, int layer, float normalizedTime, string nameForLog)
        {
            var data = Data;
            if (data == null || !isActiveAndEnabled)
            {
                Debug.LogWarning("Animator is not playing an AnimatorController");
                return;
            }
            if (m_State == null) EnterDefault();
            var st = data.ByHash(hash);
            if (st == null)
            {
                Debug.LogWarning($"Animator.GotoState: State could not be found{(nameForLog != null ? " (" + nameForLog + ")" : "")}");
                return;
            }
            // NegativeInfinity: keep the current time if that state already plays.
            if (float.IsNegativeInfinity(normalizedTime) && m_State == st) return;
            Enter(st, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
        }

        /// <summary>
        /// layerIndex is ignored and a state matches by its short or its full-path hash; Unity
        /// checks only the given layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => Data?.ByHash(stateID) != null;

        /// <summary>
        /// layerIndex is ignored; Unity reports the state of the given layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null && Data != null && isActiveAndEnabled) EnterDefault();
            var st = m_State;
            if (st == null) return default;
            return new AnimatorStateInfo
            {
                m_Hash = st.Hash, m_FullHash = st.FullHash, m_Length = st.Length, m_Loop = st.Loop, m_Speed = st.Speed,
                m_Normalized = st.Length > 0 ? (float)(m_StateTime / st.Length) : 1f
            };
        }

        /// <summary>
        /// Without transitions these always report none, while Unity gives the target state and
        /// true during a transition or cross-fade.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;

        public bool IsInTransition(int layerIndex) => false;

        public void Rebind()
        {
            ClearParameters();
            m_State = null;
            if (isActiveAndEnabled) EnterDefault();
        }

        void EnterDefault()
        {
            var st = Data?.DefaultState;
            if (st != null) Enter(st, 0f);
        }

        void Enter(ControllerData.State st, float normalizedTime)
        {
            m_State = st;
            m_StateTime = Math.Max(0f, normalizedTime) * st.Length;
            m_FreshState = m_StateTime <= 0;
            m_Version++;
        }

        void ClearParameters()
        {
            m_Triggers.Clear();
            m_Bools.Clear();
            m_BoolChanges.Clear();
            m_Ints.Clear();
            m_Floats.Clear();
        }

        // ---------- engine side ----------

        internal override void EngineEnable()
        {
            if (!m_Registered)
            {
                s_All.Add(this);
                m_Registered = true;
            }
            ClearParameters();
            m_State = null;
            EnterDefault();
        }

        internal override void EngineDisable() => m_State = null;

        internal override void EngineDestroy()
        {
            s_All.Remove(this);
            m_Registered = false;
        }

        internal static void UpdateAll()
        {
            foreach (var a in s_All.ToArray())
            {
                if (a.m_Destroyed || !a.isActiveAndEnabled || a.Data == null) continue;
                // Only UnscaledTime is handled apart: AnimatePhysics advances here with each
                // frame's deltaTime, where Unity steps such an animator in the physics loop.
                float dt = (a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * a.m_Speed;
                try { a.Step(dt); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Step(float dt)
        {
            if (m_State == null) EnterDefault();
            // A negative step also stops here, so a negative speed freezes the state and its
            // pending parameters, where Unity plays the state backward.
            if (m_State == null || dt <= 0f) return;
            ApplyParameters();
            double remaining = dt * m_State.Speed;
            for (int guard = 0; guard < 64 && remaining > 0 && m_State != null; guard++)
            {
                var st = m_State;
                int version = m_Version;
                double len = Math.Max(st.Length, 1e-4);
                double from = m_StateTime, cycleStart = Math.Floor(from / len + 1e-9) * len;
                if (!st.Loop && from >= len)
                {
                    m_StateTime += remaining;               // finished, no next: holds its last frame
                    return;
                }
                double to = st.Loop ? Math.Min(from + remaining, cycleStart + len) : Math.Min(from + remaining, len);
                remaining -= to - from;
                m_StateTime = to;
                // Events whose time lies in (from, to] of this cycle; at 0 when the state was just entered.
                foreach (var ev in st.Events.ToArray())
                {
                    double at = cycleStart + ev.Time;
                    bool hit = (at > from && at <= to) || (m_FreshState && ev.Time <= 0f && at <= to);
                    if (!hit) continue;
                    Fire(st, ev);
                    if (m_Version != version || m_Destroyed || !isActiveAndEnabled) return;
                }
                m_FreshState = st.Loop && to >= cycleStart + len;   // a new loop cycle starts: its 0 events are due
                if (!st.Loop && to >= len)
                {
                    if (st.Next != null && Data.States.TryGetValue(st.Next, out var next)) Enter(next, 0f);
                    else return;
                }
            }
        }

        void ApplyParameters()
        {
            var data = Data;
            foreach (var name in m_BoolChanges.ToArray())
            {
                if (!data.Bools.TryGetValue(name, out var map)) continue;
                bool value = GetBool(name);
                if (value && map.onTrue != null && m_State?.Name != map.onTrue && data.States.TryGetValue(map.onTrue, out var t)) Enter(t, 0f);
                else if (!value && map.onFalse != null && m_State?.Name == map.onTrue && data.States.TryGetValue(map.onFalse, out var f)) Enter(f, 0f);
            }
            m_BoolChanges.Clear();
            foreach (var name in m_Triggers.ToArray())
            {
                if (!data.Triggers.TryGetValue(name, out var tr)) continue;
                if (tr.From != null && (m_State == null || !tr.From.Contains(m_State.Name))) continue;
                if (!data.States.TryGetValue(tr.State, out var st)) continue;
                m_Triggers.Remove(name);
                Enter(st, 0f);
                break;
            }
        }

        void Fire(ControllerData.State st, ControllerData.Event ev)
        {
            var go = m_GameObject;
            if (!Messages.SendByName(go, ev.Function, ev.Arg))
                Debug.LogError($"'{go.name}' AnimationEvent '{ev.Function}' on animation '{st.Name}' has no receiver! Are you missing a component?");
        }
    }
}
