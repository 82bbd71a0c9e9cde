// Stand-in for the Unity engine's player loop. The host (example/ and the tests) builds a scene in code and runs it
// one frame at a time: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, then deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> _invokes = new List<KeyValuePair<float, Action>>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
        private static bool _loading;

        public static int FrameCount { get; private set; }

        // Registers a scene builder under the name that Application.LoadLevel uses.
        public static void RegisterScene(string sceneName, Action builder)
        {
            _scenes[sceneName] = builder;
        }

        // Destroys every object, then builds the named scene; Awake and OnEnable run once it is built, as in Unity.
        public static void LoadScene(string sceneName)
        {
            // Every root object is destroyed, with no exception for the objects Unity keeps
            // through DontDestroyOnLoad. The new scene is then built at once, whereas Unity
            // finishes a scene load in the following frame.
            destroyAll();

            _loading = true;
            try
            {
                _scenes[sceneName]();
            }
            finally
            {
                _loading = false;
            }
            foreach (var go in _objects.ToArray())
            {
                if (go._transform._parent == null && go.activeInHierarchy)
                {
                    activate(go);
                }
            }
        }

        // Runs one frame of the player loop.
        public static void RunFrame()
        {
            FrameCount++;
            Time.Advance();

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var mb in _behaviours.ToArray())
                {
                    if (!mb._started && mb._awake && mb.isActiveAndEnabled)
                    {
                        mb._started = true;
                        any = true;
                        callMessage(mb, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }

            // FixedUpdate runs exactly once per frame whatever the frame's time, while Unity runs
            // it as many times as fixed timesteps fit, which may be none or several.
            broadcast("FixedUpdate");
            broadcast("Update");

            foreach (var invoke in _invokes.ToArray())
            {
                if (invoke.Key <= Time.time)
                {
                    _invokes.Remove(invoke);
                    invoke.Value();
                }
            }

            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || Object.IsNull(co._owner) || !co._owner._gameObject.activeInHierarchy)
                {
                    co._done = true;
                }
                else if (co._lastStepFrame != FrameCount && isReady(co))
                {
                    step(co);
                }
            }
            _coroutines.RemoveAll(c => c._done);

            broadcast("LateUpdate");

            while (_destroyQueue.Count > 0)
            {
                var batch = new List<Object>(_destroyQueue);
                _destroyQueue.Clear();
                destroyNow(batch);
            }
            Input.EndFrame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                RunFrame();
            }
        }

        // Every live object in the scene, active or not, for the host to find things by name.
        public static IEnumerable<GameObject> AllGameObjects()
        {
            return _objects.ToArray();
        }

        // Calls a method by name on every MonoBehaviour of the object, as an animation event or a physics contact would.
        public static bool SendEvent(GameObject target, string methodName, object argument = null)
        {
            bool received = false;
            foreach (var c in target._components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                {
                    received |= CallMessage(mb, methodName, argument);
                }
            }
            return received;
        }

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static IEnumerable<T> FindActive<T>() where T : Object
        {
            foreach (var go in _objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go._components)
                {
                    if (c is T t && !c._destroyed)
                    {
                        yield return t;
                    }
                }
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
            }
            if (!_loading && component._gameObject.activeInHierarchy && _objects.Contains(component._gameObject))
            {
                awaken(component);
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive && !_loading && _objects.Contains(go))
            {
                activate(go);
            }
            else if (wasActive && !isActive)
            {
                deactivate(go);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (_loading || !behaviour._gameObject.activeInHierarchy || !behaviour._awake)
            {
                return;
            }
            if (behaviour.enabled && !behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = true;
                callMessage(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour._onEnableCalled)
            {
                behaviour._onEnableCalled = false;
                callMessage(behaviour, "OnDisable");
            }
        }

        // Adds an instantiated hierarchy to the scene and wakes it.
        internal static void AddInstantiated(GameObject root, List<GameObject> all)
        {
            foreach (var go in all)
            {
                _objects.Add(go);
                foreach (var c in go._components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        _behaviours.Add(mb);
                    }
                }
            }
            if (!_loading && root.activeInHierarchy)
            {
                activate(root);
            }
        }

        private static void awaken(Component c)
        {
            if (!c._awake)
            {
                c._awake = true;
                callMessage(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b._onEnableCalled && !b._destroyed && b._gameObject.activeInHierarchy)
            {
                b._onEnableCalled = true;
                callMessage(b, "OnEnable");
            }
        }

        private static void activate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c._destroyed)
                {
                    awaken(c);
                }
            }
            foreach (var child in go._transform._children.ToArray())
            {
                if (child._gameObject.activeInHierarchy)
                {
                    activate(child._gameObject);
                }
            }
        }

        private static void deactivate(GameObject go)
        {
            foreach (var c in go._components.ToArray())
            {
                if (c is Behaviour b && b._onEnableCalled)
                {
                    b._onEnableCalled = false;
                    callMessage(b, "OnDisable");
                }
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
            foreach (var child in go._transform._children.ToArray())
            {
                deactivate(child._gameObject);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!_destroyQueue.Contains(obj))
            {
                _destroyQueue.Add(obj);
            }
        }

        // OnDisable for all, then OnDestroy for all, then every object of the batch is gone.
        private static void destroyNow(List<Object> batch)
        {
            var objects = new List<GameObject>();
            var components = new List<Component>();
            foreach (var obj in batch)
            {
                if (obj is GameObject go)
                {
                    collectSubtree(go, objects);
                }
                else if (obj is Component c && !(c is Transform))
                {
                    components.Add(c);
                }
                else
                {
                    obj._destroyed = true;
                }
            }
            foreach (var go in objects)
            {
                components.AddRange(go._components);
            }
            components.RemoveAll(c => c._destroyed);

            foreach (var c in components)
            {
                if (c is Behaviour b && b._onEnableCalled)
                {
                    b._onEnableCalled = false;
                    callMessage(b, "OnDisable");
                }
            }
            foreach (var c in components)
            {
                if (c._awake && c is MonoBehaviour)
                {
                    callMessage(c, "OnDestroy");
                }
            }
            foreach (var c in components)
            {
                c._destroyed = true;
                c._gameObject._components.Remove(c);
                if (c is MonoBehaviour mb)
                {
                    _behaviours.Remove(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (var go in objects)
            {
                go._destroyed = true;
                _objects.Remove(go);
                var parent = go._transform._parent;
                if (parent != null && !parent._gameObject._destroyed)
                {
                    parent._children.Remove(go._transform);
                }
            }
        }

        private static void destroyAll()
        {
            var roots = new List<Object>();
            foreach (var go in _objects)
            {
                if (go._transform._parent == null)
                {
                    roots.Add(go);
                }
            }
            destroyNow(roots);
            _coroutines.Clear();
            _invokes.Clear();
            Resources.Clear();
        }

        private static void collectSubtree(GameObject go, List<GameObject> into)
        {
            if (go._destroyed || into.Contains(go))
            {
                return;
            }
            into.Add(go);
            foreach (var child in go._transform._children)
            {
                collectSubtree(child._gameObject, into);
            }
        }

        private static void broadcast(string message)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._started && mb.isActiveAndEnabled)
                {
                    callMessage(mb, message);
                }
            }
        }

        private static MethodInfo findMethod(Type type, string name, int argumentCount)
        {
            string key = type.FullName + ":" + name + ":" + argumentCount;
            if (_methods.TryGetValue(key, out var cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argumentCount && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[key] = found;
            return found;
        }

        private static void callMessage(Component target, string name)
        {
            var method = findMethod(target.GetType(), name, 0);
            if (method != null)
            {
                var result = invoke(target, method, null);
                // Any message that returns an enumerator is run as a coroutine here, Awake and
                // Update included, while Unity accepts coroutines only for some messages such as
                // Start and refuses them for Awake and Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
        }

        // Calls a message that takes no argument or one argument; true when the object has such a method.
        internal static bool CallMessage(MonoBehaviour target, string name, object argument)
        {
            var method = findMethod(target.GetType(), name, 1);
            if (method != null && (argument == null || method.GetParameters()[0].ParameterType.IsInstanceOfType(argument)))
            {
                invoke(target, method, new[] { argument });
                return true;
            }
            method = findMethod(target.GetType(), name, 0);
            if (method != null)
            {
                var result = invoke(target, method, null);
                if (result is IEnumerator routine)
                {
                    StartCoroutine(target, routine);
                }
                return true;
            }
            return false;
        }

        private static object invoke(Component target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Invoke(MonoBehaviour target, string methodName, float delay)
        {
            _invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, () =>
            {
                if (!Object.IsNull(target))
                {
                    // With a null argument, CallMessage first tries a one-parameter method of this
                    // name and passes it null, while Unity's Invoke calls only a method without
                    // parameters.
                    CallMessage(target, methodName, null);
                }
            }));
        }

        // Runs an action after scaled time, in the frame's Invoke phase.
        internal static void Schedule(Action action, float delay)
        {
            _invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // The first step runs even when the owner's object is inactive, while Unity refuses to
            // start the coroutine and logs an error. Such a coroutine is then dropped in the next
            // frame's coroutine phase.
            var co = new Coroutine { _owner = owner };
            co._stack.Push(routine);
            step(co);
            if (!co._done)
            {
                _coroutines.Add(co);
            }
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in _coroutines)
            {
                if (co._owner == (object)owner)
                {
                    co._done = true;
                }
            }
        }

        private static bool isReady(Coroutine co)
        {
            switch (co._waitingOn)
            {
                case WaitForSeconds _:
                    return Time.time >= co._resumeTime;
                case WWW www:
                    return www.isDone;
                case Coroutine other:
                    return other._done;
                default:
                    // Any other yielded value, WaitForEndOfFrame included, resumes in the next
                    // frame's coroutine phase because step records the frame, while Unity resumes
                    // WaitForEndOfFrame at the end of the same frame.
                    return true;
            }
        }

        private static void step(Coroutine co)
        {
            co._lastStepFrame = FrameCount;
            co._waitingOn = null;
            while (co._stack.Count > 0 && !co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co._done = true;
                    return;
                }
                if (!moved)
                {
                    co._stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._waitingOn = current;
                if (current is WaitForSeconds wait)
                {
                    co._resumeTime = Time.time + wait._seconds;
                }
                return;
            }
            co._done = true;
        }

        // Destroys every object and forgets every registration, for a fresh start (tests).
        public static void Reset()
        {
            destroyAll();
            _destroyQueue.Clear();
            _scenes.Clear();
            Time.Reset();
            Input.Reset();
            FrameCount = 0;
        }
    }
}
