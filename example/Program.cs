// The host: it does the engine's part and no more. It builds the two scenes in code (what the scene
// files would hold; art is blank placeholders), runs frames at 1/60 s and feeds touches, keys and button
// presses read from standard input, one command a line:
//   touch X [X...]   touches at those screen x in one frame
//   key Escape       the back key in one frame
//   click C.M        presses a button: calls public method M of the active script C, then one frame
//   wait SECONDS     runs frames for that long
//   show             prints the live objects as the screen would show them
// The first argument is the address of the links JSON (Info.jsonUrl); PlayerPrefs live in
// playerprefs.txt in the working folder.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Example
{
    /// <summary>
    /// One frame of game time; wait divides by it, so wait 1 runs Math.Round(1 / (1/60)) = 60
    /// frames.
    /// </summary>
    public const float Frame = 1f / 60;
    public static string jsonUrl = "";

    public static void Main(string[] args)
    {
        // Set before Start because the menu builder copies jsonUrl into Info each time scene 0 is
        // built; with no argument it stays empty.
        jsonUrl = args.Length > 0 ? args[0] : "";
        Start();
        string line;

        // Reading stops at end of input or once a script calls Application.Quit, which sets
        // Engine.quit; here quit is seen only between commands.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // A malformed command, such as a missing word, a bad number or a script name with
                // no active match, throws, is printed with its line, and reading goes on.
                Console.WriteLine("? " + line + ": " + e.Message);
            }
        }
    }

    /// <summary>
    /// Registers the scene builders and loads scene 0.
    /// </summary>
    public static void Start()
    {
        // LoadScene only marks index 0 as pending; the zero-length Step ends by building, waking
        // and starting the menu, so the first command finds it in place with no game time passed.
        SceneManager.builders[0] = Menu;
        SceneManager.builders[1] = Game;
        SceneManager.LoadScene(0);
        Engine.Step(0);
    }

    public static void Run(string line)
    {
        // Repeated spaces give no empty words; a blank line has no first word, so no case matches
        // and, as for any unknown command, no frame runs.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        switch (words.FirstOrDefault())
        {
            case "touch":
                // All touches of one command go in before the single Step, so scripts see them in
                // the same frame; y is fixed at mid-screen, 960 on the 1920-pixel screen, so only
                // x varies.
                foreach (var x in words.Skip(1))
                {
                    Engine.touches.Add(new Touch { position = new Vector2(float.Parse(x, CultureInfo.InvariantCulture), Screen.height / 2), phase = TouchPhase.Began });
                }
                Engine.Step(Frame);
                break;
            case "key":
                // Enum.Parse is case-sensitive and KeyCode has only Escape, so any other name
                // throws and is reported.
                Engine.keys.Add(Enum.Parse<KeyCode>(words[1]));
                Engine.Step(Frame);
                break;
            case "click":
                var name = words[1].Split('.');
                // Only scripts on objects active in the hierarchy count, and the first match in
                // Engine.live order wins. GetMethod without flags finds public methods only, and
                // invoking with null arguments needs a method with no parameters. The method runs
                // before the frame.
                var script = Engine.live.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>()).First(s => s.GetType().Name == name[0]);
                script.GetType().GetMethod(name[1]).Invoke(script, null);
                Engine.Step(Frame);
                break;
            case "wait":
                // Seconds become a rounded frame count: wait 0.5 gives 30 frames, wait 0.01 gives
                // round(0.6) = 1, and under half a frame or negative gives none. The loop stops
                // early at the frame that quits.
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Frame); i > 0 && !Engine.quit; i--)
                {
                    Engine.Step(Frame);
                }
                break;
            case "show":
                Show();
                break;
        }
    }

    private static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().buildIndex);

        // Prefabs are out of Engine.live and inactive objects are filtered out, so only what the
        // scene shows is listed, in creation order.
        foreach (var gameObject in Engine.live.Where(g => g.activeInHierarchy))
        {
            var p = gameObject.transform.position;
            var line = $"  {gameObject.name} ({p.x:0.##}, {p.y:0.##})";

            foreach (var component in gameObject.GetComponents<Component>())
            {
                // Only Text, Image and a disabled SpriteRenderer add to the line; transforms,
                // colliders and scripts add nothing.
                line += component switch
                {
                    Text text => $" \"{text.text}\" alpha {text.alpha:0.##}",
                    Image image => $" sprite {image.sprite?.name ?? "none"} alpha {image.alpha:0.##}",
                    SpriteRenderer renderer when !renderer.enabled => " hidden",
                    _ => ""
                };
            }

            Console.WriteLine(line);
        }

        var sound = SoundManager.instance;
        // Before any one-shot is heard, lastHeard?.name is null and the line ends in "last " with
        // nothing after it.
        Console.WriteLine("music " + (sound.musicSource.isPlaying ? "playing " + sound.musicSource.clip.name : "off") + ", sfx " + (sound.sfxSource.mute ? "muted" : "on, last " + sound.sfxSource.lastHeard?.name));
    }

    /// <summary>
    /// Scene 0, the menu. Only the menu panel is active; Settings and Info sit on the always-active
    /// MainMenu object.
    /// </summary>
    public static void Menu()
    {
        // Which AudioSource is sfx and which is music comes from the assignments, not the order
        // they are added; clips carry names only so show can print them.
        var sound = new GameObject("SoundManager").AddComponent<SoundManager>();
        sound.sfxSource = sound.gameObject.AddComponent<AudioSource>();
        sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
        sound.gameMusic_1 = new AudioClip { name = "music 1" };
        sound.gameMusic_2 = new AudioClip { name = "music 2" };
        sound.soundButton = new AudioClip { name = "button" };
        sound.soundFail = new AudioClip { name = "fail" };
        sound.soundMove = new AudioClip { name = "move" };

        // MainMenu sits on a root object that is never deactivated here, so its scripts keep
        // running whichever panel is showing.
        var mainMenu = new GameObject("MainMenu").AddComponent<MainMenu>();
        mainMenu.menu = Panel("Menu", true);
        mainMenu.settings = Panel("Settings", false);
        mainMenu.info = Panel("Info", false);
        mainMenu.scores = Panel("Scores", false);
        mainMenu.quitPopUp = Panel("QuitPopUp", false);
        // Parented to a panel, an element is active only while that panel is, since
        // activeInHierarchy follows the parent chain.
        mainMenu.highScoreText = Ui<Text>("HighScore", mainMenu.menu);
        // Score0 to Score9 sit under the Scores panel; the array index equals the digit in the
        // name.
        mainMenu.scoreTexts = Enumerable.Range(0, 10).Select(i => Ui<Text>("Score" + i, mainMenu.scores)).ToArray();

        var settings = mainMenu.gameObject.AddComponent<Settings>();
        settings.toggleOn = new Sprite { name = "on" };
        settings.toggleOff = new Sprite { name = "off" };
        settings.musicImg = Ui<Image>("MusicToggle", mainMenu.settings);
        settings.sfxImg = Ui<Image>("SfxToggle", mainMenu.settings);
        settings.reverseImg = Ui<Image>("ReverseToggle", mainMenu.settings);
        mainMenu.gameObject.AddComponent<Info>().jsonUrl = jsonUrl;

        var title = Ui<Image>("Title", mainMenu.menu);
        title.alpha = 0.3f;
        title.gameObject.AddComponent<AlphaImage>();
        var animation = Ui<Image>("BoxAnimation", mainMenu.menu).gameObject.AddComponent<AnimControl>();
        animation.sprites = Enumerable.Range(0, 3).Select(i => new Sprite { name = "frame " + i }).ToArray();
        animation.speed = 0.5f;
    }

    /// <summary>
    /// Scene 1, the game, with the sizes that fit the numbers in the scripts.
    /// </summary>
    public static void Game()
    {
        // With the default orthographic size 5 and a 1920-pixel-high screen, one world unit is 192
        // pixels, so the view spans y from -5 to 5 and x from -2.8125 to 2.8125.
        new GameObject("Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        var referenceBox = new GameObject("ReferenceBox").AddComponent<SpriteRenderer>();
        // The 5-unit width is where the 2.5 offsets of the obstacle points come from.
        referenceBox.size = new Vector2(5, 5);

        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        // A null parent makes these roots, so no panel's state hides them.
        gameManager.scoreText = Ui<Text>("Score", null);
        gameManager.tapToStart = Ui<Text>("TapToStart", null);
        gameManager.tapToStart.text = "Tap to start";
        gameManager.tutorial = Panel("Tutorial", false);
        gameManager.tutorialText = Ui<Text>("TutorialText", gameManager.tutorial);
        gameManager.fadeImage = Panel("Fade", false);
        gameManager.fadeImage.gameObject.AddComponent<Image>().alpha = 0;
        gameManager.gameOverMenu = Panel("GameOverMenu", false);
        // Zero scale keeps the game-over menu invisible even once active, until something scales
        // it up.
        gameManager.gameOverMenu.localScale = Vector3.zero;
        gameManager.scoreTextMenu = Ui<Text>("FinalScore", gameManager.gameOverMenu);
        gameManager.highScoreText = Ui<Text>("BestScore", gameManager.gameOverMenu);
        // Prefabs stay out of Engine.live, so they get no frames and no triggers until
        // instantiated.
        gameManager.playerPrefabBlack = Player("BlackBox");
        gameManager.playerPrefabWhite = Player("WhiteBox");

        // Each obstacle carries a point where the box stands when it dodges.
        var pool = new GameObject("ObjectPool").AddComponent<ObjectPool>();
        pool.referenceBox = referenceBox;
        // Each point is a child placed at world x = pointX while its obstacle is at 0, so it stays
        // pointX to the obstacle's side as the obstacle moves: -0.45 + 2.5 = 2.05 here, -2.5 +
        // 0.13 = -2.37 for the black inner one.
        pool.objectLeftSideBlack = Obstacle("BlackEdgeObstacle", "leftObject", -0.45f + 2.5f);
        pool.objectRightSideBlack = Obstacle("BlackInnerObstacle", "rightObject", -2.5f + 0.13f);
        pool.objectLeftSideWhite = Obstacle("WhiteInnerObstacle", "leftObject", 2.5f - 0.13f);
        pool.objectRightSideWhite = Obstacle("WhiteEdgeObstacle", "rightObject", 0.45f - 2.5f);
        // The side triggers are 2.3 by 0.1 at y 1 and x ±1.35; the deactivate strip at y -6 lies
        // one unit below the view's bottom edge and, 10 wide, spans its whole width.
        Box("LeftTrigger", "leftTrigger", -1.35f, 1, 2.3f, 0.1f).AddComponent<ReverseTransform>();
        Box("RightTrigger", "rightTrigger", 1.35f, 1, 2.3f, 0.1f).AddComponent<ReverseTransform>();
        Box("Deactivate", "deactivate", 0, -6, 10, 0.1f).AddComponent<ReverseTransform>();
        new GameObject("GameUI").AddComponent<GameUI>();
    }

    private static RectTransform Panel(string name, bool active)
    {
        // Passing typeof(RectTransform) makes the transform a RectTransform, which the cast below
        // relies on; deactivating during the scene build wakes nothing.
        var panel = new GameObject(name, typeof(RectTransform));
        panel.SetActive(active);
        return (RectTransform)panel.transform;
    }

    private static T Ui<T>(string name, Transform parent) where T : Component
    {
        var element = new GameObject(name, typeof(RectTransform));
        element.transform.parent = parent;
        return element.AddComponent<T>();
    }

    private static GameObject Box(string name, string tag, float x, float y, float width, float height)
    {
        // The tag is set after the constructor has put the object in Engine.live; two boxes
        // overlap when their centers are closer than half their summed sizes on both axes.
        var box = new GameObject(name) { tag = tag };
        box.transform.position = new Vector3(x, y, 0);
        box.AddComponent<Collider2D>().size = new Vector2(width, height);
        return box;
    }

    private static GameObject Player(string name)
    {
        var player = Box(name, "Untagged", 0, 0, 0.6f, 0.6f);
        player.AddComponent<SpriteRenderer>().size = new Vector2(0.6f, 0.6f);
        var particles = new GameObject(name + "Particles");
        particles.transform.parent = player.transform;
        // The particles start inactive under the player.
        particles.SetActive(false);
        player.AddComponent<PlayerControl>().particleObject = particles;
        player.AddComponent<CollectPoints>();
        // Prefab takes the particles out of Engine.live with the player; Instantiate later
        // repoints particleObject at the copy's own particles, since it refers inside the cloned
        // object.
        return Engine.Prefab(player);
    }

    private static GameObject Obstacle(string name, string tag, float pointX)
    {
        var obstacle = Box(name, tag, 0, 0, 0.5f, 0.5f);
        obstacle.AddComponent<MoveObject>();
        Box(name + "Point", "point", pointX, 0, 0.3f, 0.3f).transform.parent = obstacle.transform;
        return Engine.Prefab(obstacle);
    }
}
