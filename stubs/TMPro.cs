// Stands in for TextMeshPro: texts that print when they change, as the player would see them.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        [SerializeField] string m_text = "";

        public string text
        {
            get { return m_text; }
            set
            {
                if (value != m_text) Engine.Print("Text on " + Engine.Path(gameObject) + ": " + value);
                m_text = value;
            }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
