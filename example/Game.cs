// The start: does the host's part that the engine does for the game. It builds the scenes MainMenu, Main
// and Credit in code when they are loaded, turns typed commands into the scenes' button clicks, runs the
// frames and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using EZCameraShake;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Game
{
    /// <summary>
    /// Returned for every line that matches no case below: an unknown word, a word meant for the
    /// other scene, an empty line, or a wait without exactly one number.
    /// </summary>
    public const string Help = "commands: in the menu start, credits; in the run left, right, wait SECONDS, pause, resume, options, back, restart, menu; quit";

    /// <summary>
    /// Build must be set before Load, because Load calls it to create the scene's objects; the
    /// Frame that follows sends Start to the menu's behaviours before Main prints the first screen.
    /// </summary>
    public Game()
    {
        Engine.Build = Build;
        Engine.Load("MainMenu");
        Engine.Frame();
    }

    static void Main()
    {
        var game = new Game();
        Console.WriteLine(game.Screen());
        // Reading stops at end of input or at a line that is "quit" once trimmed, so that word
        // never reaches Command, where it would only give Help.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
            Console.WriteLine(game.Command(line));
    }

    /// <summary>
    /// GameObject.Find sees only active objects in the scene, so a name with no such object gives
    /// null and GetComponent then throws; prefabs are never found.
    /// </summary>
    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Carries out one typed command, runs the frame it falls in (or the time it waits) and tells what
    /// the screen shows then.</summary>
    public string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Keying on scene and word makes each command count only in its scene: "left" typed in
        // MainMenu gives "MainMenu left", which matches no case; an empty line gives "Main " and
        // falls to the default.
        switch (Engine.scene + " " + words.FirstOrDefault())
        {
            case "MainMenu start": Find<MenuManager>("MenuManager").StartGame(); break;
            case "MainMenu credits": Find<MenuManager>("MenuManager").CreditsButtonClicked(); break;
            case "Main left": Find<PlayerHandler>("Player").MoveLeft(); break;
            case "Main right": Find<PlayerHandler>("Player").MoveRight(); break;
            case "Main pause": Find<UIHandler>("Canvas").OpenMenu(); break;
            case "Main resume": Find<UIHandler>("Canvas").CloseMenu(); break;
            case "Main options": Find<UIHandler>("Canvas").OpenOptionsMenu(); break;
            case "Main back": Find<UIHandler>("Canvas").CloseOptionsMenu(); break;
            case "Main restart": Find<UIHandler>("Canvas").RestartLevel(); break;
            case "Main menu": Find<UIHandler>("Canvas").GoToMenu(); break;
            // The invariant culture fixes the decimal point: "wait 1.5" makes Engine.Run do
            // Math.Round(1.5 * 60) = 90 frames, while "wait 1,5" fails to parse and gives Help; a
            // negative number runs no frame.
            case "Main wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Engine.Run(seconds);
                return Screen();
            default: return Help;
        }
        // Remembered before the frame so that a scene load done at the end of that frame can be
        // noticed below.
        string scene = Engine.scene;
        Engine.Frame();
        if (Engine.scene != scene) Engine.Frame(); // a loaded scene starts in the next frame
        return Screen();
    }

    public string Screen()
    {
        var screen = new StringBuilder($"[{Engine.scene}]");
        if (Engine.scene == "MainMenu") screen.Append(" high score: " + Find<TextMeshProUGUI>("HighScore").text);
        if (Engine.scene == "Credit") screen.Append(" " + Find<TextMeshProUGUI>("CreditText").text);
        if (Engine.scene != "Main") return screen.ToString();

        var ui = Find<UIHandler>("Canvas");
        Transform player = ui.player;
        // One character for each of the first three health children: a black image shows '.', any
        // other colour '#', so only the third black gives "##."; GetChild throws with fewer than
        // three, and BuildMain makes exactly three.
        string health = string.Concat(Enumerable.Range(0, 3).Select(i => ui.healthPanel.GetChild(i).GetComponent<Image>().color == Color.black ? "." : "#"));
        // The lane is the player's x plus 5.5, rounded: the start x of -0.5 gives lane 5, x = 0.5
        // gives 6; health reads "hidden" while the panel object is inactive.
        screen.Append($" score: {ui.scoreText.text}  health: {(ui.healthPanel.gameObject.activeSelf ? $"[{health}]" : "hidden")}  lane: {Math.Round(player.position.x + 5.5)}");
        screen.Append($"  speed: {Find<GameHandler>("GameController").globalSpeed:F2}\n  ahead:");
        // Nearest first, the objects ahead that have a collider, a z above the player's, an
        // enabled renderer and a non-zero scale; props without colliders and prefabs outside the
        // scene drop out, and a clone prints as " Star(0.5, 12.0)".
        foreach (var go in Engine.Objects.Where(g => g.GetComponent<Collider>() != null && g.transform != player && g.transform.position.z > player.position.z
                     && g.GetComponent<Renderer>().enabled && g.transform.localScale != Vector3.zero).OrderBy(g => g.transform.position.z))
            screen.Append($" {go.name.Replace("(Clone)", "")}({go.transform.position.x:F1}, {go.transform.position.z:F1})");
        // A menu counts as open only while active and with an x scale above zero, so one shrunk to
        // zero reads as closed though still active.
        foreach (var menu in new[] { ui.menu, ui.optionsMenu })
            if (menu.gameObject.activeSelf && menu.localScale.x > 0) screen.Append($"\n  {menu.gameObject.name} open (scale {menu.localScale.x:F2})");
        if (ui.deadScreenGO.activeSelf)
            screen.Append($"\n  dead: final score {ui.finalScoreText.text}, objects passed {ui.objectsPassedText.text}, time {ui.timeSpentPlayingText.text}");
        return screen.ToString();
    }

    /// <summary>
    /// Engine.Load calls this while it holds back Awake and OnEnable, which it sends once the whole
    /// scene exists; any other scene name builds nothing.
    /// </summary>
    static void Build(string scene)
    {
        if (scene == "MainMenu")
        {
            var menu = new GameObject("MenuManager").AddComponent<MenuManager>();
            menu.ScoreText = new GameObject("HighScore", typeof(TextMeshProUGUI));
            new GameObject("LoadingPanel");
        }
        if (scene == "Credit") new GameObject("CreditText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = "Credits: made by the game's developers";
        if (scene == "Main") BuildMain();
    }

    static void BuildMain()
    {
        new GameObject("Main Camera", typeof(CameraShaker)).transform.position = new Vector3(0, 5, -8);

        // The Rigidbody lets the player's box raise enter events in Engine's collision step, which
        // needs a body on at least one side; the start x of -0.5 is lane 5 on screen.
        var player = new GameObject("Player", typeof(Renderer), typeof(Collider), typeof(Rigidbody), typeof(AudioSource));
        player.transform.position = new Vector3(-0.5f, 1, 0);
        var playerHandler = player.AddComponent<PlayerHandler>();
        playerHandler.audioSource = player.GetComponent<AudioSource>();
        playerHandler.deadScreenSound = Clip("dead screen");
        playerHandler.hitSound = Clip("hit");
        playerHandler.starSound = Clip("star");
        playerHandler.crystalSound = Clip("crystal");
        playerHandler.starParticles = Particles("StarParticles");
        playerHandler.crystalParticles = Particles("CrystalParticles");
        playerHandler.music = new List<AudioClip> { Clip("music 1"), Clip("music 2"), Clip("music 3") };

        var ui = new GameObject("Canvas").AddComponent<UIHandler>();
        playerHandler.uiHandler = ui;
        ui.player = player.transform;
        ui.scoreText = Child("ScoreText", new GameObject("ScorePanel"), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.scoreText.text = "score";
        // Taken out of the scene at once, so only copies made by Instantiate appear and Find never
        // sees it.
        ui.popupText = Engine.Prefab(new GameObject("PopupText", typeof(RectTransform), typeof(TextMeshProUGUI)));
        ui.leftButton = new GameObject("LeftButton", typeof(Button)).GetComponent<Button>();
        ui.rightButton = new GameObject("RightButton", typeof(Button)).GetComponent<Button>();
        ui.exitButton = new GameObject("PauseButton", typeof(Button)).GetComponent<Button>();
        ui.worldSpaceCanvas = new GameObject("WorldSpaceCanvas", typeof(Canvas)).GetComponent<Canvas>();
        ui.deadScreenGO = new GameObject("DeadScreen", typeof(RectTransform));
        ui.finalScoreText = Child("FinalScore", ui.deadScreenGO, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.objectsPassedText = Child("ObjectsPassed", ui.deadScreenGO, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        ui.timeSpentPlayingText = Child("TimeSpent", ui.deadScreenGO, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        // Turned off after its three text children exist; they inherit that through
        // activeInHierarchy, so the dead line shows only once something switches it on.
        ui.deadScreenGO.SetActive(false);
        ui.menu = (RectTransform)new GameObject("PauseMenu", typeof(RectTransform)).transform;
        ui.optionsMenu = (RectTransform)new GameObject("OptionsMenu", typeof(RectTransform)).transform;
        ui.healthPanel = (RectTransform)new GameObject("HealthPanel", typeof(RectTransform)).transform;
        for (int i = 0; i < 3; i++) Child("HealthBar", ui.healthPanel.gameObject, typeof(Image));

        var game = new GameObject("GameController").AddComponent<GameHandler>();
        game.uIHandler = ui;
        game.playerHandler = playerHandler;
        game.MaxSpeed = 3;
        game.deadParticle = Particles("DeadParticles");
        game.ground.Add(new GameObject("Ground", typeof(Renderer)));
        game.Obstacles.Add(Prefab("Obstacle", "Untagged", typeof(Rigidbody)));
        game.Obstacles.Add(Prefab("Star", "Star"));
        game.Obstacles.Add(Prefab("Crystal", "Crystal"));
        // Props get a renderer but no collider, so they raise no enter events and never appear in
        // the ahead list.
        foreach (string prop in new[] { "Stone", "Mountain", "Tree" })
            game.Props.Add(Engine.Prefab(new GameObject(prop, typeof(Renderer))));
    }

    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>An explosion that plays once; CFX_AutoDestructShuriken clears it when it is done.</summary>
    static ParticleSystem Particles(string name)
        => Engine.Prefab(new GameObject(name, typeof(ParticleSystem), typeof(CFX_AutoDestructShuriken)).GetComponent<ParticleSystem>());

    /// <summary>
    /// Each obstacle gets a renderer and a collider after the given components and is made a
    /// trigger, so touching the player raises OnTriggerEnter on both objects, never
    /// OnCollisionEnter.
    /// </summary>
    static GameObject Prefab(string name, string tag, params Type[] components)
    {
        var prefab = Engine.Prefab(new GameObject(name, components.Append(typeof(Renderer)).Append(typeof(Collider)).ToArray()) { tag = tag });
        prefab.GetComponent<Collider>().isTrigger = true;
        return prefab;
    }
}
