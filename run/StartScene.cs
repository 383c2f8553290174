using UnityEngine;
using static BattleScene;

/// <summary>
/// Unity's part of the start scene: the Game object (kept across scenes, with its loading
/// overlay) and the Initializing state under a UI root, with the widgets its fields name. The
/// logo fill starts empty, and the announcement and error dialog start hidden.
/// </summary>
public static class StartScene
{
    /// <summary>
    /// Builds the scene and returns its state: InitializingNew (Config.csv), or Initializing (the
    /// older Version.csv start) when older is set.
    /// </summary>
    public static GameState Build(bool older)
    {
        GameObject gameGo = new GameObject("Game");
        Game game = gameGo.AddComponent<Game>();
        GameObject loading = Child(gameGo, "Loading");
        game.LoadingUI = loading.AddComponent<Loading>();
        loading.SetActive(false);

        GameObject root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        Camera uiCamera = Child(root, "Camera").AddComponent<Camera>();
        GameObject logo = Child(root, "ArmorLogo");
        UISprite fill = logo.AddComponent<UISprite>();
        fill.fillAmount = 0f;
        UILabel label = Child(root, "TestLabel").AddComponent<UILabel>();

        if (older)
        {
            Initializing initializing = Child(root, "Initializing").AddComponent<Initializing>();
            initializing.mUIcamera = uiCamera;
            initializing.testLable = label;
            initializing.mArmorLogoSprite = fill;
            return initializing;
        }

        InitializingNew state = Child(root, "Initializing").AddComponent<InitializingNew>();
        state.TestLabel = label;
        state.ArmorLogo = logo;
        state.mArmorLogoSprite = fill;
        GameObject texture = Child(root, "Texture");
        texture.AddComponent<UITexture>();
        state.tTexture = texture;
        state.Annoce = Child(root, "Annoce");
        state.Annoce.SetActive(false);
        state.ErrorDialog = Child(root, "ErrorDialog");
        state.ErrorDialog.SetActive(false);
        return state;
    }
}
