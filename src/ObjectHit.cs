/*
 * Reacts to the player's collisions by tag. Friendly objects only log. Finish plays the finish
 * effects and loads the next build scene after a delay. Anything else plays the crash effects and
 * reloads the current scene. Either sequence disables Movement and sets a flag that ignores later
 * collisions. Debug keys can turn collisions off or skip a level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ObjectHit : MonoBehaviour
{
    [SerializeField] private float loadLevelDelay = 1f;
    [SerializeField] private AudioClip crashClip;
    [SerializeField] private AudioClip finishClip;
    [SerializeField] private ParticleSystem crashParticle;
    [SerializeField] private ParticleSystem finishParticle;

    private AudioSource audioSource;
    private bool isTransitioning = false;
    private bool collisionsDisabled = false;
    private int thisSceneIndex;
    private int nextSceneIndex;

    private void Awake()
    {
        thisSceneIndex = SceneManager.GetActiveScene().buildIndex;
        // The next index may not exist. LoadNextLevel checks it against the scene count when it is
        // used.
        nextSceneIndex = thisSceneIndex + 1;
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        EnableDebugCheats();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Once a sequence has started, later hits are ignored, so a crash and a finish cannot
        // queue two loads.
        if(isTransitioning || collisionsDisabled) { return; }

        switch(collision.gameObject.tag)
        {
            case "Friendly":
                Debug.Log("Hey there friend");
                break;

            case "Finish":
               StartNextLevelSequence();
                break;

            default:
                StartCrashSequence();
                break;
        }
    }

    /// <summary>
    /// Only "crash" and "finish" do anything. Any other string plays nothing.
    /// </summary>
    private void PlayAudioClip(string state)
    {
        if(state == "crash")
        {
            audioSource.PlayOneShot(crashClip);
            return;
        }
        if(state == "finish")
        {
            audioSource.PlayOneShot(finishClip);
            return;
        }
    }

    private void PlayParticleEffects(string state)
    {
        if(state == "crash")
        {
            crashParticle.Play();
            return;
        }
        if(state == "finish")
        {
            finishParticle.Play();
            return;
        }
    }

    private void StartNextLevelSequence()
    {
        // Movement is disabled next and no longer stops its own engine sound, so it is cut here
        // before the finish clip plays.
        audioSource.Stop();
        PlayAudioClip("finish");
        PlayParticleEffects("finish");
        DisableMovement();
        // Invoke finds the method by its name string, so renaming LoadNextLevel would silently
        // break this call.
        Invoke("LoadNextLevel", loadLevelDelay);
        isTransitioning = true;
    }

    private void StartCrashSequence()
    {
        audioSource.Stop();
        PlayAudioClip("crash");
        PlayParticleEffects("crash");
        DisableMovement();
        Invoke("ReloadLevel", loadLevelDelay);
        isTransitioning = true;
    }

    private void DisableMovement()
    {
        GetComponent<Movement>().enabled = false;
    }

    private void LoadNextLevel()
    {
        // Wraps to the first scene past the end. With 3 scenes, the last one (index 2) gives 3,
        // which is not below 3, so scene 0 loads.
        if(nextSceneIndex >= SceneManager.sceneCountInBuildSettings){
            RestartGame();
            return;
        }
        SceneManager.LoadScene(nextSceneIndex);
    }

    private static void RestartGame()
    {
        SceneManager.LoadScene(0);
    }

    private void ReloadLevel()
    {
        SceneManager.LoadScene(thisSceneIndex);
    }

    private void EnableDebugCheats()
    {
        if(Input.GetKeyDown(KeyCode.C))
        {
            collisionsDisabled = !collisionsDisabled;
        }
        else if(Input.GetKeyDown(KeyCode.L))
        {
            // Loads right away without the delay, effects or transition flag.
            LoadNextLevel();
        }
    }

}
