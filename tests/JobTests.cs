using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test a job, through the scripts on the stand-in's frames and the example's layout; one class,
/// since the engine's state is static. Frames of 0.25 s keep the sums exact.
/// </summary>
public class JobTests
{
    private const float Dt = 0.25f;

    /// <summary>
    /// xUnit builds a new instance for each test, so Start clears the time, held keys and objects
    /// and loads scene 0 before every test.
    /// </summary>
    public JobTests() => PlayerLoop.Start(2, Level.Layout);

    private static GameObject Rocket => GameObject.FindWithTag("Player");
    private static int SceneIndex => SceneManager.GetActiveScene().buildIndex;
    private static bool MovementEnabled => Rocket.GetComponent<Movement>().enabled;

    private static void Frames(int count, params KeyCode[] keys)
    {
        for (int i = 0; i < count; i++) { PlayerLoop.Frame(Dt, keys); }
    }

    private static void Hit(string tag) => PlayerLoop.Collide(Rocket, GameObject.FindWithTag(tag));

    /// <summary>
    /// Layout reassigns each dictionary entry, so after a reload this reads the new rocket's
    /// systems.
    /// </summary>
    private static bool Playing(string particle) => Level.Particles[particle].isPlaying;

    [Fact]
    public void ThrustPushesAlongLocalUpWithSoundAndBooster()
    {
        Frames(1, KeyCode.D);
        Frames(1, KeyCode.Space);
        var velocity = Rocket.GetComponent<Rigidbody>().velocity;
        float angle = 25 * MathF.PI / 180;
        // D leaves z at -25, so a push of 12.5 along local y becomes x = -12.5·sin(-25°) =
        // 12.5·sin 25° and y = 12.5·cos 25°.
        Assert.Equal(12.5f * MathF.Sin(angle), velocity.x, 4);
        Assert.Equal(12.5f * MathF.Cos(angle), velocity.y, 4);
        Assert.True(Rocket.GetComponent<AudioSource>().isPlaying);
        Assert.True(Playing("mainBoosterParticle"));

        Frames(1);
        Assert.False(Rocket.GetComponent<AudioSource>().isPlaying);
        Assert.False(Playing("mainBoosterParticle"));
    }

    [Fact]
    public void TurnFiresTheOppositeBoostersAndLeftWins()
    {
        // Both turn keys are held, and the expected +25 means only A's turn applies.
        Frames(1, KeyCode.A, KeyCode.D);
        Assert.Equal(25f, Rocket.transform.eulerAngles.z);
        Assert.True(Playing("rightFrontBoosterParticle") && Playing("rightRearBoosterParticle"));
        Assert.False(Playing("leftFrontBoosterParticle"));

        Frames(1);
        Assert.False(Playing("rightFrontBoosterParticle") || Playing("rightRearBoosterParticle"));

        Frames(1, KeyCode.RightArrow);
        Assert.Equal(0f, Rocket.transform.eulerAngles.z);
        Assert.True(Playing("leftFrontBoosterParticle") && Playing("leftRearBoosterParticle"));
        Assert.False(Playing("rightFrontBoosterParticle"));
    }

    [Fact]
    public void FinishLoadsTheNextLevelAfterTheDelayAndWraps()
    {
        Frames(1);
        Hit("Finish");
        Assert.True(Playing("finishParticle"));
        Assert.Equal(1, Rocket.GetComponent<AudioSource>().oneShots);
        Assert.False(MovementEnabled);

        Hit("Untagged");
        Assert.False(Playing("crashParticle"));
        // The hit came at t = 0.25. After three frames t = 1.0 and the load is still pending, and
        // after the fourth t = 1.25 with scene 1 active, so the delay lies in (0.75, 1.0].
        Frames(3);
        Assert.Equal(0, SceneIndex);
        Frames(1);
        Assert.Equal(1, SceneIndex);

        Frames(1);
        Hit("Finish");
        // With two scenes in the build, finishing index 1 is expected to wrap to 0.
        Frames(4);
        Assert.Equal(0, SceneIndex);
    }

    [Fact]
    public void CrashReloadsTheSameLevelAfterTheDelayAndFriendlyDoesNothing()
    {
        Frames(1, KeyCode.L);
        Frames(1);
        Hit("Friendly");
        Assert.True(MovementEnabled);
        Assert.False(Playing("crashParticle"));

        var rocket = Rocket;
        Hit("Untagged");
        Assert.True(Playing("crashParticle"));
        Assert.False(MovementEnabled);
        Assert.Equal(1, rocket.GetComponent<AudioSource>().oneShots);
        Frames(3);
        // This is still the same object because the reload hasn't run; LoadScene clears the object
        // list and the layout then builds a new rocket.
        Assert.Same(rocket, Rocket);
        Frames(1);
        Assert.Equal(1, SceneIndex);
        Assert.NotSame(rocket, Rocket);
    }

    [Fact]
    public void DebugKeysToggleCollisionsOncePerPressAndSkipALevel()
    {
        // GetKeyDown is true only in the first of these frames, so collisions toggle once.
        Frames(2, KeyCode.C);
        Hit("Untagged");
        Assert.False(Playing("crashParticle"));
        Assert.True(MovementEnabled);

        Frames(1);
        // The empty frame releases C, so this press counts again.
        Frames(1, KeyCode.C);
        Hit("Untagged");
        Assert.True(Playing("crashParticle"));

        PlayerLoop.Start(2, Level.Layout);
        Frames(1, KeyCode.L);
        Assert.Equal(1, SceneIndex);
    }

    [Fact]
    public void OscillatorReachesTheFarEndAtAQuarterPeriodAndStaysStillWithoutOne()
    {
        var obstacle = GameObject.FindWithTag("Untagged");
        Frames(2);
        Assert.Equal(5f, obstacle.transform.position.y, 4);

        PlayerLoop.Start(2, Level.Layout);
        obstacle = GameObject.FindWithTag("Untagged");
        // This is set before any Frame, so the value is in place when the first Frame sends Awake
        // and Start.
        PlayerLoop.SetField(obstacle.GetComponent<Oscillator>(), "period", 0f);
        Frames(2);
        Assert.Equal(new Vector3(0, 0, 0), obstacle.transform.position);
    }
}
