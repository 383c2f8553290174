/*
 * Builds a results list of label and value rows by cloning a template row and stacking each clone
 * under the previous one, then removes the rows when the panel is dismissed. AddLine returns the
 * component so that calls can be chained. OnChick hides the shade and the panel, restores the game
 * time scale and behavior params, and destroys the cloned rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessSettlementUI : MonoBehaviour
{
    public GameObject Line;
    [Tooltip("购买倒计时")]
    public UILabel TimeLimit;
    
    void Start () {
        
    }
    
    private int mIndex;
    private List<GameObject> mLineUIs = new List<GameObject>();
    private float mTimeDt = 3.5f;
    public void OnChick()
    {
        HideUI();
    }
    
    public EndlessSettlementUI AddLine(string text, int num)
    {
        // Concatenating with an empty string turns the int into its text form.
        return AddLine(text, string.Empty + num);
    }
    public EndlessSettlementUI AddLine(string text, string num)
    {
        GameObject go = Instantiate(Line);
        if (go != null)
        {
            Transform text_t = go.transform.Find("text");
            if (text_t != null)
            {
                UILabel text_l = text_t.GetComponent<UILabel>();
                if (text_l != null)
                {
                    text_l.text = text;
                }
            }
            Transform num_t = go.transform.Find("num");
            if (num_t != null)
            {
                UILabel num_l = num_t.GetComponent<UILabel>();
                if (num_l != null)
                {
                    num_l.text = num;
                }
            }
            
            go.transform.parent = Line.transform.parent;
            // Each row sits 45 units below the one before it, so the third row (mIndex 2) lands 90
            // units below the template.
            go.transform.localPosition = Line.transform.localPosition - Vector3.up * mIndex * 45;
            go.transform.localScale = Vector3.one;
            ++mIndex;
            mLineUIs.Add(go);
        }
        
        return this;
    }
    
    private void HideUI()
    {
        mTimeDt = 3.5f;
        mIndex = 0;
        GameScene.Singleton.mBattle.Shade.SetActive(false);
        gameObject.SetActive(false);
        BasicSuperManBehaviors.RestoreGlobalBehaviorParams(true);
        GameScene.Singleton.SetGameTimeScale(1f);
        // Destroying the clones and resetting mIndex lets the next run of AddLine calls start
        // again at the template's position.
        for (int i = 0; i < mLineUIs.Count; ++i)
        {
            Destroy(mLineUIs[i]);
        }
        mLineUIs.Clear();
    }
}
