/*
 * Base component for the game's UI. Unity's Awake, Start and Update are forwarded to the virtual
 * UIAwake, UIStart and UIUpdate, and setting ShowEnable or HideEnable requests Show or Hide on the
 * next frame. Static helpers load UI prefabs through AssetsManager and attach them under a parent.
 * Objects are shown or hidden by moving them to x 0 or x 3000.
 */
using UnityEngine;
/// <summary>
/// @Description: UI基类组件
/// </summary>
public class KXUI : MonoBehaviour
{
    public KXUI.UIdelegate KXUIdelegate;
    protected Transform thisTransform;
    protected bool UpdateEnable = true;

    public static int
        //隐藏x坐标
    HideV3X = 3000;

    public static int
        //显示x坐标
    ShowV3X = 0;

    public bool ShowEnable { get; set; }

    public bool HideEnable { get; set; }
    private void Awake()
    {
        thisTransform = transform;
        // The flags are reset before UIAwake runs, so a subclass may set them there.
        ShowEnable = false;
        HideEnable = false;
        UIAwake();
    }

    private void Start()
    {
        UIStart();
    }

    private void Update()
    {
        // At most one request is handled per frame, with Show before Hide, and UIUpdate is skipped
        // on that frame. A Hide set together with a Show waits for the next frame.
        if (ShowEnable)
        {
            Show();
            ShowEnable = false;
        }
        else if (HideEnable)
        {
            Hide();
            HideEnable = false;
        }
        else if (UpdateEnable)
        {
            UIUpdate();
        }
    }

    protected virtual void UIAwake()
    {
    }
    
    protected virtual void UIStart()
    {
    }
    
    protected virtual void UIUpdate() 
    {
    }

    protected virtual void Show()
    {
    }

    protected virtual void Hide()
    {
    }
    
    protected void ResetTweenAnimAndPlay(UITweener ut)
    {
        if (ut != null)
        {
            ut.ResetToBeginning();
            ut.PlayForward();
        }
    }
    
    protected void SetGOActive(GameObject go, bool active)
    {
        if (go != null)
        {
            // SetActive is called only when the state changes; a null object is ignored.
            if (go.activeSelf != active)
            {
                go.SetActive(active);
            }
        }
    }
    
    public static GameObject BuildAndAddChild(GameObject parent, string prefabName)
    {
        return AddChild(parent, BuildUIPrefab(prefabName));
    }
    
    public static GameObject AddChild(GameObject parent, GameObject go)
    {
        // The child's local position, rotation and scale are reset. If either side is null nothing
        // is attached, and go is returned unchanged.
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
        return go;
    }
    
    public static GameObject BuildUIPrefab(string prefabName, bool instantiate = true)
    {
        return BuildPrefab(prefabName, AssetsManager.ResType.UIObject, instantiate);
    }
    
    public static GameObject BuildPrefab(string prefabName, AssetsManager.ResType type, bool instantiate = true)
    {
        return AssetsManager.Singleton.LoadObjectFromPath(prefabName, type, instantiate);
    }
    
    public void ShowGameObject(GameObject go)
    {
        Transform _transform = go.transform;
        if (_transform.localPosition.x != ShowV3X)
        {
            // Only x changes; y is kept, and z is set to 0 by the two-argument Vector3.
            _transform.localPosition = new Vector3(ShowV3X, _transform.localPosition.y);
        }
    }

    public void HideGameObject(GameObject go)
    {
        Transform _transform = go.transform;
        if (_transform.localPosition.x != HideV3X)
        {
            _transform.localPosition = new Vector3(HideV3X, _transform.localPosition.y);
        }
    }
    public delegate void UIdelegate(object o);
}
