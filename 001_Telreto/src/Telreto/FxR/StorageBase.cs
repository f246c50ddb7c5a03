/*
 * Common base for the storage components: an overridable Init hook, a bounds-checked list lookup
 * and a helper that empties a transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Telreto.FxR;

namespace Telreto.FxR
{
	public class StorageBase : MonoBehaviour
	{
		protected bool isWorking = false;

		public virtual void Init()
		{
		}
		public virtual ModelBase GetSlotWithIndex(int index , List<ModelBase> m)
		{
			if(m != null)
			{
				if(index < m.Count)
				{
					return m[index];
				}
				else
				{
					return null;
				}
			}
			else
			{
				return null;
			}
		}

		public void ClearItem(Transform a)
		{
			while( a.childCount > 0 )
			{
				Transform i = a.GetChild(0);
				// Destroy is deferred to the end of the frame, so each child is detached first to
				// make childCount drop and let the loop end.
				i.parent = null;
				GameObject.Destroy(i.gameObject);	
			}
		}

	}
}
