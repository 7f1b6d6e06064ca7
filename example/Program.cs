// The host's part: lays out the scene, runs a frame of 0.02 s for each line of standard input (the
// KeyCode names held in it, or hit:TAG to collide with the object tagged TAG) and prints the state.
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
PlayerLoop.Start(2, Level.Layout);
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    var keys = new List<KeyCode>();
    foreach (var word in words)
    {
        if (Enum.TryParse(word, true, out KeyCode key)) { keys.Add(key); }
    }
    PlayerLoop.Frame(0.02f, keys);
    var rocket = GameObject.FindWithTag("Player");
    foreach (var word in words.Where(w => w.StartsWith("hit:")))
    {
        var other = GameObject.FindWithTag(word[4..]);
        if (other != null) { PlayerLoop.Collide(rocket, other); }
    }
    bool Playing(string particle) => Level.Particles[particle].isPlaying;
    Console.WriteLine(
        $"t={Time.time:F2} scene={SceneManager.GetActiveScene().buildIndex} pos={rocket.transform.position} " +
        $"vel={rocket.GetComponent<Rigidbody>().velocity} rot={rocket.transform.eulerAngles.z:F2} " +
        $"engine={rocket.GetComponent<AudioSource>().isPlaying} main={Playing("mainBoosterParticle")} " +
        $"left={Playing("leftFrontBoosterParticle")} right={Playing("rightFrontBoosterParticle")} " +
        $"crash={Playing("crashParticle")} finish={Playing("finishParticle")} " +
        $"movement={rocket.GetComponent<Movement>().enabled} obstacle={GameObject.FindWithTag("Untagged").transform.position}");
}

/// <summary>
/// The scene layout, the same for both build indexes: the rocket, a launch pad, a landing pad and an
/// oscillating obstacle.
/// </summary>
public static class Level
{
    /// <summary>The rocket's particle systems, by the field that holds each.</summary>
    public static readonly Dictionary<string, ParticleSystem> Particles = new();

    public static void Layout(int buildIndex)
    {
        var rocket = new GameObject { tag = "Player" };
        rocket.AddComponent<Rigidbody>();
        rocket.AddComponent<AudioSource>();
        Serialize(rocket.AddComponent<Movement>(), "mainEngineClip", "mainBoosterParticle", "leftFrontBoosterParticle",
            "leftRearBoosterParticle", "rightFrontBoosterParticle", "rightRearBoosterParticle");
        Serialize(rocket.AddComponent<ObjectHit>(), "crashClip", "finishClip", "crashParticle", "finishParticle");
        new GameObject { tag = "Friendly" };
        new GameObject { tag = "Finish" };
        PlayerLoop.SetField(new GameObject().AddComponent<Oscillator>(), "movementVector", new Vector3(0, 5, 0));
    }

    private static void Serialize(MonoBehaviour script, params string[] fields)
    {
        foreach (var field in fields)
        {
            PlayerLoop.SetField(script, field, field.EndsWith("Clip")
                ? new AudioClip() : Particles[field] = script.gameObject.AddComponent<ParticleSystem>());
        }
    }
}
