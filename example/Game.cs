// The scene "Game", built from the scripts of src/ and wired as Unity's Inspector would, and the typed
// commands that hand on what Unity would: keys, mouse, frames, collisions and clicks.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Game
{
    /// <summary>
    /// Registers the builder before loading, because LoadScene looks the name up and runs it;
    /// loading again clears every scene object and builds the scene afresh.
    /// </summary>
    public static void Load()
    {
        SceneManager.Register("Game", Build);
        SceneManager.LoadScene("Game");
    }

    // Missing art: sounds are blank clips with names, effects blank prefabs.
    static AudioClip Sound(string name) => new AudioClip { name = name };

    /// <summary>
    /// A scene object whose only component is the text; Hud reads these texts back.
    /// </summary>
    static TextMeshProUGUI Text(string name) => new GameObject(name).AddComponent<TextMeshProUGUI>();

    /// <summary>
    /// Prefabs come from GameObject.Prefab, so they stay out of the scene until instantiated; the
    /// orb prefab is built before the enemy prefab that holds it, and both prefabs before the
    /// player and spawner that use them. Objects made with new GameObject join the scene at once
    /// and get Start from LoadScene after Build returns.
    /// </summary>
    static void Build()
    {
        var orb = GameObject.Prefab("XPOrb");
        orb.AddComponent<XPOrb>().pickupSound = Sound("pickup");
        orb.AddComponent<XPGlow>();
        orb.AddComponent<SpriteRenderer>();

        var enemyPrefab = GameObject.Prefab("Enemy");
        enemyPrefab.tag = "Enemy";
        enemyPrefab.AddComponent<Collider2D>();
        var enemy = enemyPrefab.AddComponent<Enemy>();
        enemy.hitEffectPrefab = GameObject.Prefab("EnemyHitEffect");
        enemy.deathEffectPrefab = GameObject.Prefab("DeathEffect");
        enemy.hitSound = Sound("enemyHit");
        enemy.deathSound = Sound("enemyDeath");
        enemy.xpOrbPrefab = orb;

        var ballPrefab = GameObject.Prefab("Ball");
        ballPrefab.tag = "Ball";
        ballPrefab.AddComponent<Rigidbody2D>();
        // The ball's circle has radius 0.2 instead of the collider's default 0.5.
        ballPrefab.AddComponent<Collider2D>().radius = 0.2f;
        var ball = ballPrefab.AddComponent<Ball>();
        ball.hitEffectPrefab = GameObject.Prefab("BallHitEffect");
        ball.hitSound = Sound("ballHit");
        ball.fallSound = Sound("ballFall");

        var restart = new GameObject("Restart");
        restart.AddComponent<RestartGame>();

        // The layer is looked up by name; the layer table puts Player at 8.
        var player = new GameObject("Player") { tag = "Player", layer = LayerMask.NameToLayer("Player") };
        player.transform.position = new Vector3(0, -4, 0);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Collider2D>();
        var pc = player.AddComponent<PlayerController>();
        pc.ballPrefab = ballPrefab;
        // The player's own transform is the shoot point, so shots start from the player's
        // position.
        pc.shootPoint = player.transform;
        pc.lineRenderer = player.AddComponent<LineRenderer>();
        pc.gameOverScreen = restart;
        pc.damageSound = Sound("damage");

        var sm = new GameObject("ScoreManager").AddComponent<ScoreManager>();
        sm.scoreText = Text("ScoreText");
        sm.hpText = Text("HPText");
        sm.ballText = Text("BallText");
        sm.xpText = Text("XPText");

        new GameObject("RowSpawner").AddComponent<RowSpawner>().enemyPrefab = enemyPrefab;

        // At y -6, two units below the player's start at -4.
        var bottom = new GameObject("BottomBoundary") { tag = "BottomBoundary" };
        bottom.transform.position = new Vector3(0, -6, 0);
        bottom.AddComponent<Collider2D>();

        // One button per upgrade type, named Upgrade plus the type, such as UpgradeHP, which is
        // the name a click command uses.
        foreach (var type in new[] { UpgradeButton.Type.HP, UpgradeButton.Type.MaxBalls, UpgradeButton.Type.Speed })
        {
            var button = new GameObject("Upgrade" + type).AddComponent<UpgradeButton>();
            button.upgradeType = type;
            button.buySound = Sound("buy");
        }
    }

    /// <summary>Carries out one typed command and answers with the HUD, or a line saying why not.</summary>
    public static string Command(string line)
    {
        // Empty entries are dropped, so a blank line gives no words, lands in case null and
        // answers with just the HUD.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Parsed with the invariant culture, so the decimal point is always a dot; a missing word
        // throws IndexOutOfRangeException and a non-number throws FormatException, and both are
        // caught below.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "keys":
                    float h = Number(1), v = Number(2);
                    Input.axes["Horizontal"] = h;
                    Input.axes["Vertical"] = v;
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(1), Number(2), 0);
                    break;
                case "button":
                    // Any nonzero number holds the left button down and 0 releases it; the value
                    // stays set across frames.
                    Input.buttons[0] = Number(1) != 0;
                    break;
                case "run":
                    // The count is truncated, so run 2.9 runs 2 frames, and zero or a negative
                    // count runs none.
                    for (int n = (int)Number(1); n > 0; n--) Engine.Frame();
                    return Hud() + "\n" + State();
                case "hit":
                    // Each word is tried first as a live object's name, then as a tag.
                    GameObject a = Find(words[1]), b = Find(words[2]);
                    if (a == null || b == null) return "no live object named or tagged " + (a == null ? words[1] : words[2]);
                    Vector2 contact = a.transform.position;
                    // Both objects get the message, each with the other as the collision's object
                    // and a's position as the contact point.
                    a.SendMessage("OnCollisionEnter2D", new Collision2D(b, contact));
                    b.SendMessage("OnCollisionEnter2D", new Collision2D(a, contact));
                    break;
                case "click":
                    // Matches names only, and only live active objects, so an inactive Restart
                    // object gives the error reply.
                    var clicked = GameObject.Find(words[1]);
                    if (clicked == null) return "no active object named " + words[1];
                    clicked.SendMessage("OnMouseDown", null);
                    break;
                case "reset":
                    // StartPending gives the new object and any other unstarted behaviour its
                    // Start now, before the HUD is read, without waiting for a frame.
                    new GameObject("ResetOnce").AddComponent<ResetOnce>();
                    Engine.StartPending();
                    break;
                default:
                    return "unknown command: " + words[0];
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            return "cannot read: " + line;
        }
        return Hud();
    }

    /// <summary>
    /// Name first, tag second: clones are named like Enemy(Clone), so hit Ball Enemy finds the
    /// first live objects tagged Ball and Enemy, while Player is found by its name.
    /// </summary>
    static GameObject Find(string nameOrTag) => GameObject.Find(nameOrTag) ?? GameObject.FindGameObjectWithTag(nameOrTag);

    static string Hud()
    {
        var sm = Object.FindObjectOfType<ScoreManager>();
        // The four HUD texts joined by two spaces, in the order score, HP, balls, XP.
        return string.Join("  ", sm.scoreText.text, sm.hpText.text, sm.ballText.text, sm.xpText.text);
    }

    static string State()
    {
        // The line renderer needs at least three points, or GetPosition throws; positions are
        // shown in 2D, so z is dropped.
        var player = GameObject.Find("Player");
        var line = player.GetComponent<LineRenderer>();
        return string.Format(CultureInfo.InvariantCulture,
            "player {0} rotation {1:F1}  line {2} {3} {4}  balls {5}  enemies {6}  orbs {7}",
            (Vector2)player.transform.position, player.GetComponent<Rigidbody2D>().rotation,
            (Vector2)line.GetPosition(0), (Vector2)line.GetPosition(1), (Vector2)line.GetPosition(2),
            GameObject.FindGameObjectsWithTag("Ball").Length, GameObject.FindGameObjectsWithTag("Enemy").Length,
            Object.FindObjectsOfType<XPOrb>().Length);
    }
}
