/*
 * xUnit tests that drive the game through the same typed commands and engine frames as the console
 * start, checking movement, aiming, shooting, enemy rows, orbs, the HUD, game over, restarts and
 * upgrades. Before each test the constructor resets the shared statics (saved prefs, time, input
 * and the random seed), captures console output, where sounds appear as lines, and loads the scene
 * anew. Helpers find objects by type or tag, run frames, and wait for a condition up to a frame
 * limit. Frame counts turn into time at 0.02 s a frame while the time scale is 1.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// PlayerPrefs, Time and PlayerController's statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Sounds print as lines beginning "sound" plus the clip name, so tests look for them in this
    /// captured text.
    /// </summary>
    readonly StringWriter console = new StringWriter();

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        // Rewound to 0 so tests can assert absolute times, such as the first ball arriving near
        // one second.
        Time.time = 0;
        Time.timeScale = 1;
        Input.axes.Clear();
        Input.buttons[0] = false;
        // Straight above the player at (0, -4), so the aim starts pointing up.
        Input.mousePosition = new Vector3(0, 10, 0);
        // A fixed seed gives every run the same random draws.
        Random.InitState(1);
        Console.SetOut(console);
        // Loaded after Console.SetOut, so output at scene start is captured too.
        Game.Load();
    }

    static PlayerController Player => Object.FindObjectOfType<PlayerController>();
    static ScoreManager Score => Object.FindObjectOfType<ScoreManager>();
    static GameObject[] Tagged(string tag) => GameObject.FindGameObjectsWithTag(tag);
    /// <summary>
    /// An empty command changes nothing and answers with the HUD.
    /// </summary>
    static string Hud() => Game.Command("");
    static void Run(int frames) => Game.Command("run " + frames);

    static void Near(Vector2 expected, Vector2 actual) =>
        Assert.True(Vector2.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");

    /// <summary>
    /// At most 1000 frames, which is 20 s at time scale 1; fails the test if done still does not
    /// hold, else returns the time at which it held.
    /// </summary>
    static float RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++) Engine.Frame();
        Assert.True(done());
        return Time.time;
    }

    static GameObject FirstBall()
    {
        // Single fails if more than one ball is live when the first appears.
        RunUntil(() => Tagged("Ball").Length > 0);
        return Tagged("Ball").Single();
    }

    /// <summary>
    /// An enemy made from the spawner's prefab at a chosen point, outside any row.
    /// </summary>
    static GameObject SpawnEnemy(float x, float y) =>
        Object.Instantiate(Object.FindObjectOfType<RowSpawner>().enemyPrefab, new Vector3(x, y, 0), Quaternion.identity);

    [Fact]
    public void MovesAtMoveSpeedNormalizedAndAimsItsUpAxisAtTheMouse()
    {
        Game.Command("keys 1 1");
        Run(1);
        Vector2 from = Player.transform.position;
        Run(10);
        // Ten frames are 0.2 s; at speed 7 on the diagonal that is 1.4 units, split over x and y
        // by √2, about 0.99 each.
        float step = 7 * 0.2f / MathF.Sqrt(2);
        Near(from + new Vector2(step, step), Player.transform.position);

        Game.Command("mouse 5 -6");
        Run(1);
        // Transform.up follows the rotation, so after a frame it should match the unit vector from
        // the player to the mouse.
        Near((new Vector2(5, -6) - (Vector2)Player.transform.position).normalized, Player.transform.up);
    }

    [Fact]
    public void FirstBallAfterRespawnDelay_HeldButtonFiresEveryFifthOfASecond()
    {
        Game.Command("mouse 10 -4");
        // 45 frames are 0.9 s, still before the first ball, which must arrive between 1 and 1.03
        // s.
        Run(45);
        Assert.Empty(Tagged("Ball"));
        var ball = FirstBall();
        Assert.InRange(Time.time, 1f, 1.03f);
        // A mouse at (10, -4) is straight right of the player, so the ball starts 0.2 to its right
        // and moves at speed 8 along x.
        Near(new Vector2(0.2f, -4), ball.transform.position);
        Near(new Vector2(8, 0), ball.GetComponent<Rigidbody2D>().linearVelocity);
        Assert.Equal(8, ball.GetComponent<Ball>().constantSpeed);

        Game.Command("button 1");
        Run(25);
        Assert.Equal(4, Tagged("Ball").Length);
    }

    [Fact]
    public void TrajectoryBendsByReflectionAtTheFirstColliderElseEndsAtTheRay()
    {
        Run(1);
        var line = Player.lineRenderer;
        // The line starts 0.2 above the player and, with nothing in the way, runs 12 units up; the
        // third point repeats the second.
        Near(new Vector2(0, -3.8f), line.GetPosition(0));
        Near(new Vector2(0, 8.2f), line.GetPosition(1));
        Near(new Vector2(0, 8.2f), line.GetPosition(2));

        // A still enemy of radius 0.5 at (0.3, 0) is met by the upward ray at y = -√(0.25 − 0.09)
        // = -0.4; the normal there is (-0.6, -0.8), and reflecting (0, 1) gives (-0.96, -0.28),
        // which over 2.5 units ends at (-2.4, -1.1).
        SpawnEnemy(0.3f, 0).GetComponent<Enemy>().speed = 0;
        Run(1);
        Near(new Vector2(0, -0.4f), line.GetPosition(1));
        Near(new Vector2(-2.4f, -1.1f), line.GetPosition(2));
    }

    [Fact]
    public void BallKeepsItsSpeed_IsRefiredByThePlayer_FallsAtTheBottom_HitsAnythingElse()
    {
        var ball = FirstBall();
        var body = ball.GetComponent<Rigidbody2D>();
        body.linearVelocity = new Vector2(0.3f, 0.4f);
        Game.Command("mouse 10 -4");
        Run(1);
        // (0.3, 0.4) has length 0.5; brought back to speed 8 in the same direction it becomes
        // (4.8, 6.4).
        Near(new Vector2(4.8f, 6.4f), body.linearVelocity);

        // Touching the player puts the ball back at the shoot point and refires it toward the
        // mouse.
        Game.Command("hit Ball Player");
        Near(new Vector2(0.2f, -4), ball.transform.position);
        Near(new Vector2(8, 0), body.linearVelocity);

        SpawnEnemy(3, 0);
        Game.Command("hit Ball Enemy");
        Assert.NotNull(GameObject.Find("BallHitEffect(Clone)"));
        Assert.Contains("sound ballHit", console.ToString());

        Game.Command("hit Ball BottomBoundary");
        Assert.Contains("sound ballFall", console.ToString());
        Assert.Empty(Tagged("Ball"));
        // After a fall no ball is refired before the delay: none after 45 frames, one after 55
        // more.
        Run(45);
        Assert.Empty(Tagged("Ball"));
        Run(10);
        Assert.Single(Tagged("Ball"));
    }

    [Fact]
    public void CentredRowsEveryShrinkingInterval_EachWaveFaster()
    {
        // A fill chance of 1 fills every slot, giving a full row of 8 spaced 1.2 apart and centred
        // on 0.
        Object.FindObjectOfType<RowSpawner>().fillChance = 1;
        float first = RunUntil(() => Tagged("Enemy").Length > 0);
        var row = Tagged("Enemy").Select(e => e.GetComponent<Enemy>()).ToArray();
        Assert.Equal(new[] { -4.2, -3, -1.8, -0.6, 0.6, 1.8, 3, 4.2 }, row.Select(e => Math.Round(e.transform.position.x, 3)));
        Assert.All(row, e => Assert.Equal(6, e.transform.position.y));
        Assert.All(row, e => Assert.Equal(2, e.speed));

        float second = RunUntil(() => Tagged("Enemy").Length > 8);
        // Rows come 2.88 to 2.92 s apart, and the second row moves 0.15 faster.
        Assert.InRange(second - first, 2.88f, 2.92f);
        Assert.All(Tagged("Enemy").Skip(8), e => Assert.Equal(2.15f, e.GetComponent<Enemy>().speed, 4));
    }

    [Fact]
    public void EnemyFalls_CostsHpAtTheBottom_DiesToABall_HurtsThePlayer()
    {
        Time.time = 90;
        var falling = SpawnEnemy(2, -5.9f);
        Run(1);
        // Falling at 2 units a second, one 0.02 s frame takes it from -5.9 to -5.94.
        Assert.Equal(-5.94f, falling.transform.position.y, 4);
        Run(2);
        Assert.Equal(4, Player.health);
        Assert.Empty(Tagged("Enemy"));

        FirstBall();
        SpawnEnemy(1, 1);
        Game.Command("hit Ball Enemy");
        Assert.Empty(Tagged("Enemy"));
        Assert.Equal(1, Score.kills);
        var orb = Object.FindObjectOfType<XPOrb>();
        Assert.Equal(20, orb.xpValue);
        Near(new Vector2(1, 1), orb.transform.position);
        Assert.NotNull(GameObject.Find("DeathEffect(Clone)"));
        Assert.Contains("sound enemyHit", console.ToString());
        Assert.Contains("sound enemyDeath", console.ToString());

        SpawnEnemy(1, 1);
        Game.Command("hit Enemy Player");
        Assert.Equal(3, Player.health);
        Assert.Empty(Tagged("Enemy"));
    }

    [Fact]
    public void OrbDriftsWithinFourUnits_IsPickedUpWithinItsRadius_AndPulses()
    {
        // Prefabs are never found in the scene, so the orb prefab is reached through the enemy
        // prefab.
        var orbPrefab = Object.FindObjectOfType<RowSpawner>().enemyPrefab.GetComponent<Enemy>().xpOrbPrefab;
        var far = Object.Instantiate(orbPrefab, new Vector3(0, 0.5f, 0), Quaternion.identity);
        var near = Object.Instantiate(orbPrefab, new Vector3(0, -1, 0), Quaternion.identity);
        Run(1);
        Near(new Vector2(0, 0.5f), far.transform.position);
        // The player is at (0, -4): the orb 3 units away drifts 0.07 toward it in one frame, while
        // the one 4.5 units away stays put.
        Near(new Vector2(0, -1.07f), near.transform.position);

        var sprite = far.GetComponent<SpriteRenderer>();
        float alpha = sprite.color.a, scale = far.transform.localScale.x;
        Run(3);
        Assert.NotEqual(alpha, sprite.color.a);
        Assert.NotEqual(scale, far.transform.localScale.x);
        Assert.InRange(sprite.color.a, 0.5f, 1);

        // Waits for the near orb to be picked up, leaving the far one; it gives 10 XP.
        RunUntil(() => Object.FindObjectsOfType<XPOrb>().Length == 1);
        Assert.Equal(10, Score.xp);
        Assert.Contains("sound pickup", console.ToString());
    }

    [Fact]
    public void HudShowsScoreHpBallsAndXpEveryFrame()
    {
        Assert.Equal("SCORE: 0  HP: 5 / 5  BALLS: 0  XP: 0 | NEXT: 100", Hud());
        FirstBall();
        Score.kills = 3;
        Score.xp = 40;
        Player.health = 2;
        Run(1);
        Assert.Equal("SCORE: 3  HP: 2 / 5  BALLS: 1  XP: 40 | NEXT: 100", Hud());
    }

    [Fact]
    public void AtZeroHpTimeStops_RestartShows_MaxHpIsSaved_NoRespawnShot()
    {
        FirstBall();
        // Five hits from 5 HP bring health to zero.
        for (int i = 0; i < 5; i++)
        {
            SpawnEnemy(1, 1);
            Game.Command("hit Enemy Player");
        }
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(GameObject.Find("Restart"));
        Assert.Equal(5, PlayerPrefs.GetInt("PlayerMaxHP"));
        Assert.Contains("HP: 5 (MAX)", Hud());

        Game.Command("hit Ball BottomBoundary");
        // With the time scale at 0, time stops advancing, so the respawn delay never ends even
        // over 100 frames.
        Run(100);
        Assert.Empty(Tagged("Ball"));
    }

    [Fact]
    public void RestartSavesProgressAndStartsANewRunWithIt()
    {
        // Restart is inactive until game over, so click cannot find it.
        Assert.Equal("no active object named Restart", Game.Command("click Restart"));
        Score.xp = 250;
        Score.kills = 4;
        Game.Command("click UpgradeHP");
        Player.health = 1;
        SpawnEnemy(1, 1);
        Game.Command("hit Enemy Player");

        var oldPlayer = Player;
        Game.Command("click Restart");
        Assert.Equal(1, Time.timeScale);
        Assert.NotSame(oldPlayer, Player);
        Assert.Null(GameObject.Find("Restart"));
        // 250 XP less 100 for one HP upgrade leaves 150 with the next cost at 200; max HP rose by
        // 2 from 5 to 7 and is kept, while the score starts again at 0.
        Assert.Equal("SCORE: 0  HP: 7 / 7  BALLS: 0  XP: 150 | NEXT: 200", Hud());
    }

    [Fact]
    public void UpgradesCostXpOrMaxHpAndAreSaved()
    {
        Score.xp = 300;
        Game.Command("click UpgradeHP");
        Game.Command("click UpgradeHP");
        // Two HP upgrades at 100 and then 200 spend all 300 XP, each adding 2 to max HP and
        // health; the next cost is 300.
        Assert.Equal((9, 9, 0, 300), (Player.maxHealth, Player.health, Score.xp, Score.nextPurchaseCost));

        // With no XP left, each of these upgrades is paid with 2 max HP, 9 → 7 → 5, adding one
        // ball and 0.5 ball speed.
        Game.Command("click UpgradeMaxBalls");
        Game.Command("click UpgradeSpeed");
        Assert.Equal((5, 5, 6, 8.5f), (Player.maxHealth, Player.health, Player.maxBalls, Player.ballSpeed));
        Assert.Equal(4, console.ToString().Split("sound buy").Length - 1);
        Assert.Equal((5, 4, 1, 0.5f), (PlayerPrefs.GetInt("PlayerMaxHP"), PlayerPrefs.GetInt("PlayerHPBonus"),
            PlayerPrefs.GetInt("PlayerMaxBallsBonus"), PlayerPrefs.GetFloat("PlayerSpeedBonus")));
    }

    [Fact]
    public void ResetOnceWipesProgressAndRemovesItself()
    {
        Score.xp = 300;
        Game.Command("click UpgradeHP");
        Game.Command("click UpgradeMaxBalls");
        Game.Command("reset");
        Assert.Equal((5, 5, 5, 0), (Player.maxHealth, Player.health, Player.maxBalls, Score.xp));
        // NextCost falls back to 100 only when the key is absent.
        Assert.Equal((0, 0, 100), (PlayerPrefs.GetInt("PlayerHPBonus"), PlayerPrefs.GetInt("PlayerXP"), PlayerPrefs.GetInt("NextCost", 100)));
        Run(1);
        Assert.Null(GameObject.Find("ResetOnce"));

        // Loading again shows that the wiped bonuses are not restored.
        Game.Load();
        Assert.Equal((5, 5), (Player.maxHealth, Player.maxBalls));
    }

    [Fact]
    public void UpgradeThatCannotBePaidChangesNothing()
    {
        Score.xp = 99;
        Game.Command("click UpgradeHP");
        Player.maxHealth = Player.health = 1;
        Game.Command("click UpgradeMaxBalls");
        Game.Command("click UpgradeSpeed");
        // 99 XP is short of the cost of 100, and max HP 1 cannot pay 2, so nothing changes.
        Assert.Equal((1, 5, 8f, 99, 100), (Player.maxHealth, Player.maxBalls, Player.ballSpeed, Score.xp, Score.nextPurchaseCost));
        Assert.DoesNotContain("sound buy", console.ToString());
        Assert.False(PlayerPrefs.HasKey("PlayerHPBonus") || PlayerPrefs.HasKey("PlayerMaxHP"));
    }

    [Fact]
    public void MaxHpNeverFallsBelowOneAndHealthStaysWithinOneToMax()
    {
        Player.maxHealth = Player.health = 2;
        Game.Command("click UpgradeMaxBalls");
        // Paying 2 from max HP 2 stops at 1, and health is held from 1 up to the max.
        Assert.Equal((1, 1), (Player.maxHealth, Player.health));

        Player.maxHealth = 5;
        Player.health = 0;
        Game.Command("click UpgradeSpeed");
        Assert.Equal((3, 1), (Player.maxHealth, Player.health));
    }

    [Fact]
    public void SpawnIntervalStopsAtItsFloorAndAnEmptyChanceFillsNoSlot()
    {
        var spawner = Object.FindObjectOfType<RowSpawner>();
        (spawner.fillChance, spawner.initialInterval, spawner.difficultyStep) = (1, 1, 0.5f);
        Run(135);
        Assert.Equal(24, Tagged("Enemy").Length);

        spawner.fillChance = 0;
        Run(50);
        Assert.Equal(24, Tagged("Enemy").Length);
    }

    [Fact]
    public void NoBallIsFiredWhileMaxBallsExist()
    {
        Game.Command("button 1");
        Run(150);
        // Holding fire for 3 s stops at the cap of 5 balls.
        Assert.Equal(5, Tagged("Ball").Length);
    }

    [Fact]
    public void CaughtBallKeepsNoSpeedAndIgnoresContacts()
    {
        var ball = FirstBall();
        // A caught ball keeps a velocity set by hand and ignores the bottom boundary.
        ball.GetComponent<Ball>().caught = true;
        ball.GetComponent<Rigidbody2D>().linearVelocity = new Vector2(0, 0.5f);
        Game.Command("hit Ball BottomBoundary");
        Run(1);
        Assert.Single(Tagged("Ball"));
        Assert.Equal(0.5f, ball.GetComponent<Rigidbody2D>().linearVelocity.y);
        Assert.DoesNotContain("sound ballFall", console.ToString());
    }
}
