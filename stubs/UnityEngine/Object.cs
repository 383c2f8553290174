// Stands in for UnityEngine.Object: the base of every engine object. Destroyed objects compare equal
// to null (== and the implicit bool), as in Unity. Instantiate deep-clones a GameObject hierarchy with
// its components (see CopyFields for which fields are copied and how references are remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        private static int msNextInstanceID = 1;

        internal string mName = "";
        internal bool mDestroyed;
        private int mInstanceID;

        public Object()
        {
            mInstanceID = msNextInstanceID++;
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c.mGameObject != null ? c.mGameObject.mName : mName;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c.mGameObject != null)
                {
                    c.mGameObject.mName = value;
                }
                else
                {
                    mName = value;
                }
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            // Only a value that is not an Object differs at once: a destroyed Object, which "==
            // null", still equals itself (List.Remove and IndexOf find it).
            if (ReferenceEquals(o, null) && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return mInstanceID;
        }

        // A null reference and a destroyed object are both "null", as in Unity.
        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = ReferenceEquals(lhs, null);
            bool rhsNull = ReferenceEquals(rhs, null);
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (rhsNull)
            {
                return lhs.mDestroyed;
            }
            if (lhsNull)
            {
                return rhs.mDestroyed;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists.mDestroyed;
        }

        // ---------------------------------------------------------------- Instantiate

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return InstantiateCore(original, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)InstantiateCore(original, false, Vector3.zero, Quaternion.identity);
        }

        private static Object InstantiateCore(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component)
            {
                srcGo = ((Component)original).gameObject;
            }
            if (srcGo == null)
            {
                // An asset (material, texture ...): a shallow copy with its own identity.
                Object copy = (Object)original.MemberwiseClone();
                copy.mInstanceID = msNextInstanceID++;
                copy.mName = original.mName + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(RefComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(srcGo, map, sources);
            root.mName = srcGo.mName + "(Clone)";
            foreach (Component src in sources)
            {
                CopyFields(src, (Component)map[src], map);
            }

            // The clone is a root object placed where the original is in the world.
            Transform t = root.transform;
            t.mLocalPosition = srcGo.transform.position;
            t.mLocalRotation = srcGo.transform.rotation;
            if (setPose)
            {
                t.position = position;
                t.rotation = rotation;
            }
            if (!EngineHost.msBuildingPrefab)
            {
                EngineHost.EnterScene(root);
                EngineHost.RefreshTree(root);
            }
            return srcGo == original ? root : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> sources)
        {
            GameObject dst = new GameObject(src.mName, false);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.mActiveSelf = src.mActiveSelf;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.mLocalPosition = src.transform.mLocalPosition;
            dst.transform.mLocalRotation = src.transform.mLocalRotation;
            dst.transform.mLocalScale = src.transform.mLocalScale;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in src.transform.mChildren)
            {
                if (!child.mDestroyed)
                {
                    CloneTree(child.gameObject, map, sources).transform.SetParentRaw(dst.transform);
                }
            }
            return dst;
        }

        // ---------------------------------------------------------------- field copy for Instantiate

        private static readonly Dictionary<Type, FieldInfo[]> msFieldCache = new Dictionary<Type, FieldInfo[]>();

        // The instance fields of a type and its bases, up to the engine's own Component classes.
        private static FieldInfo[] GetCopyFields(Type type)
        {
            FieldInfo[] fields;
            if (!msFieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                    && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every instance field is taken unless it is marked [NonSerialized],
                        // private and readonly fields included; Unity's serializer skips readonly
                        // fields and private fields without [SerializeField], so in a Unity clone
                        // those keep their initializer values, while here they carry the source's
                        // values.
                        if (!f.IsNotSerialized)
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                msFieldCache[type] = fields;
            }
            return fields;
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            Behaviour b = src as Behaviour;
            if (b != null)
            {
                ((Behaviour)dst).mEnabled = b.mEnabled;
            }
            foreach (FieldInfo f in GetCopyFields(src.GetType()))
            {
                object value;
                if (TryCloneValue(f.GetValue(src), map, 0, out value))
                {
                    f.SetValue(dst, value);
                }
            }
        }

        // As Unity's serializer: values, strings and Objects (remapped into the clone when they point
        // inside the source hierarchy) are copied, arrays and Lists get new copies, the game's
        // [Serializable] classes are copied deeply. Anything else (dictionaries, delegates, other
        // classes) is not serialized, so the clone keeps what its constructor gave it.
        private static bool TryCloneValue(object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            // A value type is passed on as the same boxed value, so a struct field that holds an
            // Object or a list still points at the source's one, where Unity remaps or copies the
            // contents of a serializable struct; a null also stays null here, while Unity's
            // serializer gives a null field of a [Serializable] class a new instance in the clone.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                if (map.TryGetValue(o, out mapped))
                {
                    result = mapped;
                }
                return true;
            }
            Type type = value.GetType();
            if (depth > 7)
            {
                return false;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e;
                    // An element that cannot be cloned, such as a dictionary or something nested
                    // past the depth limit, goes in as the very same instance the source holds, so
                    // clone and original share it, unlike Unity, whose clones never share such
                    // data with their source.
                    copy.SetValue(TryCloneValue(array.GetValue(i), map, depth + 1, out e) ? e : array.GetValue(i), i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object e;
                    copy.Add(TryCloneValue(item, map, depth + 1, out e) ? e : item);
                }
                result = copy;
                return true;
            }
            if (type.IsSerializable && type.IsClass && !typeof(Delegate).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                // A class without a parameterless constructor is made without running one.
                ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                object copy = ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
                foreach (FieldInfo f in GetCopyFields(type))
                {
                    object e;
                    if (TryCloneValue(f.GetValue(value), map, depth + 1, out e))
                    {
                        f.SetValue(copy, e);
                    }
                }
                result = copy;
                return true;
            }
            return false;
        }

        private class RefComparer : IEqualityComparer<object>
        {
            public static readonly RefComparer Instance = new RefComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        // ---------------------------------------------------------------- Destroy and lookups

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        // Deferred to the end of the frame (or t seconds of scaled time later).
        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                EngineHost.msDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, t)));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        // The object's GameObject survives scene loads (a root keeps its whole hierarchy).
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // Any GameObject is marked here, a child too, whereas Unity accepts only root
                // objects or components on them and logs a warning for the others.
                go.mDontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        // Objects and components on GameObjects active in the scene.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (GameObject go in EngineHost.AllObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    result.Add(go as T);
                }
                foreach (Component c in go.mComponents)
                {
                    if (c is T && !c.mDestroyed)
                    {
                        result.Add(c as T);
                    }
                }
            }
            return result.ToArray();
        }
    }
}
