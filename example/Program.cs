// Console host for the game: loads the scenes, runs frames of 0.02 s, takes the player's input as
// typed commands, one a line, and prints what the screen would show and the speakers would play.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Length of every frame the host steps. Run turns a duration into a count of these frames, and
    /// press runs exactly one of them, so the key's one-frame down state is used up by that frame.
    /// </summary>
    const float Frame = 0.02f;
    /// <summary>
    /// Floaters already printed, so each one is reported once, at the first frame it is found.
    /// Entries that compare equal to null are dropped each frame before the new search.
    /// </summary>
    static readonly HashSet<Floater> seenFloaters = new HashSet<Floater>();
    /// <summary>
    /// Last reported visibility by panel name. A line is printed only when the visibility found in
    /// a frame differs from this one.
    /// </summary>
    static readonly Dictionary<string, bool> panelShown = new Dictionary<string, bool>();

    public static void Main()
    {
        Begin();
        Console.WriteLine("commands: hold <Horizontal|Vertical> <value>, press <C|F|Space|Escape>, run <seconds>, spawn <x> <z> <level> [typeBias], hud, look, quit");
        string line;
        // Ends at the end of input, or at a line that reads quit once surrounding spaces are
        // trimmed.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Do(line);
        }
    }

    /// <summary>Loads the first scene and shows its first frame.</summary>
    public static void Begin()
    {
        // Parsing and printing then use a dot for decimals whatever the machine's locale, so "hold
        // Vertical 0.5" reads the same everywhere.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Removing before adding keeps exactly one subscription when Begin is called more than
        // once.
        Engine.Reported -= Console.WriteLine;
        Engine.Reported += Console.WriteLine;
        seenFloaters.Clear();
        panelShown.Clear();
        Scenes.Start();
        Run(Frame);
    }

    /// <summary>Carries out one command line; a bad one prints a short error.</summary>
    public static void Do(string line)
    {
        // Only parse failures are caught here, such as a word that is not a number or a byte above
        // 255. Any other exception from the game propagates out of Do.
        try
        {
            // Empty entries are dropped, so repeated spaces between words do not count as words.
            Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }

    static void Do(string[] words)
    {
        // A blank line matches the empty case and does nothing. A known command with the wrong
        // arguments fails its when guard and falls through to the error line below.
        switch (words.Length == 0 ? "" : words[0])
        {
            case "":
                return;
            case "hold" when words.Length == 3 && (words[1] == "Horizontal" || words[1] == "Vertical"):
                // The value is clamped, so "hold Vertical 3" sets 1. It stays set across frames
                // until another hold or Begin clears it.
                Engine.SetAxis(words[1], Mathf.Clamp(float.Parse(words[2]), -1f, 1f));
                return;
            case "press" when words.Length == 2 && Enum.GetNames<KeyCode>().Contains(words[1]):
                // The name check comes first, so unknown names, and numeric strings that
                // Enum.Parse would accept, are refused. One frame then runs while the key counts
                // as down.
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                Run(Frame);
                return;
            // The guard parses the number as well, so a bad number throws here and is reported by
            // the catch above. A negative duration gives the unknown-command error.
            case "run" when words.Length == 2 && float.Parse(words[1]) >= 0:
                Run(float.Parse(words[1]));
                return;
            case "spawn" when words.Length == 4 || words.Length == 5:
                // Without a fifth word typeBias is 255, the value Scenes passes for its starting
                // creatures.
                Spawn(float.Parse(words[1]), float.Parse(words[2]), int.Parse(words[3]), words.Length == 5 ? byte.Parse(words[4]) : (byte)255);
                return;
            case "hud" when words.Length == 1:
                Hud();
                return;
            case "look" when words.Length == 1:
                Look();
                return;
        }
        Console.WriteLine("error: unknown command or arguments: " + string.Join(' ', words));
    }

    static void Run(float seconds)
    {
        // Durations round to whole frames with banker's rounding. For example, 1 s gives 50
        // frames, 0.03 s gives round(1.5) = 2, and 0.01 s gives round(0.5) = 0, so nothing runs.
        for (int i = (int)MathF.Round(seconds / Frame); i > 0; i--)
        {
            Engine.Step(Frame);
            seenFloaters.RemoveWhere(floater => floater == null);
            // Add returns false for a floater already in the set, so the filter also records each
            // new one as seen.
            foreach (var floater in UnityEngine.Object.FindObjectsOfType<Floater>().Where(seenFloaters.Add))
            {
                Console.WriteLine("floater \"" + floater.myString + "\"");
            }
            // A panel of the scene that was unloaded counts as hidden.
            foreach (var name in panelShown.Keys.Union(Scenes.Panels.Keys).ToList())
            {
                var shown = Scenes.Panels.TryGetValue(name, out var panel) && panel.activeSelf;
                // A name not yet recorded reads as false. A panel that starts hidden prints
                // nothing, and one first found active prints shown.
                panelShown.TryGetValue(name, out var wasShown);
                if (shown != wasShown)
                {
                    Console.WriteLine("panel " + name + (shown ? " shown" : " hidden"));
                }
                panelShown[name] = shown;
            }
        }
    }

    static void Spawn(float x, float z, int level, byte typeBias)
    {
        // Only the Encounter scene builds a GameManager, so spawning in the Menu scene prints this
        // error.
        var gameManager = UnityEngine.Object.FindObjectOfType<GameManager>();
        if (gameManager == null)
        {
            Console.WriteLine("error: no creatures in this scene");
            return;
        }
        var creature = gameManager.SpawnIdentimon(new Vector3(x, 0, z), level, typeBias);
        // Steps one frame before printing, so the description reflects the creature after the
        // engine has run a frame on it.
        Run(Frame);
        Console.WriteLine("spawned " + Describe(creature));
    }

    static string Describe(Identimon c) =>
        $"{c.identimonName} type {c.typeText.text} level {c.level} HP {c.currentHp}/{c.hp} power {c.power} toughness {c.toughness} "
        + $"hostile {c.isHostile} aggro {c.isAggroed} at {c.transform.position}";

    static void Hud()
    {
        var hud = UnityEngine.Object.FindObjectOfType<HudManager>();
        if (hud == null)
        {
            Console.WriteLine("error: no HUD in this scene");
            return;
        }
        // The research and cooldown parts appear only while their value texts are active.
        Console.WriteLine($"level {hud.levelText.text}  HP {hud.hpSlider.value:F2}  MP {hud.mpSlider.value:F2}  XP {hud.xpSlider.value:F2}  identidex {hud.identidexText.text}"
            + (hud.ipsText.gameObject.activeSelf ? $"  {hud.ipsCaptionText.text} {hud.ipsText.text} IPS" : "")
            + (hud.cooldownText.gameObject.activeSelf ? $"  {hud.cooldownCaptionText.text} {hud.cooldownText.text}" : "")
            + $"  time {hud.timeText.text}");
    }

    static void Look()
    {
        var p = UnityEngine.Object.FindObjectOfType<PlayerManager>();
        if (p != null)
        {
            // Counts only direct children of the player named Armour. Deeper descendants are not
            // included.
            var carried = Enumerable.Range(0, p.transform.childCount).Count(i => p.transform.GetChild(i).name == "Armour");
            Console.WriteLine($"player at {p.transform.position} heading {p.heading:F0} speed {p.currentSpeed:F2} level {p.level} HP {p.currentHp}/{p.hp} "
                + $"MP {p.currentMp}/{p.mp} XP {p.currentXp}/{p.xp} power {p.power} toughness {p.toughness} gold bars {p.goldBars} "
                + $"skill {p.skillId} type {p.type} capture mode {(p.isInCaptureMode ? "on" : "off")} armour {carried}");
        }
        foreach (var creature in UnityEngine.Object.FindObjectsOfType<Identimon>())
        {
            Console.WriteLine("creature " + Describe(creature));
        }
        // Pickups and stations are recognised by script type and printed under their object's
        // name.
        foreach (var script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            if (script is ArmorManager || script is GoldBarManager || script is HealthReplenishManager || script is ManaReplenishManager || script is SpeedUpManager)
            {
                Console.WriteLine($"pickup {script.name} at {script.transform.position}");
            }
            else if (script is ResearchTrigger)
            {
                Console.WriteLine($"station {script.name} at {script.transform.position}");
            }
        }
    }
}
