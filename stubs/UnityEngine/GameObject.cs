// Stands in for UnityEngine.GameObject: a named object in the scene with a Transform and components.
// Objects made while a prefab builder runs (EngineHost.RegisterPrefab) are templates: out of the scene,
// their scripts never run; Instantiate brings clones of them into the scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mInScene;
        internal bool mDontDestroyOnLoad;
        private Transform mTransform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        // enterScene false: a raw object for Instantiate, brought into the scene by the caller.
        internal GameObject(string name, bool enterScene)
        {
            mName = name;
            mTransform = new Transform();
            Attach(mTransform);
            if (enterScene && !EngineHost.msBuildingPrefab)
            {
                EngineHost.EnterScene(this);
            }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return mInScene && IsActiveChain(); }
        }

        // Active itself and all its parents, whether or not it is in the scene.
        internal bool IsActiveChain()
        {
            return mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.IsActiveChain());
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            mActiveSelf = value;
            if (mInScene)
            {
                EngineHost.RefreshTree(this);
            }
        }

        internal void Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
        }

        // Awake (and OnEnable) run now when the object is active in the scene, as in Unity.
        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mInScene)
            {
                EngineHost.msBehaviours.Add(mb);
                EngineHost.RefreshBehaviour(mb, activeInHierarchy);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }

        // Depth first from this object; objects that are not active are skipped unless asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            if (includeInactive || IsActiveChain())
            {
                CollectComponents(result, includeInactive);
            }
            return result.ToArray();
        }

        private void CollectComponents<T>(List<T> result, bool includeInactive)
        {
            foreach (Component c in mComponents)
            {
                if (c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            foreach (Transform child in mTransform.mChildren)
            {
                if (includeInactive || child.mGameObject.mActiveSelf)
                {
                    child.mGameObject.CollectComponents(result, includeInactive);
                }
            }
        }

        // Unity's old shortcuts to the first component of a kind.
        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }
    }
}
