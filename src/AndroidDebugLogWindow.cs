/*
 * Shows a scrollable on-screen text log with a clear button while debugIsOn is set, keeping one
 * instance alive across scene loads. The static debug method adds messages to a shared string, so
 * callers need no instance reference, and OnGUI draws that string on each GUI pass.
 */
using UnityEngine;

public class AndroidDebugLogWindow : MonoBehaviour
{
    private GUIStyle debugBoxStyle;
    /// <summary>
    /// Starts off-screen at -440, so the first drawn frame places the log left of view; OnGUI then
    /// moves it to leftSide.
    /// </summary>
    private float windowPosition = -440;
    private Vector2 scrollViewVector = Vector2.zero;
    private float debugWidth = 800;
    private float leftSide;

    private static string windowText = string.Empty;

    public bool debugIsOn = false;

    public static AndroidDebugLogWindow androidDebugLogWindow;

    public static void debug(string newString)
    {
        // Each new message is put first, so the newest line shows at the top; the string is never
        // trimmed.
        windowText = newString + "\n" + windowText;
    }

    void Awake()
    {
        // Only the first instance survives scene loads. Later copies destroy themselves, so
        // androidDebugLogWindow keeps pointing at the kept one.
        if (androidDebugLogWindow == null)
        {
            androidDebugLogWindow = this;
            DontDestroyOnLoad(this.gameObject);
        } else
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        debugBoxStyle = new GUIStyle();
        debugBoxStyle.alignment = TextAnchor.UpperLeft;
        debugBoxStyle.normal.textColor = Color.black;
        debugBoxStyle.hover.textColor = Color.black;
        debugBoxStyle.fontSize = 25;

        leftSide = 120;
    }

    void OnGUI()
    {
        if (debugIsOn)
        {
            GUI.depth = 0;

            GUI.BeginGroup(new Rect(windowPosition, 40, debugWidth, 200));
            // The scrollable content is a fixed 2000 pixels tall, so text past that height cannot
            // be scrolled to.
            scrollViewVector = GUI.BeginScrollView(new Rect(0, 0, debugWidth, 200), scrollViewVector, new Rect(0, 0, debugWidth - 20, 2000));
            GUI.Box(new Rect(0, 40, debugWidth - 20, 2000), windowText, debugBoxStyle);
            GUI.EndScrollView();
            GUI.EndGroup();

            windowPosition = leftSide;

            GUIStyle buttonStyle = new GUIStyle("button");
            buttonStyle.fontSize = 25;
            if (GUI.Button(new Rect(leftSide, 0, 160, 80), "Clear Debug", buttonStyle))
            {
                // windowText is static, so this empties the log for every caller of debug.
                windowText = string.Empty;
            }
        }
    }
}
