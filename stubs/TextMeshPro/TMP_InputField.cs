// Stand-in for the TextMeshPro package (TMPro: TMP_InputField), written from the game's calls: the text is kept
// and a change invokes onValueChanged; leaving the field (deselect or DeactivateInputField) invokes onEndEdit.
// The start program types into the selected field.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        private string content = "";
        private bool editing;

        public string text
        {
            get { return content; }
            set
            {
                string newText = value ?? "";
                if (newText != content)
                {
                    content = newText;
                    onValueChanged.Invoke(content);
                }
            }
        }

        public void ActivateInputField()
        {
            Select();
            editing = true;
        }

        public void DeactivateInputField()
        {
            if (editing)
            {
                editing = false;
                onEndEdit.Invoke(content);
            }
        }

        internal override void Selected()
        {
            editing = true;
        }

        internal override void Deselected()
        {
            DeactivateInputField();
        }
    }
}
