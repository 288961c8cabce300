// Stand-in for UnityEngine.GUILayout (Unity engine): immediate-mode GUI calls recorded into Engine.Gui.
namespace UnityEngine
{
    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static void Box(string text, params GUILayoutOption[] options) => Engine.GuiDraw("Box", text);
        public static void Label(string text, params GUILayoutOption[] options)
        {
            Engine.GuiDraw("Label", text);
            Engine.lastGuiLabel = text;
        }
        // True once, in the OnGUI pass after Engine.ClickGuiButton(text).
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Engine.GuiDraw("Button", text);
            return Engine.guiClicks.Remove(text);
        }
        // What was typed with Engine.TypeInto for the label drawn before it (or for its current text).
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            if (Engine.lastGuiLabel != null && Engine.guiTyped.TryGetValue(Engine.lastGuiLabel, out string typed)) text = typed;
            else if (text != null && Engine.guiTyped.TryGetValue(text, out typed)) text = typed;
            Engine.lastGuiLabel = null;
            Engine.GuiDraw("TextField", text);
            return text;
        }
    }
}
