/*
 * Flies a rigidbody craft from keyboard input each frame. Space pushes it along its own up axis
 * and runs the engine sound and main booster particles; A/Left or D/Right turn it about the
 * forward (z) axis and light the booster pair on the opposite side. Releasing a key stops the
 * matching sound and particles. It needs a Rigidbody and an AudioSource on the same object,
 * fetched in Start before the first Update.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    /// <summary>
    /// Velocity added per second of held thrust, because ThrustUp uses VelocityChange (mass is
    /// ignored) and scales by frame time.
    /// </summary>
    [SerializeField] private float thrustForce = 50f;
    /// <summary>
    /// Turn rate in degrees per second about the z axis.
    /// </summary>
    [SerializeField] private float rotation = 100f;
    [SerializeField] private AudioClip mainEngineClip;
    [SerializeField] private ParticleSystem mainBoosterParticle;
    [SerializeField] private ParticleSystem leftFrontBoosterParticle;
    [SerializeField] private ParticleSystem leftRearBoosterParticle;
    [SerializeField] private ParticleSystem rightFrontBoosterParticle;
    [SerializeField] private ParticleSystem rightRearBoosterParticle;

    private Rigidbody rb;
    private AudioSource audioSource;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        audioSource = GetComponent<AudioSource>();
    } 

    private void Update()
    {
        ProcessThrust();
        ProcessRotation();
    }

    /// <summary>
    /// The else branch runs on every frame without Space, so the audio and particles are stopped
    /// again each idle frame.
    /// </summary>
    private void ProcessThrust()
    {
        if (Input.GetKey(KeyCode.Space))
        {
            ThrustUp();
            PlayMainEngineClip();
            PlayMainBoostParticle();
        }
        else
        {
            StopBoostAudio();
            StopMainBoostParticle();
        }
    }

    private void ThrustUp()
    {
        // Per-frame change of thrustForce * deltaTime in local up. With 50 at 60 fps, each frame
        // adds about 0.83 units/s, so one held second gains about 50 units/s before gravity and
        // drag.
        rb.AddRelativeForce(Vector3.up * Time.deltaTime * thrustForce, ForceMode.VelocityChange);
    }

    private void PlayMainEngineClip()
    {
        // The clip only starts when nothing is playing, so holding Space replays it after it ends
        // instead of stacking copies.
        if(!audioSource.isPlaying)
        {
            audioSource.PlayOneShot(mainEngineClip);
        }
    }

    private void PlayMainBoostParticle()
    {
        if(!mainBoosterParticle.isPlaying)
        {
            mainBoosterParticle.Play();
        }
    }

    private void ProcessRotation()
    {
        // A/Left is checked first, so holding both directions turns left only.
        if(Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            AddLeftRotation();
            PlayRightBoosterParticles();
        }
        else if(Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            AddRightRotation();
           PlayLeftBoosterParticles();
        }
        else
        {
            StopBoosterParticles();
            transform.Rotate(0,0,0);
        }
    }

    private void StopBoosterParticles()
    {
        leftFrontBoosterParticle.Stop();
        leftRearBoosterParticle.Stop();
        rightFrontBoosterParticle.Stop();
        rightRearBoosterParticle.Stop();
    }

    private void PlayLeftBoosterParticles()
    {
        // Both particles of a pair must be idle before either restarts, which keeps a running pair
        // from restarting every frame.
        if(!leftFrontBoosterParticle.isPlaying && !leftRearBoosterParticle.isPlaying)
        {
            leftFrontBoosterParticle.Play();
            leftRearBoosterParticle.Play();
        }
    }

     private void PlayRightBoosterParticles()
    {
        if(!rightFrontBoosterParticle.isPlaying && !rightRearBoosterParticle.isPlaying)
        {
            rightFrontBoosterParticle.Play();
            rightRearBoosterParticle.Play();
        }
    }

    private void AddLeftRotation()
    {
        // Rigidbody rotation is frozen only around the transform turn and released right after, so
        // physics can rotate the craft again once the turn is applied.
        rb.freezeRotation = true;
        // Positive z turns left. At 100 degrees/s and a 0.02 s frame, this turns 2 degrees.
        transform.Rotate(Vector3.forward * rotation * Time.deltaTime);
        rb.freezeRotation = false;
    }

    private void AddRightRotation()
    {
        rb.freezeRotation = true;
        transform.Rotate(Vector3.forward * -rotation * Time.deltaTime);
        rb.freezeRotation = false;
    }
    private void StopMainBoostParticle()
    {
        mainBoosterParticle.Stop();
    }

    private void StopBoostAudio()
    {
        audioSource.Stop();
    }
}
