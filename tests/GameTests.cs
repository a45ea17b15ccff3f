/*
 * Plays the example game through Game.Do command strings and checks the returned status lines, the
 * printed sound and music lines, and the objects the stub engine holds. xUnit builds a fresh
 * instance for each test, and its constructor captures Console output before Game.Start resets the
 * engine and loads the menu. The engine and scene manager keep their state in statics, so tests
 * must not overlap, which is why parallel runs are disabled below.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each job of ../shared/JOBS.md, played through the example's scenes and commands.</summary>
public class GameTests
{
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Redirecting output before Start lets the menu's first music line be counted.
        System.Console.SetOut(output);
        Game.Start();
    }

    /// <summary>
    /// Returns only the last command's status; earlier answers are dropped.
    /// </summary>
    static string Run(params string[] commands)
    {
        string status = null;
        foreach (var command in commands) status = Game.Do(command);
        return status;
    }

    /// <summary>
    /// Throws NullReferenceException when no object has that name.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void MenuButtonsLoadTheirScenesByExactLabel()
    {
        // A lowercase label leaves the menu in scene 0, because labels must match exactly.
        Assert.StartsWith("scene 0 ", Run("click start"));
        Assert.StartsWith("scene 5 ", Run("click HELP"));
        Assert.StartsWith("scene 0 ", Run("click BACK"));
        Assert.StartsWith("scene 1 ", Run("click START"));
    }

    [Fact]
    public void MenuMusicSurvivesHelpAndBackAsOnePlayerAndEndsInLevel1()
    {
        var music = Object.FindObjectOfType<StartBGM>();
        Run("click HELP", "click BACK");
        Assert.Equal(new[] { music }, Object.FindObjectsOfType<StartBGM>());
        // Splitting on the text gives one more piece than there are occurrences, so this counts
        // menu music starts.
        Assert.Equal(1, output.ToString().Split("music: menu").Length - 1);
        Run("click START");
        Assert.Empty(Object.FindObjectsOfType<StartBGM>());
    }

    [Fact]
    public void LevelMusicFollowsTheLevelsAndTheExitFromLevel4WrapsToLevel1()
    {
        Assert.EndsWith("music level1", Run("click START"));
        Run("touch body Spikes", "wait 3");
        Assert.Equal(1, output.ToString().Split("music: level1").Length - 1);
        foreach (var expected in new[] { "scene 2 .*level2", "scene 3 .*level3", "scene 4 .*level3", "scene 1 .*level1" })
            Assert.Matches(expected, Run("touch body Exit", "wait 2.5"));
        Assert.Single(Object.FindObjectsOfType<AudioManager>());
    }

    [Fact]
    public void RunSetsHorizontalSpeedAndFacingKeepingVerticalSpeed()
    {
        Run("click START", "touch feet Ground", "jump");
        // The jump's 20 stays on y because the stub applies no gravity, so only x follows the
        // move.
        Assert.Contains("velocity (-8.00, 20.00) facing -1 running |", Run("move -1 0"));
        Assert.Contains("velocity (0.00, 20.00) facing -1 |", Run("move 0 0"));
        Assert.Contains("velocity (8.00, 20.00) facing 1 running |", Run("move 1 0"));
    }

    [Fact]
    public void JumpOnlyWithTheFeetOnGround()
    {
        Assert.Contains("velocity (0.00, 0.00)", Run("click START", "jump"));
        // The body's capsule on the ground does not allow a jump; only the feet box does.
        Assert.Contains("velocity (0.00, 0.00)", Run("touch body Ground", "jump"));
        Assert.Contains("velocity (0.00, 20.00)", Run("touch feet Ground", "jump"));
    }

    [Fact]
    public void LaddersClimbWithoutGravityUntilTheFeetLeave()
    {
        Run("click START", "touch feet Ladder");
        var body = Find<Rigidbody2D>("Player");
        Assert.Contains("velocity (0.00, 7.00) facing 1 climbing |", Run("move 0 1"));
        Assert.Equal(0f, body.gravityScale);
        Assert.Contains("velocity (0.00, 0.00) facing 1 |", Run("move 0 0"));
        Run("leave feet Ladder");
        Assert.Equal(1f, body.gravityScale);
    }

    [Fact]
    public void MushroomBouncesWithTheJumpSound()
    {
        Assert.Contains("velocity (0.00, 50.00)", Run("click START", "touch body Mushroom"));
        Assert.Contains("sound: jump", output.ToString());
    }

    [Fact]
    public void BulletsFlyByFacingAndRemoveEnemiesTheyHit()
    {
        Run("click START", "fire");
        var right = GameObject.Find("Bullet(Clone)");
        Assert.Equal(5f, right.GetComponent<Rigidbody2D>().velocity.x);
        // Matches the Gun position of x = 1 that Program sets.
        Assert.Equal(1f, right.transform.position.x);
        Assert.Equal("bulletSpin", right.GetComponent<Animation>().clip.name);
        Run("touch Bullet(Clone) Enemy");
        Assert.Null(GameObject.Find("Enemy"));
        Assert.Null(GameObject.Find("Bullet(Clone)"));

        Run("move -1 0", "fire");
        var left = GameObject.Find("Bullet(Clone)");
        Assert.Equal(-5f, left.GetComponent<Rigidbody2D>().velocity.x);
        // Facing left turns the bullet 180 degrees about y, and sin of 90 degrees gives a
        // quaternion y of 1.
        Assert.Equal(1f, left.transform.rotation.y, 3);
        Run("touch Bullet(Clone) Ground");
        Assert.Null(GameObject.Find("Bullet(Clone)"));
        Assert.NotNull(GameObject.Find("Ground"));
    }

    [Fact]
    public void EnemiesTurnAtEdgesUnlessTouchingThePlayer()
    {
        Run("click START");
        var enemy = Find<Rigidbody2D>("Enemy");
        Assert.Equal(2f, enemy.velocity.x);
        // Touching and then leaving the ground stands in for walking off an edge, which should
        // reverse the enemy.
        Run("touch Enemy Ground", "leave Enemy Ground");
        Assert.Equal(-2f, enemy.velocity.x);
        Assert.Equal(-1f, enemy.transform.localScale.x);
        Run("touch Enemy Ground", "leave Enemy Ground");
        Assert.Equal(2f, enemy.velocity.x);
        Assert.Equal(1f, enemy.transform.localScale.x);
        // While the player's feet touch the enemy, leaving the ground should not turn it.
        Run("touch Enemy Ground", "touch Enemy feet", "leave Enemy Ground");
        Assert.Equal(2f, enemy.velocity.x);
    }

    [Fact]
    public void CoinScoresOnceEvenWhenEnteredTwice()
    {
        // The Player has two colliders, so the coin receives two enter messages but must score
        // only once.
        Assert.Contains("Score : 1 |", Run("click START", "touch Player Coin"));
        Assert.Contains("sound: coin", output.ToString());
        Assert.Null(GameObject.Find("Coin"));
    }

    [Fact]
    public void DeathCostsALifeAndReloadsTheLevelBehindTheFadePanel()
    {
        Run("click START", "touch feet Ground");
        var status = Run("touch body Spikes", "move 1 0", "jump", "fire");
        Assert.Contains("Lives : 2, Score : 0 | velocity (8.00, 20.00)", status);
        Assert.True(Find<Animator>("Player").GetBool("Dying"));
        Assert.Null(GameObject.Find("Bullet(Clone)"));
        Assert.Contains("panel 1.00", Run("wait 2"));
        var player = Object.FindObjectOfType<PlayerMovement>();
        Assert.StartsWith("scene 1 | Lives : 2, Score : 0 | velocity (0.00, 0.00) facing 1 | panel 0.00", Run("wait 1"));
        // The stub's == treats a destroyed object as null; Assert.Null would fail, because the
        // reference itself is not null.
        Assert.True(player == null);
    }

    [Fact]
    public void DeathOnTheLastLifeRestartsLevel1WithThreeLivesAndNoScore()
    {
        // Two deaths leave one life, and the exit keeps lives and score into level 2, so the next
        // death is on the last life.
        Run("click START", "touch Player Coin", "touch body Spikes", "wait 3", "touch body Spikes", "wait 3");
        Assert.StartsWith("scene 2 | Lives : 1, Score : 1", Run("touch body Exit", "wait 2.5"));
        Assert.StartsWith("scene 1 | Lives : 3, Score : 0", Run("touch body Spikes", "wait 3"));
    }

    [Fact]
    public void ExitStopsInputFadesThePlayerAndLoadsTheNextLevel()
    {
        Run("click START", "touch feet Ground");
        Assert.Contains("velocity (0.00, 0.00)", Run("touch body Exit", "move 1 0", "jump", "fire"));
        Assert.True(Find<Animator>("Player").GetBool("Ending"));
        Assert.Null(GameObject.Find("Bullet(Clone)"));
        Assert.Contains("sound: exit", output.ToString());
        // The fade is full at 1.7 seconds, while the next level loads only after about 2.5 seconds
        // in all.
        Assert.Contains("panel 1.00", Run("wait 1.7"));
        Assert.Equal(0f, Find<SpriteRenderer>("Player").color.a);
        Assert.StartsWith("scene 1 ", Run("wait 0.7"));
        Assert.StartsWith("scene 2 | Lives : 3, Score : 0 | velocity (0.00, 0.00) facing 1 | panel 0.00", Run("wait 0.1"));
    }

    [Fact]
    public void ExitRemovesTheFoundAnimatorFirstAndFiresEndingOnItsOwnNext()
    {
        Run("click START");
        var found = Find<Animator>("Coin");
        var own = Find<Animator>("Exit");
        Run("touch body Exit");
        Assert.True(found == null);
        Assert.False(own.GetBool("Ending"));
        Run("leave body Exit", "touch body Exit");
        Assert.True(own != null && own.GetBool("Ending"));
        Assert.StartsWith("scene 1 ", Run("leave body Exit", "touch body Exit"));
    }

    [Fact]
    public void OneSessionAndHudSurviveLevelChangesAndFollowTheScore()
    {
        Run("click START", "touch Player Coin");
        var session = Object.FindObjectOfType<GameSession>();
        Assert.Contains("Lives : 3, Score : 1", Run("touch body Exit", "wait 2.5"));
        Assert.Equal(new[] { session }, Object.FindObjectsOfType<GameSession>());
        Assert.Single(Object.FindObjectsOfType<Canvas>());
        Assert.Single(Object.FindObjectsOfType<Image>());
        // A direct score change shows in the status after one more frame.
        session.AddToScore(2);
        Assert.Contains("Score : 3", Run("wait 0.1"));
    }
}
