// The example: plays the part of Unity's player. It builds the scenes (Scenes.cs), loads Menu and
// runs frames from commands typed one a line, until `quit` or the end of input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Example
{
    public static void Main(string[] args) {
        // Each flag is on only when that exact argument appears; any other argument is ignored.
        Start(args.Contains("--mobile"), args.Contains("--dev"));
        Console.WriteLine("Menu loaded. Commands: frames N, axis NAME VALUE, key NAME, click Type.method, touch Type, show, quit");
        string line;
        // Engine.quit is checked before each read, so a script that calls Application.Quit ends
        // the loop without waiting for more input. A null from ReadLine means the input has ended.
        while (!Engine.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
            Do(line);
        }
    }

    /// <summary>A fresh start: the scenes are registered and Menu is loaded.</summary>
    public static void Start(bool mobile, bool devMode) {
        // Reset must come first because it clears the scene table that Register then fills.
        // LoadScene refuses a name that is not yet registered.
        Engine.Reset();
        Scenes.Register(mobile, devMode);
        // LoadScene only records Menu as the next scene. The EndFrame call after it builds the
        // scene and wakes its objects.
        SceneManager.LoadScene("Menu");
        Engine.EndFrame();
    }

    public static void Do(string line) {
        // Empty entries are dropped, so "frames   3" has two words. A blank line gives an empty
        // array, which the "" case ignores.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault() ?? "") {
            case "":
                break;
            // A count of zero or less runs no frames. The loop also stops early once a script
            // quits.
            case "frames" when words.Length == 2 && int.TryParse(words[1], out int frames):
                for (int i = 0; i < frames && !Engine.quit; i++) {
                    Engine.Step();
                }
                break;
            // The invariant culture reads "0.5" as a half whatever the machine's locale. The axis
            // keeps this value until it is set again.
            case "axis" when words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value):
                Input.SetAxis(words[1], value);
                break;
            case "key" when words.Length == 2:
                // The press lasts only until the end of the next frame, when Step clears it.
                Input.Press(words[1]);
                break;
            // "click MenuUI.Play" names a type and a method. "a.b.c" has three parts and falls to
            // the unknown-command message.
            case "click" when words.Length == 2 && words[1].Split('.').Length == 2:
                Click(words[1].Split('.')[0], words[1].Split('.')[1]);
                break;
            case "touch" when words.Length == 2:
                Touch(words[1]);
                break;
            case "show" when words.Length == 1:
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>Calls a public method of the active component, as a button's click does.</summary>
    static void Click(string typeName, string methodName) {
        var target = Find(typeName);
        // Only a public method that takes no arguments is found, the shape a button's handler has.
        var method = target?.GetType().GetMethod(methodName, Type.EmptyTypes);
        if (target is null) {
            return;
        } else if (method is null) {
            Console.WriteLine(typeName + " has no public method " + methodName);
            return;
        }
        try {
            method.Invoke(target, null);
        } catch (TargetInvocationException e) {
            Console.Error.WriteLine(e.InnerException);
        }
        // The frame ends at once, so a Destroy or LoadScene asked for by the method takes effect
        // before the next command.
        Engine.EndFrame();
    }

    /// <summary>The player enters the trigger of the active component.</summary>
    static void Touch(string typeName) {
        var target = Find(typeName);
        var player = Object.FindObjectsOfType(typeof(PlayerMove)).FirstOrDefault() as PlayerMove;
        if (target is null) {
            return;
        } else if (player is null) {
            Console.WriteLine("the player is not there");
            return;
        }
        // The player's Collider is passed as the argument, as a trigger handler that takes the
        // other collider expects.
        target.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
        Engine.EndFrame();
    }

    static Component Find(string typeName) {
        // The name is looked up in the assembly that holds GlobalStats, so it must be the type's
        // full name. An unknown name gives null and the message below.
        var type = typeof(GlobalStats).Assembly.GetType(typeName);
        // Only components on active objects in the play world count, and the first one found is
        // used.
        var found = type is null ? null : Object.FindObjectsOfType(type).FirstOrDefault() as Component;
        if (found is null) {
            Console.WriteLine("no active " + typeName);
        }
        return found;
    }

    static void Show() {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time scale " + Time.timeScale);
        foreach (var root in Engine.Roots()) {
            Show(root.transform, "");
        }
        Console.WriteLine("music mixer: " + Scenes.musicMixer);
        Console.WriteLine("sound mixer: " + Scenes.soundMixer);
    }

    static void Show(Transform t, string indent) {
        // An inactive object is skipped together with all its children, whatever their own active
        // flags.
        if (!t.gameObject.activeSelf) {
            return;
        }
        var line = indent + t.gameObject.name;
        foreach (var component in t.gameObject.GetComponents<Component>()) {
            // Line breaks in text are escaped so each object stays on one line. Other component
            // types add nothing.
            line += component switch {
                TextMeshProUGUI text => " \"" + text.text.Replace("\n", "\\n") + "\"",
                Button button => button.interactable ? " [button]" : " [button, not interactable]",
                ParticleSystem particles => particles.isPlaying ? " [particles playing]" : " [particles stopped]",
                Camera camera => " fov " + camera.fieldOfView.ToString("F1", CultureInfo.InvariantCulture),
                _ => "",
            };
        }
        // A position at the origin, and a rotation whose w is nearly 1 (close to no turn), are
        // left out to keep lines short.
        if (t.position.magnitude > 0) {
            line += " at " + t.position;
        }
        if (t.rotation.w < 0.99999f) {
            line += " turned " + t.rotation;
        }
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) {
            Show(t.GetChild(i), indent + "  ");
        }
    }
}
