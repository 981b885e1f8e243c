// The host: what the Unity player does for these scripts. It loads the main menu scene, runs its frames
// and carries out the typed commands (see README), printing the screen on demand.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using BrunoMikoski.AnimationSequencer;
using DralaLio.PlayerComponents;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game
{
    public const int FramesPerSecond = 60;
    public MainMenuScene Scene { get; private set; }

    public static Game Start(bool joiningScreen = false)
    {
        return new Game { Scene = MainMenuScene.Load(joiningScreen) };
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.RunFrame();
        }
    }

    public void Wait(float seconds)
    {
        Frames((int)Math.Round(seconds * FramesPerSecond));
    }

    // Taps the action on joystick J, then lets a few frames run, as a typed command does.
    public void Press(int joystick, string action, float value = 1f)
    {
        Run($"press {joystick} {(value < 0 ? "-" : "")}{action}");
    }

    // Carries out one typed command and runs the frames that follow it before the next one.
    public void Run(string line)
    {
        Frames(Execute(line));
    }

    // Carries out one typed command; returns how many frames to run before the next one.
    public int Execute(string line)
    {
        // Splitting with RemoveEmptyEntries means repeated or leading spaces are ignored, so
        // "press  1  A" reads the same as "press 1 A"; a blank or all-space line does nothing and
        // lets no frames pass.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return 0;
        }
        switch (words[0])
        {
            case "press":
            case "hold":
                // The arguments are read by position: words[1] is the joystick number and words[2]
                // is the action. A leading minus on the action selects the value -1 and is
                // stripped before the joystick sees the name.
                string action = words[2];
                float value = action.StartsWith("-") ? -1f : 1f;
                float seconds = words[0] == "hold" ? float.Parse(words[3], CultureInfo.InvariantCulture) : 0f;
                // A hold lasts its seconds in frames, and a press lasts one frame because of
                // Math.Max(1, …). For example, "hold 0 Jump 0.5" gives 0.5 × 60 = 30 frames, while
                // "press 0 Jump" gives Max(1, 0) = 1 frame.
                ReInput.GetJoystick(int.Parse(words[1])).Press(action.TrimStart('-'), value, Math.Max(1, (int)Math.Round(seconds * FramesPerSecond)));
                // Each input command (press, hold, key, unplug, plug) lets 6 frames run
                // afterwards, which is 0.1 s at 60 frames per second.
                return 6;
            case "key":
                // The key name is matched without regard to case, so "key escape" finds
                // KeyCode.Escape. A name with no matching KeyCode makes Enum.Parse throw.
                Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                return 6;
            case "unplug":
                ReInput.Unplug(int.Parse(words[1]));
                return 6;
            case "plug":
                ReInput.Plug(int.Parse(words[1]));
                return 6;
            case "wait":
                // The wait command only returns its frame count and leaves running them to Run.
                // For example, "wait 1.5" returns 90 frames.
                return (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * FramesPerSecond);
            case "screen":
                // Printing the screen lets no frames pass, so the dump shows the state left by the
                // previous command.
                Console.Write(Screen());
                return 0;
            case "quit":
                Application.Quit();
                return 0;
            default:
                Console.WriteLine("Unknown command: " + line);
                return 0;
        }
    }

    // What is on screen: each active object with its text, image colour and fill, slider and toggle value; hidden ones (scale 0) marked.
    public string Screen()
    {
        StringBuilder text = new StringBuilder();
        // Each root of the active scene is printed depth first, one line per object, with children
        // indented two spaces per level.
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            Print(root.transform, 0, text);
        }
        return text.ToString();
    }

    private static void Print(Transform transform, int depth, StringBuilder text)
    {
        GameObject go = transform.gameObject;
        // The method returns before the child loop. A skipped object therefore hides its whole
        // subtree: any inactive object, the Managers object, and every object that carries an
        // AnimationSequencerController.
        if (!go.activeInHierarchy || go.name == "Managers" || go.GetComponent<AnimationSequencerController>() != null)
        {
            return;
        }
        text.Append(new string(' ', depth * 2)).Append(go.name);
        // An object counts as hidden when either its x or its y scale is zero, even if it is
        // active.
        if (transform.localScale.x == 0 || transform.localScale.y == 0)
        {
            text.Append(" [hidden]");
        }
        if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == go)
        {
            text.Append(" [selected]");
        }
        // For each component, the switch takes the first case that matches. Slider and Toggle are
        // tested before the general Selectable case, so a disabled slider or toggle prints its
        // value but not [disabled].
        foreach (Component component in go.GetComponents<Component>())
        {
            switch (component)
            {
                case TMP_Text tmp:
                    text.Append($" \"{tmp.text}\"");
                    break;
                case Text uiText:
                    text.Append($" \"{uiText.text}\"");
                    break;
                case Image image:
                    // A white colour is left out, and fill is shown only below 1, with two
                    // decimals. For example, a red image with fillAmount 0.25 prints its colour
                    // and then " fill 0.25".
                    text.Append(image.color == Color.white ? "" : $" colour {image.color}").Append(image.fillAmount < 1 ? $" fill {image.fillAmount:0.00}" : "");
                    text.Append(image.sprite == null ? "" : $" sprite {image.sprite.name}");
                    break;
                case Slider slider:
                    text.Append($" slider {slider.value}");
                    break;
                case Toggle toggle:
                    text.Append($" toggle {(toggle.isOn ? "on" : "off")}");
                    break;
                case ScrollRect scroll:
                    text.Append($" scroll {scroll.verticalNormalizedPosition:0.00}");
                    break;
                case Selectable selectable when !selectable.enabled || !selectable.interactable:
                    text.Append(" [disabled]");
                    break;
                case JoinScreenPlayer player:
                    text.Append($" player {player.GetPlayerId()} skin {player.SkinId} {player.currentState}{(player.ready ? " ready" : "")}");
                    break;
                // This case applies only when the skin data has a colour palette. The three
                // texture names are read from the body renderer's material, and a texture that is
                // not set prints as an empty name.
                case PlayerSkin skin when skin.skinData?.colorPalette != null:
                    Material material = skin.bodyRenderer.material;
                    text.Append($" skin colour {skin.skinData.colorPalette.joinscreenBGColor} parts {material.GetTexture("_Body")?.name}, {material.GetTexture("_Arms")?.name}, {material.GetTexture("_Legs")?.name}");
                    break;
            }
        }
        text.AppendLine();
        for (int i = 0; i < transform.childCount; i++)
        {
            Print(transform.GetChild(i), depth + 1, text);
        }
    }
}
