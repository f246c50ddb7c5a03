/*
 * Attaches one public string to a GameObject as a component.
 */
using UnityEngine;

namespace Telreto.FxR
{
    public class StringTag : MonoBehaviour
    {
        public string StrTag;
    }
}
