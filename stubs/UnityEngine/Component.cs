// Stands in for UnityEngine.Component (something attached to a GameObject) and UnityEngine.Behaviour
// (a component that can be enabled and disabled).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject.transform; }
        }

        public string tag
        {
            get { return mGameObject.tag; }
            set { mGameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return mGameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return mGameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return mGameObject.GetComponentsInChildren<T>(includeInactive);
        }

        // Unity's old shortcuts to the first component of a kind on the same object.
        public Collider collider
        {
            get { return mGameObject.collider; }
        }

        public Renderer renderer
        {
            get { return mGameObject.renderer; }
        }

        public ParticleSystem particleSystem
        {
            get { return mGameObject.particleSystem; }
        }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        // For scripts, enabling calls OnEnable and disabling calls OnDisable when the object is active.
        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && mGameObject != null && mGameObject.mInScene && !mDestroyed)
                {
                    EngineHost.RefreshBehaviour(mb, mGameObject.activeInHierarchy);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && mGameObject.activeInHierarchy; }
        }
    }
}
