using System.Collections;
using UnityEngine;

// Slides the elevator door open after a delay and plays the arrival sound as it starts.
[DisallowMultipleComponent]
[RequireComponent(typeof(AudioSource))]
public class ElevatorArrival : MonoBehaviour
{
    /// <summary>
    /// Whatever local position the door has at Start counts as open. Only z is replaced with this
    /// value to get the closed pose.
    /// </summary>
    [SerializeField] private float closedLocalZ = 0.0085f;
    [SerializeField, Min(0f)] private float arrivalDelay = 1.2f;
    [SerializeField, Min(0f)] private float openingDuration = 1.1f;

    private IEnumerator Start()
    {
        Vector3 openPosition = transform.localPosition;
        Vector3 closedPosition = openPosition;
        closedPosition.z = closedLocalZ;

        transform.localPosition = closedPosition;
        yield return new WaitForSeconds(arrivalDelay);

        // The doors start opening exactly when the ding starts playing.
        GetComponent<AudioSource>().Play();
        // The loop exits before elapsed reaches openingDuration, so the assignment below snaps to
        // the exact open pose. A zero duration skips the slide.
        for (float elapsed = 0f; elapsed < openingDuration; elapsed += Time.deltaTime)
        {
            float t = Mathf.SmoothStep(0f, 1f, elapsed / openingDuration);
            transform.localPosition = Vector3.Lerp(closedPosition, openPosition, t);
            yield return null;
        }

        transform.localPosition = openPosition;
    }
}
