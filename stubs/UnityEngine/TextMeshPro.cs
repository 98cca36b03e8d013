// A plain stand-in for the Unity engine's TextMesh Pro, which can't run here: a text is its string.
namespace TMPro;

public class TextMeshProUGUI : UnityEngine.Component
{
    public string text = "";
}
