/*
 * Plays the example game host end to end with xUnit. It sends text commands ("click", "touch",
 * "key", "wait") through Example.Run and reads results back from objects found with Engine.Find.
 * The helpers build on each other: Start seeds PlayerPrefs and starts the host, Play also presses
 * Play, Steer and Dodge tap each box clear of its lane's next obstacle, and Lose steers into one.
 * Link tests serve JSON from a local HttpListener, restore Info's private statics by reflection
 * and collect the "open " lines written to the console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalmeLin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps its state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example host afresh, with its own PlayerPrefs file, and plays it with the
/// example's own commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so this runs before every test. A new temp file
    /// keeps stored prefs from one test out of the next. Reachability starts on the local network
    /// and jsonUrl starts empty; link tests set their own values.
    /// </summary>
    public GameTests()
    {
        Engine.Reset();
        PlayerPrefs.path = Path.GetTempFileName();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Example.jsonUrl = "";
    }

    /// <summary>
    /// Prefs are written before Example.Start so the host reads them as it starts, as
    /// MenuShowsStoredScoresAndStartsMusic checks.
    /// </summary>
    static void Start(params (string key, int value)[] prefs)
    {
        foreach (var (key, value) in prefs)
        {
            PlayerPrefs.SetInt(key, value);
        }

        Example.Start();
    }

    static void Play(params (string key, int value)[] prefs)
    {
        Start(prefs);
        Run("click MainMenu.Play");
    }

    static void Run(params string[] lines) => lines.ToList().ForEach(Example.Run);
    static bool Shown(string name) => Engine.Find(name).activeInHierarchy;
    static string Text(string name) => Engine.Find(name).GetComponent<Text>().text;
    static float X(string name) => Engine.Find(name).transform.position.x;
    static string[] Icons() => new[] { "MusicToggle", "SfxToggle", "ReverseToggle" }.Select(n => Engine.Find(n).GetComponent<Image>().sprite.name).ToArray();
    /// <summary>
    /// Active obstacles from both pool lanes, left lane first.
    /// </summary>
    static List<GameObject> Obstacles() => ObjectPool.instance.objectListLeft.Concat(ObjectPool.instance.objectListRight).Where(o => o.activeInHierarchy).ToList();

    /// <summary>
    /// Plays for a while, a check every 0.1 s: each box goes where the next obstacle of its lane leaves
    /// its point; with hitLeft the black box goes in the way instead.
    /// </summary>
    static void Steer(float seconds, bool hitLeft = false)
    {
        // One check per 0.1 s of game time; for example, Steer(2f) makes 20 checks and 20 waits.
        for (int i = 0; i < seconds * 10; i++)
        {
            // In these tests "touch 100" moves the black box and "touch 1000" the white one. Only
            // the black box can be sent into a hit.
            Dodge(ObjectPool.instance.objectListLeft, "BlackBox", "leftObject", -0.45f, -2.5f, "touch 100", hitLeft);
            Dodge(ObjectPool.instance.objectListRight, "WhiteBox", "rightObject", 0.45f, 2.5f, "touch 1000", false);
            Run("wait 0.1");
        }
    }

    static void Dodge(List<GameObject> lane, string box, string edgeTag, float besideEdge, float besideInner, string tap, bool hit)
    {
        // The lowest active obstacle still above y -0.6, which is the next one to reach the boxes.
        var next = lane.Where(o => o.activeInHierarchy && o.transform.position.y > -0.6f).OrderBy(o => o.transform.position.y).FirstOrDefault();

        // besideEdge and besideInner are the safe spots for edge-tagged and other obstacles.
        // Example: a leftObject is next and the black box is at -2.5, so the distance is 2.05,
        // "near" is false, and with hit false it taps to move to -0.45. With hit true it taps only
        // when the box is on the safe spot, moving it into the obstacle.
        if (next != null && (Math.Abs(X(box) - (next.CompareTag(edgeTag) ? besideEdge : besideInner)) < 0.1f) == hit)
        {
            Run(tap);
        }
    }

    /// <summary>
    /// The first left tap starts a round waiting on TapToStart, or moves the box if the round is
    /// already running. Steering then continues until GameManager reports the round over.
    /// </summary>
    static void Lose()
    {
        Run("touch 100");

        while (GameManager.instance.isGameRunning)
        {
            Steer(0.1f, true);
        }
    }

    /// <summary>
    /// Values of Info's private statics, read when this class's statics are first initialised.
    /// OpenLinks writes them back so links loaded in one test do not carry into the next.
    /// </summary>
    static readonly (FieldInfo, object)[] infoStatics = typeof(Info).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
        .Select(f => (f, f.GetValue(null))).ToArray();

    /// <summary>
    /// A new run of the host, Info's statics as they first were, with the links JSON at url: presses
    /// the four link buttons once the request has had time to finish, and returns what they opened.
    /// </summary>
    static string[] OpenLinks(string url)
    {
        foreach (var (field, value) in infoStatics)
        {
            field.SetValue(null, value);
        }

        // The URL is set before Start so the host's request at start uses it.
        Example.jsonUrl = url;
        Start();
        Pump();
        return Opened();
    }

    /// <summary>
    /// Presses the menu's four link buttons and returns what they opened.
    /// </summary>
    static string[] Opened()
    {
        // Console output is redirected so the "open " lines written by the link buttons can be
        // captured.
        var output = new StringWriter();
        Console.SetOut(output);
        Run("click Info.Facebook", "click Info.Youtube", "click Info.Instagram", "click Info.PrivacyPolicy");
        return output.ToString().Split('\n').Where(l => l.StartsWith("open ")).ToArray();
    }

    static void Pump()
    {
        // 50 rounds of a 20 ms real sleep and 0.02 s of game time give about one second of each.
        // This lets the background HTTP request finish and the host pick up its result.
        for (int i = 0; i < 50; i++)
        {
            Thread.Sleep(20);
            Run("wait 0.02");
        }
    }

    /// <summary>
    /// Answers every request with one fixed status and body, and counts the requests.
    /// </summary>
    sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string url;
        public int requests;

        public Server(int status, string body)
        {
            // Binding to port 0 lets the system pick a free loopback port. The probe is stopped so
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serves requests one after another on a pool thread until Dispose closes the
            // listener.
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    // Interlocked is used because this runs on a pool thread while the test reads
                    // the count.
                    Interlocked.Increment(ref requests);
                    context.Response.StatusCode = status;
                    await context.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    [Fact]
    public void MenuShowsStoredScoresAndStartsMusic()
    {
        Start(("highScore", 12), ("scores0", 4), ("scores9", 1));
        Assert.Equal("Highest Score: 12", Text("HighScore"));
        // Score1 was never stored, so it shows 0.
        Assert.Equal(new[] { "4", "0", "1" }, new[] { Text("Score0"), Text("Score1"), Text("Score9") });
        Assert.True(SoundManager.instance.musicSource.isPlaying);
    }

    [Fact]
    public void ScoresPanelOpensAndClosesWithTheBackKeyAndQuitQuits()
    {
        Start();
        Run("click MainMenu.Scores");
        Assert.True(Shown("Scores"));
        Assert.False(Shown("Menu"));
        Assert.Equal("button", SoundManager.instance.sfxSource.lastHeard.name);
        // The 0.4 s wait lets the panel's closing transition finish before the checks.
        Run("key Escape", "wait 0.4");
        Assert.False(Shown("Scores"));
        Assert.True(Shown("Menu"));
        Run("click MainMenu.QuitGame");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void BackKeyClosesEachPanelAndCancelsTheQuitPopUp()
    {
        Start();

        foreach (var panel in new[] { "Settings", "Info" })
        {
            Run("click MainMenu." + panel, "key Escape", "wait 0.4");
            Assert.False(Shown(panel));
            Assert.True(Shown("Menu"));
        }

        // Escape on the main menu opens the quit pop-up instead of quitting. A second Escape
        // cancels it.
        Run("key Escape");
        Assert.True(Shown("QuitPopUp"));
        Assert.False(Shown("Menu"));
        Run("key Escape", "wait 0.4");
        Assert.False(Shown("QuitPopUp"));
        Assert.True(Shown("Menu"));
        Assert.False(Engine.quit);
    }

    [Fact]
    public void SettingsToggleApplyAndStore()
    {
        Start();
        var sound = SoundManager.instance;
        Run("click MainMenu.Settings", "click Settings.Music", "click Settings.Sfx", "click Settings.ReverseFlow");
        Assert.False(sound.musicSource.isPlaying);
        Assert.True(sound.sfxSource.mute);
        Assert.Equal(new[] { "off", "off", "on" }, Icons());
        // Each default is the opposite of the expected value, so a pass proves the value was
        // written.
        Assert.Equal((0, 0, 1), (PlayerPrefs.GetInt("music", 1), PlayerPrefs.GetInt("sfx", 1), PlayerPrefs.GetInt("reverse", 0)));
        Run("click Settings.Music", "click Settings.Sfx");
        Assert.True(sound.musicSource.isPlaying);
        Assert.False(sound.sfxSource.mute);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("music", 0), PlayerPrefs.GetInt("sfx", 0)));
    }

    [Fact]
    public void StoredSettingsApplyAtStart()
    {
        Start(("music", 0), ("sfx", 0), ("reverse", 1));
        Assert.False(SoundManager.instance.musicSource.isPlaying);
        Assert.True(SoundManager.instance.sfxSource.mute);
        Assert.Equal(new[] { "off", "off", "on" }, Icons());
    }

    [Fact]
    public void LinksAreReplacedFromTheServedJsonAndOpened()
    {
        using var server = new Server(200, "{\"facebook\":\"http://f\",\"youtube\":\"http://y\",\"instagram\":\"http://i\",\"privacyPolicy\":\"http://p\"}");
        var served = new[] { "open http://f", "open http://y", "open http://i", "open http://p" };
        Assert.Equal(served, OpenLinks(server.url));
        // Leaving for the game and coming back makes no second request, and the served links are
        // still in use.
        Run("click MainMenu.Play", "click GameUI.Menu");
        Pump();
        Assert.Equal(1, server.requests);
        Assert.Equal(served, Opened());
    }

    [Fact]
    public void BuiltInLinksStayWithoutNetworkOrAfterAFailedLoadWhichIsTriedAgain()
    {
        using var server = new Server(404, "missing");
        // With no network nothing is requested and the built-in links stay.
        Application.internetReachability = NetworkReachability.NotReachable;
        var builtIn = OpenLinks(server.url);
        Assert.Equal(0, server.requests);
        Assert.Equal(4, builtIn.Length);
        Assert.Contains("facebook.com", builtIn[0]);

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // A 404 answer leaves the built-in links unchanged. Returning to the menu tries the load
        // again, which the request count of 2 shows.
        Assert.Equal(builtIn, OpenLinks(server.url));
        Assert.Equal(1, server.requests);
        Run("click MainMenu.Play", "click GameUI.Menu");
        Pump();
        Assert.Equal(2, server.requests);
    }

    [Fact]
    public void PlayLoadsTheGameScene()
    {
        // A stored tutorial value of 1 skips the tutorial, so TapToStart shows.
        Play(("tutorial", 1));
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Null(Engine.Find("Menu"));
        Assert.True(Shown("TapToStart"));
    }

    [Fact]
    public void TutorialRunsOnFirstPlayAndIsStored()
    {
        Play();
        Assert.True(Shown("Tutorial"));
        Assert.False(Shown("TapToStart"));
        Run("touch 100", "touch 1000", "wait 0.1");
        Assert.Empty(Obstacles());
        Run("touch 100");
        Assert.Equal("Ready !", Text("TutorialText"));
        Assert.Equal(2, Obstacles().Count);
        Run("wait 1");
        // After a second the tutorial freezes the game at speed 0. The next right tap sets speed
        // 3.5 and ends the tutorial.
        Assert.Equal(0f, GameManager.instance.speed);
        Assert.StartsWith("don't hit", Text("TutorialText"));
        Run("touch 1000");
        Assert.Equal(3.5f, GameManager.instance.speed);
        Assert.True(GameManager.instance.isGameRunning);
        Assert.False(Shown("Tutorial"));
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial", 0));
    }

    [Fact]
    public void TutorialEndsOnlyOnATapAfterTheFreeze()
    {
        Play();
        // The last tap comes 0.5 s after the obstacles appear, before the freeze, so the tutorial
        // keeps going.
        Run("touch 100", "touch 1000", "wait 0.1", "touch 100", "wait 0.5", "touch 1000");
        Assert.True(GameManager.instance.isTutorial);
        Assert.True(Shown("Tutorial"));
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial", 0));
    }

    [Fact]
    public void RoundScoresMovesBoxesAndChainsObstacles()
    {
        Play(("tutorial", 1));
        Run("touch 100", "wait 0.1");
        Assert.False(Shown("TapToStart"));
        Assert.Equal(-2.5f, X("BlackBox"), 2);
        var first = Obstacles();
        Assert.Equal(2, first.Count);
        // New obstacles appear at y 6. After about 2 s a second pair joins them.
        Assert.All(first, o => Assert.Equal(6f, o.transform.position.y, 0));

        Steer(2.1f);
        Assert.Equal("2", Text("Score"));
        Assert.Equal(4, Obstacles().Count);

        Steer(2f);
        Assert.Equal("4", Text("Score"));
        // By about 4 s the first pair has gone back to the pool, inactive and reset to y 0.
        Assert.All(first, o => Assert.False(o.activeInHierarchy));
        Assert.All(first, o => Assert.Equal(0f, o.transform.position.y));
    }

    [Fact]
    public void SpeedGrowsEveryFiveSecondsOfPlay()
    {
        Play(("tutorial", 1));
        Run("touch 100");
        Steer(4.8f);
        // Speed stays at 3 until five seconds of play have passed, then becomes 3.175.
        Assert.Equal(3f, GameManager.instance.speed);
        Steer(0.3f);
        Assert.Equal(3.175f, GameManager.instance.speed, 3);
    }

    [Fact]
    public void TapsAreBlockedDuringTheMoveAndTheMiddleMovesNeither()
    {
        Play(("tutorial", 1));
        // A tap in the middle of the screen neither moves a box nor starts the round.
        Run("touch 540", "wait 0.1");
        Assert.True(Shown("TapToStart"));
        Assert.Equal((-0.45f, 2.5f), (X("BlackBox"), X("WhiteBox")));
        // The second tap in the same frame comes while the box is moving and is dropped, so the
        // box moves only once.
        Run("touch 100", "touch 100", "wait 0.1");
        Assert.Equal(-2.5f, X("BlackBox"), 2);
        Run("touch 100", "wait 0.1");
        Assert.Equal(-0.45f, X("BlackBox"), 2);
    }

    [Fact]
    public void HitEndsTheRoundAndStoresTheScore()
    {
        Play(("tutorial", 1), ("highScore", 1), ("scores0", 9));
        Run("touch 100");
        Steer(2.1f);
        Lose();
        Assert.False(Engine.Find("BlackBox").GetComponent<SpriteRenderer>().enabled);
        Assert.True(Shown("BlackBoxParticles"));
        Assert.Equal(0f, GameManager.instance.speed);
        Assert.Equal("fail", SoundManager.instance.sfxSource.lastHeard.name);
        // A score of 2 beats the stored 1, and the old newest score, 9, moves from slot 0 to slot
        // 1.
        Assert.Equal((2, 2, 9), (PlayerPrefs.GetInt("highScore", 0), PlayerPrefs.GetInt("scores0", 0), PlayerPrefs.GetInt("scores1", 0)));
        // The game-over menu appears between 1.3 s and 1.6 s after the hit.
        Run("wait 1.3");
        Assert.False(Shown("GameOverMenu"));
        Run("wait 0.3");
        Assert.True(Shown("GameOverMenu"));
        Assert.True(Engine.Find("Fade").GetComponent<Image>().alpha > 0);
        Assert.Equal(("2", "2"), (Text("FinalScore"), Text("BestScore")));
    }

    [Fact]
    public void OnlyAHigherScoreIsStored()
    {
        Play(("tutorial", 1), ("highScore", 3));
        // The round is ended directly with 2 points. 2 does not beat 3, so 3 stays stored and
        // shown.
        GameManager.instance.totalPoints = 2;
        GameManager.instance.ShowGameOver();
        Assert.Equal(3, PlayerPrefs.GetInt("highScore", 0));
        Assert.Equal("3", Text("BestScore"));
    }

    [Fact]
    public void GameOverMenuPlaysAgainOrGoesBackToTheMenu()
    {
        Play(("tutorial", 1));
        Lose();
        Run("wait 1.6", "click GameUI.PlayAgain");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(Shown("GameOverMenu"));
        Assert.Equal("0", Text("Score"));
        Run("touch 100");
        Assert.True(GameManager.instance.isGameRunning);
        Assert.Equal(2, Obstacles().Count);
        Run("click GameUI.Menu");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Shown("Menu"));
    }

    [Fact]
    public void ReverseFlowSpawnsBelowAndMovesUp()
    {
        Play(("tutorial", 1), ("reverse", 1));
        // Reverse flow flips the lane: the trigger sits at y -1 and deactivation at y 6.
        Assert.Equal((-1f, 6f), (Engine.Find("LeftTrigger").transform.position.y, Engine.Find("Deactivate").transform.position.y));
        Run("touch 100");
        var obstacle = Obstacles().First();
        // The obstacle starts near y -6 and rises about 3 units in one second at speed 3.
        Assert.InRange(obstacle.transform.position.y, -6f, -5.9f);
        Run("wait 1");
        Assert.InRange(obstacle.transform.position.y, -3.1f, -2.9f);
    }

    [Fact]
    public void MenuAnimationsFadeAndPlaySprites()
    {
        Start();
        var title = Engine.Find("Title").GetComponent<Image>();
        var animation = Engine.Find("BoxAnimation").GetComponent<Image>();
        // The box animation has no sprite until 1 s. The title is fully shown at 1 s and has faded
        // to 0.3 by 2 s. The frames loop back to frame 0 by 5 s.
        Run("wait 0.9");
        Assert.Null(animation.sprite);
        Run("wait 0.1");
        Assert.Equal(1f, title.alpha, 1);
        Assert.Equal("frame 0", animation.sprite.name);
        Run("wait 1");
        Assert.Equal(0.3f, title.alpha, 1);
        Assert.Equal("frame 2", animation.sprite.name);
        Run("wait 3");
        Assert.Equal("frame 0", animation.sprite.name);
    }

    [Fact]
    public void LastScoresKeepTenSlotsNewestFirst()
    {
        // Slots scores0 to scores9 hold 10 down to 1.
        for (int i = 0; i < 10; i++)
        {
            PlayerPrefs.SetInt("scores" + i, 10 - i);
        }

        // LastScores puts 42 first and drops the oldest value, 1. It also stores the shifted list,
        // which is why scores1 holds 42 after SetLastScores adds 7 and pushes 3 into scores9.
        Assert.Equal(new[] { 42, 10, 9, 8, 7, 6, 5, 4, 3, 2 }, Utils.LastScores("scores", 42));
        Utils.SetLastScores("scores", 7);
        Assert.Equal((7, 42, 3), (PlayerPrefs.GetInt("scores0", 0), PlayerPrefs.GetInt("scores1", 0), PlayerPrefs.GetInt("scores9", 0)));
    }
}
