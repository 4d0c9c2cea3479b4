// Stand-in for the TextMeshPro package (TMPro): a plain component holding its text.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        /// <summary>
        /// Only stores the string; TextMeshPro also redraws it.
        /// </summary>
        public string text { get; set; } = "";
    }
}
