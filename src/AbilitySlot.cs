/*
 * Drives one ability button in the HUD. Each update it writes the remaining cooldown into a label
 * and fades the button when the player's aircraft sits behind it on screen. The cooldown text is
 * the length set by SetCooldown scaled by the Shade fill amount. The overlap test puts the button
 * and the player into screen space, corrects x for the TV layout, and builds a rectangle around
 * the button.
 */
using UnityEngine;

public class AbilitySlot : MonoBehaviour
{
    public UISprite Background;
    public UISprite NameSprite;
    public UISprite Sprite;

    public UILabel StockMaximum;

    public UILabel CdTime;
    public UISprite Shade;

    bool mSpellCast;
    bool mEnabled;
    Rect mRect;
    float mCooldown;

    public bool Enabled
    {
        get { return mEnabled; }
        set
        {
            mEnabled = value;
            this.gameObject.SetActive(value);
        }
    }

    public virtual void OnGameUpdate(float dt)
    {
        if (Shade.fillAmount > 0)
            CdTime.text = ((int)(mCooldown * Shade.fillAmount) + 1) + string.Empty;
        SuperMan superMan = GameScene.Singleton.mSuperMan;
        if (superMan == null)
        {
            // Without a player aircraft there is nothing to test against, so the button keeps
            // whatever alpha it had.
            return;
        }
        Vector3 uiButtonPos = Game.NGUICamera.WorldToScreenPoint(Background.transform.position);
        Vector3 hitPostion = Camera.main.WorldToScreenPoint(superMan.transform.position);
        float h = Background.height;
        //tv版特殊处理
        if (Game.Singleton.GameVersion == Game._GameVersion.TV)
        {
            // On TV the game area is narrower than the screen. deltW is each side margin; both x
            // values are shifted by it and rescaled to the standard width so they share the game
            // area's coordinates.
            float gameViewportW = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
            float deltW = (Screen.width - gameViewportW) * 0.5f;

            hitPostion.x -= deltW;
            hitPostion.x = hitPostion.x * Game.Singleton.StandardAspectW / gameViewportW;

            uiButtonPos.x -= deltW;
            uiButtonPos.x = uiButtonPos.x * Game.Singleton.StandardAspectW / gameViewportW;

            h *= Screen.height / Game.Singleton.GameAreaH;


        }
        // Rect.Set takes x, y, width, height, but here width and height receive the right and top
        // edges, and the test below compares against them as edges.
        mRect.Set(uiButtonPos.x - Background.width * .5f, uiButtonPos.y - h * .5f, uiButtonPos.x + Background.width * .5f, uiButtonPos.y + h * .5f);

        // The comparisons are strict, so a point exactly on an edge counts as outside and the
        // button keeps full alpha.
        if (hitPostion.x > mRect.x && hitPostion.x < mRect.width && hitPostion.y > mRect.y && hitPostion.y < mRect.height)
        {
            Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 0.2f);
        }
        else
        {
            Background.color = new Color(Background.color.r, Background.color.g, Background.color.b, 1f);
        }
    }

    public void SetCooldown(float time)
    {
        mCooldown = time;
    }
    public bool spellCast
    {
        get { return mSpellCast; }
        set
        {
            mSpellCast = value;
            // The countdown label is shown only while the spell-cast flag is true.
            CdTime.enabled = value;
        }
    }
}
