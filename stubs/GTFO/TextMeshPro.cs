// Stand-in for TextMeshPro: a text component; the game stand-in prints the visible ones that change.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text { get; set; } = "";

        public void SetText(string text) => this.text = text;

        /// <summary>There is no mesh to rebuild: the stand-in reads the text itself.</summary>
        public void ForceMeshUpdate()
        {
        }
    }
}
