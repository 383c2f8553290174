// Stands in for UnityEngine's rendering types: Renderer, LineRenderer, Material, Texture, Texture2D, Canvas
// and Gizmos. Nothing is drawn; each holds the values the game gives it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material mSharedMaterial;
        private Material mMaterial;
        private Renderer mMaterialOwner;

        public int sortingOrder;

        // As in Unity, the first read makes this renderer its own copy of the shared material (for a
        // clone, the material of the renderer it was cloned from), so a change through it does not
        // reach other renderers (a clone copies the reference, so the owner is checked too).
        public Material material
        {
            get
            {
                if (ReferenceEquals(mMaterial, null) || !ReferenceEquals(mMaterialOwner, this))
                {
                    mMaterial = ReferenceEquals(mSharedMaterial, null) ? new Material() : new Material(mSharedMaterial);
                    mMaterialOwner = this;
                    mSharedMaterial = mMaterial;
                }
                return mMaterial;
            }
        }

        // A unit box at the object, scaled by the object's and its parents' scale.
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] mPositions = new Vector3[2];

        public bool useWorldSpace = true;
        public float startWidth = 1f;
        public float endWidth = 1f;

        public void SetVertexCount(int count)
        {
            System.Array.Resize(ref mPositions, count < 0 ? 0 : count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= mPositions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            mPositions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> mFloats = new Dictionary<string, float>();

        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = 2000;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            mFloats = new Dictionary<string, float>(source.mFloats);
        }

        public void SetFloat(string propertyName, float value)
        {
            mFloats[propertyName] = value;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    // A picture held as a pixel buffer, row 0 at the bottom as in Unity.
    public class Texture2D : Texture
    {
        private Color[] mPixels;

        public Texture2D() : this(0, 0)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            mPixels = new Color[width * height];
        }

        // Coordinates outside the picture wrap around (Unity's default repeat mode).
        public Color GetPixel(int x, int y)
        {
            if (mPixels.Length == 0)
            {
                return Color.clear;
            }
            return mPixels[Wrap(y, height) * width + Wrap(x, width)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                mPixels[y * width + x] = color;
            }
        }

        private static int Wrap(int v, int size)
        {
            v %= size;
            return v < 0 ? v + size : v;
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        // Gizmos draw only in the editor's scene view, which calls a script's OnDrawGizmos; the centre of
        // each sphere asked for is kept here (the host clears the list before it asks).
        public static readonly List<Vector3> SphereCenters = new List<Vector3>();

        public static void DrawSphere(Vector3 center, float radius)
        {
            SphereCenters.Add(center);
        }
    }
}
