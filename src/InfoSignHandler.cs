/*
 * Makes the sign's first child bob between -verticalOffset and +verticalOffset and spin about the
 * vertical axis, both endlessly via LeanTween.
 */
using UnityEngine;

public class InfoSignHandler : MonoBehaviour
{
    public float verticalSpeed;
    public float verticalOffset;
    public float rotationSpeed;

    Transform parent;

    private void Start() {
        parent = transform.GetChild(0);

        parent.localPosition = new Vector3(0f, -verticalOffset, 0f);

        // Each leg lasts 1/verticalSpeed seconds; a speed of 0.5 gives 2 seconds up and 2 down.
        LeanTween.moveLocalY(parent.gameObject, verticalOffset, 1/verticalSpeed).setEaseInOutCubic().setLoopPingPong();

        LeanTween.rotateAround(parent.gameObject, Vector3.up, 360, 1/rotationSpeed).setLoopClamp();
    }
}
