using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: a console host that builds the game's scene and runs it on commands from standard input,
/// one a line. It does the engine's and the devices' part; every result it prints comes from the game.
/// </summary>
public static class Program
{
    private const string Usage = "commands: F1 | F2 | Space | wait S | move X Y | press NAME | release NAME | hand X Y Z | letgo | status";

    public static void Main()
    {
        var scene = GameScene.Build();
        Engine.Step(1f / 60f);
        Vegetoid held = null;
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            Console.WriteLine("> " + line.Trim());
            float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words[0])
                {
                    case "F1":
                    case "F2":
                    case "Space":
                        Engine.PressKey(Enum.Parse<KeyCode>(words[0]));
                        Engine.Step(1f / 60f);
                        held = UnityEngine.Object.FindObjectsOfType<Vegetoid>().FirstOrDefault(v => v.CurrentState == VegetoidState.InHand) ?? held;
                        break;
                    case "wait":
                        Engine.Run(Number(1));
                        break;
                    case "move":
                        scene.Actions["Move"].Set(new Vector2(Number(1), Number(2)));
                        break;
                    case "press":
                        scene.Actions[words[1]].Press();
                        break;
                    case "release":
                        scene.Actions[words[1]].Release();
                        break;
                    case "hand":
                        scene.Hand.position = new Vector3(Number(1), Number(2), Number(3));
                        break;
                    case "letgo":
                        held?.PhysicsFollower.LetGo();
                        break;
                    case "status":
                        var player = scene.Player;
                        var slider = scene.Display.ProgressSlider.BaseSlider;
                        Console.WriteLine(FormattableString.Invariant(
                            $"round: {scene.GameFlow.CurrentGameState}, progress: {scene.GameFlow.GetTotalGenocideProgress():0.00}, display: {scene.Display.GameStateText.text} {slider.value:0.00} clock {scene.Display.ClockImage.fillAmount:0.00}, player: {player.transform.position} grounded {player.IsGrounded} crouched {player.IsCrouched} sprinting {player.IsSprinting} sliding {player.IsSliding}, held: {(held != null ? held.CurrentState.ToString() : "none")}"));
                        break;
                    default:
                        Console.WriteLine(Usage);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is System.Collections.Generic.KeyNotFoundException)
            {
                Console.WriteLine(Usage);
            }
        }
    }
}
