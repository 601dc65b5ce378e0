using UnityEngine;

public class RotateMe : MonoBehaviour
{
    public float angularVelocity;
    float angle;


    // Use this for initialization
    void Start()
    {
        angle = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Degrees accumulate per second independent of frame rate; 90 gives a quarter turn each
        // second.
        angle += angularVelocity * Time.deltaTime;
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
    }
}
