/*
 * Base component for models; subclasses override the empty Init to load from a hashtable.
 */
using UnityEngine;
using System.Collections;

namespace Telreto.FxR
{
    public class ModelBase : MonoBehaviour
    {
        public ModelBase ()
        {
        }

        protected bool isWorking = false;

        public virtual void Init ( Hashtable info ) {}
    }
}
