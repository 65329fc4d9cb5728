// Stand-in for uGUI's InputField (the legacy text field): its text only; the facade service wraps it.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text { get; set; } = string.Empty;
    }
}
