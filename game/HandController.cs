/*
 * Hides the system cursor, puts a hand image at the mouse, and stretches a line image as an arm
 * from the wrist to a fixed point past the screen's right edge and below its bottom.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandController : MonoBehaviour
{
    public float armWidth = 50;
    public Transform hand;
    public Transform wristPos;
    public Image line;

    void Update()
    {
        Cursor.visible = false;
        var mousePos = Input.mousePosition;
        hand.position = mousePos;
        var dir = wristPos.position - new Vector3(Screen.width + 500, -500);
        line.transform.right = dir.normalized;
        // The line is centred between its two ends, and its length is their distance.
        line.transform.position = (wristPos.position + new Vector3(Screen.width + 500, -500)) / 2;
        line.rectTransform.sizeDelta = new Vector2(dir.magnitude, armWidth);
    }
}
