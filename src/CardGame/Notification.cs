/*
 * Shows a message that fades out over the last 0.4 seconds of its lifetime and then destroys its
 * own GameObject; fading needs a CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Notification : MonoBehaviour
{
    public Text label;
    public float lifetime = 2.5f;
    private float age;
    private CanvasGroup group;

    void Awake() { group = GetComponent<CanvasGroup>(); }
    public void SetText(string message) { if (label != null) label.text = message; }

    void Update()
    {
        age += Time.deltaTime;
        if (group != null) group.alpha = Mathf.Clamp01((lifetime - age) / 0.4f);
        if (age >= lifetime) Destroy(gameObject);
    }
}
