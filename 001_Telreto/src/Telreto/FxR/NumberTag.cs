/*
 * Lets any GameObject carry one integer, set in the inspector or code.
 */
using UnityEngine;

namespace Telreto.FxR
{
    public class NumberTag : MonoBehaviour
    {
        public int IntTag;
    }
}
