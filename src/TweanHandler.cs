using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shrinks to factor times the scale taken at Start, then back, 0.1 s each.
/// </summary>
public class TweanHandler : MonoBehaviour
{
    Vector3 initialScale;
    void Start()
    {
        initialScale = transform.localScale;
    }

    public void InOut(float factor = 0.95f)
    {
        Vector3 finalScale = initialScale * factor;
        LeanTween.scale(gameObject, finalScale, 0.1f).setOnComplete(()=> LeanTween.scale(gameObject, initialScale, 0.1f));
    }
}
