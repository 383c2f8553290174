/*
 * Controls one message box in a stack. id is its index in Game.mbc_lst and sets its panel depth to
 * id + 20. The panel and label are found lazily on first use. WillDestroy removes the box from the
 * list, moves every later box down one id and depth, and then destroys it.
 */
using UnityEngine;

public class MsgBoxCtl : MonoBehaviour {
    public int id = 0;
    UILabel _lb;
    UIPanel _panel;

    public UIPanel panel
    {
        get
        {
            if (_panel == null)
            {
                _panel = transform.GetComponent<UIPanel>();
            }
            return _panel;
        }
        
    }

    public UILabel lb
    {
        get {
            if (_lb == null)
            {
                // Needs a child named Label that carries a UILabel.
                _lb = transform.Find("Label").GetComponent<UILabel>();
            }
            return _lb;
        }
    }

    public  void SetLabelText(string text)
    {
        lb.text = text;
    }


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // 通知深度,升级或下降
    public void RenewDepth()
    {
        // For example, id 2 gives depth 22, so a higher index draws above a lower one.
        panel.depth = id + 20;
    }

    // 即将被销毁
    void WillDestroy()
    {
        // 从列表层移除
        Game.mbc_lst.RemoveAt(id);
        // 通知后续层向下移动一层
        for (int i = id; i < Game.mbc_lst.Count; i++)
        {
            // 降低层次
            Game.mbc_lst[i].id--;
            // 更新深度
            Game.mbc_lst[i].RenewDepth();
        }
        // 真正的销毁
        GameObject.Destroy(this.gameObject);
    }
}
