// Stand-in for the engine's Animator: keeps parameters, layer weights and each layer's current state, whose time runs on each frame; nothing is posed.
// With no state graph, a played state that does not loop returns to the layer's resting state (hash 0, looping) when it ends, and triggers are consumed by the next update.
// A controller with a state graph gives the animator its own copies of the states' behaviours and the parameters' defaults; the base layer starts in the
// default state on the first update, then each update takes the first transition (from any state, then from the current one) whose conditions hold,
// consuming the triggers it uses; a state that does not loop waits at its end for a transition with exit time. An override of the same controller
// keeps the state, the parameters and the behaviours, as the engine does.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unlike the engine, any state change takes effect at once with no blend between states, so
    /// clip info gives only the current state's clip, at weight 1.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        class Parameter
        {
            public string name;
            public AnimatorControllerParameterType type;
            public float value;
        }

        class Layer
        {
            public int shortHash, fullHash;
            public float time, length = 1f, transition, weight;
            public bool loop = true, started;
            public AnimationClip clip;
        }

        readonly Dictionary<int, Parameter> values = new Dictionary<int, Parameter>();
        readonly Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
        readonly List<KeyValuePair<StateMachineBehaviour, int>> held = new List<KeyValuePair<StateMachineBehaviour, int>>();
        readonly List<StateMachineBehaviour> fromController = new List<StateMachineBehaviour>();
        RuntimeAnimatorController controller;

        public float speed { get; set; } = 1f;

        public bool applyRootMotion { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

        public bool isInitialized
        {
            get { return controller != null && isActiveAndEnabled; }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                if (ReferenceEquals(controller, value))
                    return;
                bool sameGraph = controller != null && value != null && ReferenceEquals(controller.Graph, value.Graph);
                controller = value;
                if (sameGraph)
                    return;
                values.Clear();
                layers.Clear();
                held.RemoveAll(h => fromController.Contains(h.Key));
                fromController.Clear();
                if (value == null)
                    return;
                foreach (var p in value.Graph.Parameters)
                    Set(p.name, p.type, p.type == AnimatorControllerParameterType.Float ? p.defaultFloat : p.type == AnimatorControllerParameterType.Int ? p.defaultInt : p.defaultBool ? 1f : 0f);
                foreach (var state in value.Graph.States)
                    foreach (var behaviour in state.behaviours.Where(b => b != null))
                    {
                        var copy = Instantiate(behaviour);
                        fromController.Add(copy);
                        AddBehaviour(copy, state.name);
                    }
            }
        }

        public int layerCount
        {
            get { return controller == null ? 0 : controller.Layers.Count; }
        }

        public AnimatorControllerParameter[] parameters
        {
            // Unlike the engine, defaults are left at zero. A name added by a setter is listed
            // even when the controller does not define it.
            get { return values.Values.Select(p => new AnimatorControllerParameter { name = p.name, type = p.type }).ToArray(); }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1u)));
            }
            int hash = (int)~crc;
            lock (hashNames)
                hashNames[hash] = name ?? "";
            return hash;
        }

        static string NameOf(int hash)
        {
            lock (hashNames)
                return hashNames.TryGetValue(hash, out var name) ? name : null;
        }

        // Stand-in hook: the Animator holds the behaviours of its controller's states; stateName null means every state.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            held.Add(new KeyValuePair<StateMachineBehaviour, int>(behaviour, stateName == null ? 0 : StringToHash(stateName)));
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            return GetBehaviours<T>().FirstOrDefault();
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            return held.Select(h => h.Key).OfType<T>().Where(b => b != null).ToArray();
        }

        /// <summary>
        /// The engine warns and ignores a name its controller does not define; here any setter adds
        /// it. The type it first got stays, whichever setter is used later.
        /// </summary>
        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            int id = StringToHash(name);
            if (!values.TryGetValue(id, out var p))
                values[id] = p = new Parameter { name = name, type = type };
            p.value = value;
        }

        float Get(string name)
        {
            return values.TryGetValue(StringToHash(name), out var p) ? p.value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            Set(name, AnimatorControllerParameterType.Float, value);
        }

        public void SetInteger(string name, int value)
        {
            Set(name, AnimatorControllerParameterType.Int, value);
        }

        public void SetBool(string name, bool value)
        {
            Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        }

        public void SetTrigger(string name)
        {
            Set(name, AnimatorControllerParameterType.Trigger, 1f);
        }

        public float GetFloat(string name)
        {
            return Get(name);
        }

        public int GetInteger(string name)
        {
            return (int)Get(name);
        }

        public bool GetBool(string name)
        {
            return Get(name) != 0f;
        }

        /// <summary>
        /// The engine returns -1 for a layer name it does not have; here the name is appended to
        /// the controller's list and its new index is returned.
        /// </summary>
        public int GetLayerIndex(string layerName)
        {
            if (controller == null)
                return -1;
            var names = controller.Layers;
            if (!names.Contains(layerName))
                names.Add(layerName);
            return names.IndexOf(layerName);
        }

        public float GetLayerWeight(int layerIndex)
        {
            return layerIndex < 0 ? 0f : L(layerIndex).weight;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex >= 0)
                L(layerIndex).weight = weight;
        }

        bool HasGraph
        {
            get { return controller != null && controller.Graph.States.Length > 0; }
        }

        /// <summary>
        /// Any non-negative index makes a layer on first use, where the engine reports an invalid
        /// layer index.
        /// </summary>
        Layer L(int index)
        {
            if (!layers.TryGetValue(index, out var l))
            {
                layers[index] = l = new Layer { weight = index == 0 ? 1f : 0f };
                if (index == 0 && HasGraph && !string.IsNullOrEmpty(controller.Graph.DefaultState))
                    Enter(0, l, StringToHash(controller.Graph.DefaultState), StringToHash(LayerName(0) + "." + controller.Graph.DefaultState), 0f);
                else
                    Enter(index, l, 0, 0, 0f);
            }
            return l;
        }

        bool Holds(AnimatorCondition c)
        {
            float value = Get(c.parameter);
            switch (c.mode)
            {
                case AnimatorConditionMode.If: return value != 0f;
                case AnimatorConditionMode.IfNot: return value == 0f;
                case AnimatorConditionMode.Greater: return value > c.threshold;
                case AnimatorConditionMode.Less: return value < c.threshold;
                case AnimatorConditionMode.Equals: return value == c.threshold;
                default: return value != c.threshold;
            }
        }

        /// <summary>
        /// The engine blends over a transition's duration; here the destination is entered at once,
        /// and the IsInTransition timer is left as it was.
        /// </summary>
        void Transit(Layer l)
        {
            var graph = controller.Graph;
            var current = graph.States.FirstOrDefault(s => StringToHash(s.name) == l.shortHash);
            var transition = graph.AnyStateTransitions.Concat(current != null ? current.transitions : new AnimatorStateTransition[0])
                .FirstOrDefault(t => StringToHash(t.destinationState) != l.shortHash && (!t.hasExitTime || l.time >= l.length) && t.conditions.All(Holds));
            if (transition == null)
                return;
            foreach (var c in transition.conditions)
                if (values.TryGetValue(StringToHash(c.parameter), out var p) && p.type == AnimatorControllerParameterType.Trigger)
                    p.value = 0f;
            Enter(0, l, StringToHash(transition.destinationState), StringToHash(LayerName(0) + "." + transition.destinationState), 0f);
        }

        AnimatorStateInfo Info(Layer l)
        {
            return new AnimatorStateInfo(l.shortHash, l.fullHash, l.time / l.length, l.length, l.loop);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return Info(L(layerIndex));
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            var clip = L(layerIndex).clip;
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip, 1f) };
        }

        public bool IsInTransition(int layerIndex)
        {
            return L(layerIndex).transition > 0f;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        /// <summary>
        /// Any hash is entered, even one that names no state, where the engine warns and keeps the
        /// current state.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string name = NameOf(stateNameHash), shortName = name;
            int index = layer;
            if (name != null && name.Contains("."))
            {
                shortName = name.Substring(name.LastIndexOf('.') + 1);
                if (index < 0 && controller != null)
                    index = controller.Layers.IndexOf(name.Substring(0, name.LastIndexOf('.')));
            }
            index = Mathf.Max(index, 0);
            int shortHash = shortName == null ? stateNameHash : StringToHash(shortName);
            int fullHash = shortHash == 0 ? 0 : shortName == null || shortName != name ? stateNameHash : StringToHash(LayerName(index) + "." + name);
            Enter(index, L(index), shortHash, fullHash, normalizedTime);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            var l = L(Mathf.Max(layer, 0));
            float fade = normalizedTransitionDuration * l.length;
            Play(stateName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
            l.transition = fade;
        }

        string LayerName(int index)
        {
            return controller != null && index < controller.Layers.Count ? controller.Layers[index] : "Layer " + index;
        }

        void Enter(int index, Layer l, int shortHash, int fullHash, float normalizedTime)
        {
            bool same = l.started && l.fullHash == fullHash;
            if (l.started && !same)
                Notify(index, l, (b, i) => b.OnStateExit(this, i, index));
            if (!same)
            {
                l.shortHash = shortHash;
                l.fullHash = fullHash;
                l.clip = controller == null ? null : shortHash == 0 ? controller.Clips().FirstOrDefault() : controller.Motion(NameOf(shortHash));
                l.length = l.clip != null && l.clip.length > 0f ? l.clip.length : 1f;
                // The default state counts as looping even when its clip does not loop, where the
                // engine takes loop from the state's motion.
                l.loop = shortHash == 0 || l.clip != null && l.clip.isLooping || index == 0 && HasGraph && NameOf(shortHash) == controller.Graph.DefaultState;
                l.time = 0f;
            }
            if (!float.IsNegativeInfinity(normalizedTime))
                l.time = normalizedTime * l.length;
            if (!same)
            {
                l.started = true;
                Notify(index, l, (b, i) => b.OnStateEnter(this, i, index));
            }
        }

        void Notify(int index, Layer l, System.Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            var info = Info(l);
            foreach (var h in held.ToArray())
                if (h.Key != null && (h.Value == 0 || h.Value == l.shortHash || h.Value == l.fullHash))
                    call(h.Key, info);
        }

        void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (controller == null)
                return;
            float dt = deltaTime * speed;
            if (HasGraph)
                L(0);
            foreach (var pair in layers.ToArray())
            {
                var l = pair.Value;
                l.time += dt;
                l.transition = Mathf.Max(0f, l.transition - dt);
                if (pair.Key == 0 && HasGraph)
                    Transit(l);
                else if (!l.loop && l.time >= l.length)
                    Enter(pair.Key, l, 0, 0, 0f);
                Notify(pair.Key, l, (b, i) => b.OnStateUpdate(this, i, pair.Key));
            }
            // The engine keeps a trigger set until a transition consumes it; here every trigger
            // clears at the end of each update, with or without a graph.
            foreach (var p in values.Values)
                if (p.type == AnimatorControllerParameterType.Trigger)
                    p.value = 0f;
        }
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }
}
