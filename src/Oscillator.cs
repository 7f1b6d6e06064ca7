using UnityEngine;

/// <summary>
/// Moves the object back and forth along movementVector from its starting position, with one full
/// cycle every period seconds of game time.
/// </summary>
public class Oscillator : MonoBehaviour
{
    [SerializeField] private float period = 2f;

    private Vector3 startingPosition;
    [SerializeField] private Vector3 movementVector;
    private float movementFactor;
    // Start is called before the first frame update
    private void Start()
    {
        startingPosition = transform.position;
    }

    // Update is called once per frame
    private void Update()
    {
        // Skipping a near-zero period avoids dividing by it.
        if(period <= Mathf.Epsilon) { return; }
        OscillateObject();
    }

    private void OscillateObject()
    {
        float cycles = Time.time / period;
        const float tau = Mathf.PI * 2;
        float rawSineWave = Mathf.Sin(cycles * tau);
        // Maps sine's -1..1 range to 0..1. At Time.time = period/4, the sine is 1, so the offset
        // is the whole movementVector.
        movementFactor = (rawSineWave + 1f) / 2;

        Vector3 offset = movementVector * movementFactor;
        transform.position = startingPosition + offset;
    }
}
