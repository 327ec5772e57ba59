// The host's part for the mini-games' prefabs that the game loads from Resources: what each prefab holds beyond
// the fields that the filler fills (EngineHost.RegisterPrefab with a builder): the lists of its parts, the clips
// of its animation players, the connections of its tiles. Registered after the plain prefabs, so these win.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class MiniGamePrefabs
{
    public static void Register()
    {
        // Pipe problems: the grid of tiles (straight and corner pieces with their openings, the buttons that rotate
        // them), three answer buttons each holding its section of pipe; a UI prefab, laid out in RectTransforms.
        EngineHost.RegisterPrefab("Pipe Problems Game", go =>
        {
            PipeProblems game = go.GetComponent<PipeProblems>();
            Clips(game.gridAnimation, "Pipe Grid");
            Clips(game.sectionButtonsAnimation, "Pipe Section Buttons");
            game.buttonTilePrefab.gameObject.AddComponent<Button>();
            game.straightTilePrefab.connections = new[] { true, false, true, false };
            game.cornerTilePrefab.connections = new[] { true, false, false, true };
            game.cornerTilePrefab.isCornerPiece = true;
            game.endPointPrefab.connections = new[] { false, false, true, false };
            game.cheatButtonPrefab.AddComponent<Button>();
            game.pipeButtons = Enumerable.Range(0, 3).Select(i => Child(go, "Pipe Button " + (i + 1), typeof(Image), typeof(CanvasGroup), typeof(Button)).GetComponent<Button>()).ToArray();
            game.buttonPipeParents = game.pipeButtons.Select(button => Child(button.gameObject, "Pipes")).ToArray();
        }, typeof(RectTransform), typeof(PipeProblems));
    }

    // An animation player with its clips (half a second each; nothing is drawn).
    static void Clips(AnimationPlayer player, params string[] names)
    {
        Animation animation = player.GetComponent<Animation>() ?? player.gameObject.AddComponent<Animation>();
        foreach (string name in names)
        {
            animation.AddClip(new AnimationClip { name = name, length = 0.5f }, name);
        }
        animation.clip = animation.clip ?? animation[names[0]].clip;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
