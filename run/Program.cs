using System;
using UnityEngine;

/// <summary>
/// The program: Unity's part of the game. It builds the start scene, registers the scene
/// builders, drives frames at 30 fps, taps where the game waits for a tap (the announcement) and
/// stops once the lobby's first screen is up, or after the frame limit. The game's log goes to
/// the console (EngineHost.Log). Engine settings come from the environment (see EngineHost).
/// Arguments: --older (the Version.csv start), --frames N (frame limit, default 9000); or
/// serve [configFolder] [port] to run the stand-in for the game's servers instead, or
/// tool NAME args... to run a developer tool (ToolScene).
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "serve")
        {
            GameServer.Serve(args);
            return 0;
        }
        if (args.Length > 0 && args[0] == "tool")
        {
            return ToolScene.Run(args);
        }
        bool older = Array.IndexOf(args, "--older") >= 0;
        int maxFrames = 9000;
        int i = Array.IndexOf(args, "--frames");
        if (i >= 0 && i + 1 < args.Length)
        {
            maxFrames = int.Parse(args[i + 1]);
        }

        return Start(older, maxFrames);
    }

    /// <summary>
    /// Starts the game from the start scene and runs it until the lobby's first screen is up.
    /// Returns 0 then, 1 when the start fails or runs out of frames.
    /// </summary>
    public static int Start(bool older, int maxFrames)
    {
        // "Logo" is the scene the start switches to: the lobby scene.
        EngineHost.RegisterScene("Logo", LobbyScene.Build);
        EngineHost.RegisterScene("Battle", BattleScene.Build);
        GameState start = StartScene.Build(older);

        int frames = 0;
        if (!older)
        {
            InitializingNew initializing = (InitializingNew)start;
            frames += EngineHost.RunUntil(() => initializing.Annoce.activeSelf || initializing.ErrorDialog.activeSelf, maxFrames, FrameTime);
            if (initializing.ErrorDialog.activeSelf)
            {
                Console.WriteLine("start failed: the error dialog is up");
                initializing.ErrorDialogClick();
                return 1;
            }
            if (!initializing.Annoce.activeSelf)
            {
                Console.WriteLine("start did not finish in " + frames + " frames");
                return 1;
            }
            // The player taps the announcement.
            initializing.AnnoceClickToLogo();
        }

        frames += EngineHost.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Lobby) || EngineHost.QuitRequested,
            maxFrames - frames, FrameTime);
        if (!Game.Singleton.IsInCurrentState(GameState.States.Lobby))
        {
            Console.WriteLine("the lobby did not come up in " + frames + " frames");
            return 1;
        }
        // One second for the lobby to put up its first screen.
        frames += EngineHost.RunUntil(() => false, 30, FrameTime);
        Console.WriteLine("lobby up after " + frames + " frames");
        return 0;
    }
}
