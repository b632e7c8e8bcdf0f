using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>Starts the game and types commands at the example host, as a player at the console does.</summary>
static class Play
{
    /// <summary>Starts the game with a fixed random seed; returns what the host printed.</summary>
    public static string Start(int seed = 1)
    {
        Random.InitState(seed);
        return Printed(Program.Begin);
    }

    /// <summary>Types the commands, one a line; returns what the host printed.</summary>
    public static string Type(params string[] commands) => Printed(() => System.Array.ForEach(commands, Program.Do));

    static string Printed(System.Action action)
    {
        var console = System.Console.Out;
        var output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return output.ToString();
    }

    public static PlayerManager Player => Object.FindObjectOfType<PlayerManager>();
    public static GameManager Manager => Object.FindObjectOfType<GameManager>();

    /// <summary>Places a creature with the spawn command ("x z level [typeBias]") and returns it.</summary>
    public static Identimon Spawn(string arguments)
    {
        Type("spawn " + arguments);
        return Object.FindObjectsOfType<Identimon>().Last();
    }
}
