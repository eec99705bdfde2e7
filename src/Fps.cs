/*
 * Shows a frame-time readout: keeps an exponential moving average of frame time and draws
 * milliseconds and fps in the top-left corner.
 */
using UnityEngine;

public class Fps : MonoBehaviour
{
    private float deltaTime = 0.0f;
    public Color color;

    private void Awake()
    {
        Application.targetFrameRate = 300;
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        // Moves 10% toward each new frame time; for example, an average of 0.02 with a 0.03 frame
        // becomes 0.021.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    private void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        // Text height is 2% of the screen height.
        style.fontSize = h * 2 / 100;
        style.normal.textColor = color;
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
