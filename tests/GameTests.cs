/*
 * Drives the game through the text commands of Game.Command, such as start, wait N, left, pause
 * and menu, which return the screen as text, and inspects scene objects through Engine.Objects and
 * GameObject.Find. EngineTest resets Time.timeScale for each test and captures Console output, so
 * sound, ad and similar log lines can be asserted. Because that output, static fields such as
 * PlayerHandler.alive and the PlayerPrefs are shared by the whole process, test parallelization is
 * turned off. Run, Place and Die set up a run with only plain obstacles and then script hits,
 * pickups and deaths against the player.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The engine stand-in is one per process: each test starts unpaused and keeps the console lines.</summary>
public abstract class EngineTest
{
    /// <summary>
    /// Each test gets a new instance, so each starts with an empty log.
    /// </summary>
    protected readonly StringWriter console = new StringWriter();

    protected EngineTest()
    {
        // Time.timeScale is static, so a value left by an earlier test would carry over without
        // this reset.
        Time.timeScale = 1;
        // Console.SetOut replaces the output for the whole process, which is one reason tests must
        // not run in parallel.
        Console.SetOut(console);
    }
}

/// <summary>The game's jobs, through the scenes as the start builds them and its typed commands.</summary>
public class GameTests : EngineTest
{
    readonly Game game;
    /// <summary>
    /// This stays null until Run fills it, so Place and Die work only after Run.
    /// </summary>
    GameObject[] prefabs;

    public GameTests() => game = new Game();

    static Transform Player => GameObject.Find("Player").transform;
    static UIHandler UI => Game.Find<UIHandler>("Canvas");
    static GameHandler Handler => Game.Find<GameHandler>("GameController");
    /// <summary>
    /// Spawned covers only cloned objects with colliders more than 5 units ahead on z; scenery and
    /// objects already passed are excluded.
    /// </summary>
    static IEnumerable<GameObject> Spawned => Engine.Objects.Where(g => g.name.EndsWith("(Clone)") && g.GetComponent<Collider>() != null && g.transform.position.z > 5);
    static IEnumerable<string> Popups => Engine.Objects.Where(g => g.name == "PopupText(Clone)").Select(g => g.GetComponent<TextMeshProUGUI>().text);

    /// <summary>Starts a run in which only plain obstacles come.</summary>
    void Run()
    {
        game.Command("start");
        // ToArray copies the list before the removal, so Place can still make stars (1) and
        // crystals (2) after they are taken out of the spawn list.
        prefabs = Handler.Obstacles.ToArray();
        Handler.Obstacles.RemoveRange(1, 2);
    }

    /// <summary>A copy of the run's obstacle (0), star (1) or crystal (2), dx to the side of the player.</summary>
    GameObject Place(int prefab, float dx) => Object.Instantiate(prefabs[prefab], Player.position + new Vector3(dx, 0, 0), Quaternion.identity);

    /// <summary>Hits the player, then brings a spawned obstacle, solid by then, onto it.</summary>
    GameObject Die(int hits)
    {
        for (int i = 0; i < hits; i++) Place(0, 0);
        // The 1.3-second wait ends the blink after the last hit (0.1 plus 1.2 in the hit test) and
        // leaves time for a spawned obstacle to arrive.
        game.Command("wait 1.3");
        GameObject obstacle = Spawned.First();
        obstacle.transform.position = Player.position;
        // The obstacle is moved onto the player, and 0.1 seconds then lets the collision register.
        game.Command("wait 0.1");
        return obstacle;
    }

    [Fact]
    public void MainMenuShowsTheSavedHighScore()
    {
        PlayerPrefs.SetInt("score", 1234);
        Assert.Equal("[MainMenu] high score: 1234", new Game().Screen());
    }

    [Fact]
    public void MenuStartsTheRunOrShowsTheCredits()
    {
        // The run opens at lane 5 with all three health bars full.
        Assert.StartsWith("[Main] score: score  health: [###]  lane: 5", game.Command("start"));
        Assert.StartsWith("[Credit] Credits", new Game().Command("credits"));
    }

    [Fact]
    public void RunSpawnsAndMovesObjectsScrollsTheGroundAndSpeedsUp()
    {
        game.Command("start");
        game.Command("wait 3");
        GameObject first = Spawned.First();
        float z = first.transform.position.z;
        Assert.Contains(Engine.Objects, g => new[] { "Stone(Clone)", "Mountain(Clone)", "Tree(Clone)" }.Contains(g.name) && g.transform.position.z < 120);
        string screen = game.Command("wait 0.5");
        Assert.True(first.transform.position.z < z);
        Assert.Contains($"ahead: {first.name.Replace("(Clone)", "")}", screen);
        Assert.True(Handler.ground[0].GetComponent<Renderer>().material.mainTextureOffset.y > 0);
        Assert.True(Handler.globalSpeed > 1.2f);
    }

    [Fact]
    public void LaneMovesStopAtTheFirstAndTenthLane()
    {
        Run();
        Assert.Contains("lane: 1 ", Move("left", 5));
        // Lane n sits at x = n − 5.5: lane 1 is at −4.5, lane 10 at 4.5, and lane 9 at 3.5.
        Assert.Equal(-4.5f, Player.position.x);
        Assert.Contains("lane: 10 ", Move("right", 10));
        Assert.Equal(4.5f, Player.position.x);
        // Three moves typed with no wait between them add up to one net move left, from lane 10 to
        // lane 9.
        game.Command("left");
        game.Command("left");
        game.Command("right");
        Assert.Contains("lane: 9 ", game.Command("wait 0.5"));
        Assert.Equal(3.5f, Player.position.x);
    }

    /// <summary>Moves one lane at a time, each move done before the next.</summary>
    string Move(string command, int times)
    {
        string screen = "";
        for (int i = 0; i < times; i++)
        {
            game.Command(command);
            // The 0.2-second wait lets each lane change finish before the next command.
            screen = game.Command("wait 0.2");
        }
        return screen;
    }

    [Fact]
    public void PassedObstacleScoresFiveTimesTheNearMultiplierWithAPopup()
    {
        Run();
        game.Command("wait 1.3");
        // At 1 unit to the side and 2 ahead, the obstacle is passed close by: 5 points ×
        // multiplier 5 = 25.
        Spawned.First().transform.position = Player.position + new Vector3(1, 0, 2);
        Assert.Contains("score: 25 ", game.Command("wait 0.5"));
        Assert.Equal(new[] { "5x<b><size=120%>5</b>" }, Popups);
    }

    [Fact]
    public void DistanceMultiplierFallsToFourThenOne()
    {
        Run();
        game.Command("wait 2.5");
        var obstacles = Spawned.ToList();
        obstacles[0].transform.position = Player.position + new Vector3(-2, 0, 2);
        obstacles[1].transform.position = Player.position + new Vector3(4, 0, 2);
        Assert.Contains("score: 25 ", game.Command("wait 0.5"));
        // 2 units to the side gives multiplier 4, and 4 units gives multiplier 1: 5×4 + 5×1 = 25.
        // The popups are sorted because their order is not fixed.
        Assert.Equal(new[] { "5x<b><size=75%>4<b>", "5x<size=60%>1" }, Popups.OrderBy(p => p));
    }

    [Fact]
    public void StarAndCrystalScoreWithParticlesSoundAndCameraShake()
    {
        Run();
        Transform camera = GameObject.Find("Main Camera").transform;
        Vector3 rest = camera.position;
        Place(1, 0);
        Assert.Contains("score: 150 ", game.Command("wait 0.2"));
        Assert.NotEqual(rest, camera.position);
        Assert.NotNull(GameObject.Find("StarParticles(Clone)"));
        Place(2, 0);
        // The star gives 150 and the crystal adds 250, for 400.
        Assert.Contains("score: 400 ", game.Command("wait 0.2"));
        Assert.NotNull(GameObject.Find("CrystalParticles(Clone)"));
        Assert.Contains("[sound] Player: star", console.ToString());
        Assert.Contains("[sound] Player: crystal", console.ToString());
        // After two more seconds, the camera shake has ended and the star particles are gone.
        game.Command("wait 2");
        Assert.Equal(rest, camera.position);
        Assert.Null(GameObject.Find("StarParticles(Clone)"));
    }

    [Fact]
    public void HitTakesTheLastFullBarAndBlinksThePlayer()
    {
        Run();
        Place(0, 0);
        Assert.Contains("health: [##.]", game.Command("wait 0.1"));
        // The renderer is off while the player blinks after a hit and is back on 1.3 seconds after
        // it.
        Assert.False(Player.GetComponent<Renderer>().enabled);
        game.Command("wait 1.2");
        Assert.True(Player.GetComponent<Renderer>().enabled);
        Place(0, 0);
        Assert.Contains("health: [#..]", game.Command("wait 0.1"));
        Assert.Contains("[sound] Player: hit", console.ToString());
    }

    [Fact]
    public void AfterTwoHitsObstaclesTurnSolidAndTheNextKillsWithTheDeadScreen()
    {
        // The high score is reset to zero so that this run's 150 becomes the new best.
        PlayerPrefs.SetInt("score", 0);
        Run();
        Place(1, 0);
        GameObject killer = Die(2);
        // After two hits, obstacles lose isTrigger, so the third contact is a solid collision that
        // kills.
        Assert.False(killer.GetComponent<Collider>().isTrigger);
        Assert.False(PlayerHandler.alive);
        Assert.Equal(Color.black, UI.healthPanel.GetChild(0).GetComponent<Image>().color);
        Assert.Contains("dead: final score 150, objects passed 1, time 1.", game.Screen());
        Assert.Equal(150, PlayerPrefs.GetInt("score"));
        Assert.Contains("[ad] stand-in: no ad shown", console.ToString());
        Assert.Equal(Vector3.zero, killer.transform.localScale);
        Assert.NotNull(GameObject.Find("DeadParticles(Clone)"));
        Assert.Equal("[MainMenu] high score: 150", game.Command("menu"));
    }

    [Fact]
    public void HighScoreIsKeptWhenNotBeaten()
    {
        PlayerPrefs.SetInt("score", 1000000);
        Run();
        Place(1, 0);
        Die(2);
        Assert.Equal(1000000, PlayerPrefs.GetInt("score"));
    }

    [Fact]
    public void RestartStartsAsTheFirstRunDid()
    {
        Run();
        Place(1, 0);
        Die(2);
        // A restart returns to full health, a living player and a score that starts again from
        // zero.
        Assert.Contains("[Main] score: score  health: [###]", game.Command("restart"));
        game.Command("wait 1.3");
        Spawned.First().transform.position = Player.position;
        Assert.Contains("health: [##.]", game.Command("wait 0.1"));
        Assert.True(PlayerHandler.alive);
        Die(1);
        // The final 25 comes from this run alone; the previous run's 150 star is not carried over.
        Assert.Contains("dead: final score 25, objects passed 1,", game.Screen());
    }

    [Fact]
    public void PauseOptionsBackAndResume()
    {
        game.Command("start");
        game.Command("wait 1.3");
        game.Command("pause");
        float speed = Handler.globalSpeed;
        game.Command("wait 3");
        Assert.Equal(Vector3.one, UI.menu.localScale);
        float z = Spawned.First().transform.position.z;
        game.Command("options");
        game.Command("wait 3");
        Assert.Equal(Vector3.one, UI.optionsMenu.localScale);
        Assert.Equal(Vector3.zero, UI.menu.localScale);
        Assert.False(UI.menu.gameObject.activeSelf);
        game.Command("back");
        game.Command("wait 3");
        Assert.Equal(Vector3.one, UI.menu.localScale);
        Assert.Equal(Vector3.zero, UI.optionsMenu.localScale);
        // While paused, spawned objects stay put and globalSpeed is unchanged across the options
        // and back screens.
        Assert.Equal(z, Spawned.First().transform.position.z);
        Assert.Equal(speed, Handler.globalSpeed);
        game.Command("resume");
        Assert.False(UI.menu.gameObject.activeSelf);
        game.Command("wait 0.2");
        // After resume, objects move toward the player again.
        Assert.True(Spawned.First().transform.position.z < z);
    }

    [Fact]
    public void MenuFromThePauseMenuLeavesTheNextRunMoving()
    {
        game.Command("start");
        game.Command("pause");
        game.Command("menu");
        game.Command("start");
        game.Command("wait 1.3");
        // Going to the menu from the pause screen and then starting again must still spawn
        // obstacles within 1.3 seconds.
        Assert.NotEmpty(Spawned);
    }

    [Fact]
    public void MusicIsChosenFromTheListAndKeptAcrossScenes()
    {
        game.Command("start");
        GameObject music = Engine.Objects.Last(g => g.name == "Music");
        // The music track is picked from clips named "music 1" to "music 3".
        Assert.Matches(@"\[sound\] Music: music [123]", console.ToString());
        game.Command("menu");
        Assert.Contains(music, Engine.Objects);
        game.Command("start");
        // The Music object survives the scene change, and starting again must not add a second
        // one.
        Assert.Single(Engine.Objects, g => g.name == "Music");
    }
}
