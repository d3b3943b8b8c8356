// Stand-in for the TextMeshPro package (TMPro: TMP_InputField), written from the game's calls: it keeps and
// reports its text as the UI InputField stand-in does.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputField
    {
    }
}
