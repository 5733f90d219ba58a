/*
 * Exposes the replace prompt's label text as a property that reads and writes the label directly.
 */
using UnityEngine;
using TMPro;

public class ReplaceMenuHandler : MonoBehaviour
{
    [SerializeField]
    public TextMeshProUGUI label;

    public string text {
        get {
            return label.text;
        }
        set {
            label.text = value;
        }
    }
}
