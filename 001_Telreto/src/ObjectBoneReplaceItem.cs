/*
 * Caches the EasyMotion2D animation and renderer found under this object on first use, then runs
 * Replace.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectBoneReplaceItem : MonoBehaviour
{
	private EasyMotion2D.SpriteAnimation boneAnimation;
	private EasyMotion2D.SpriteRenderer boneRenderer;
	private bool isInited = false;
	[SerializeField]
	private List<NameStringPair> replacingNames;

	void Start()
	{
		Init ();
	}

	private void Init()
	{
		if (isInited)
		{
			return;
		}

		// Set before Replace runs, since Replace calls Init and that call must return at once.
		isInited = true;		

		boneAnimation = GetComponentInChildren<EasyMotion2D.SpriteAnimation>();
		boneRenderer = GetComponentInChildren<EasyMotion2D.SpriteRenderer>();
		Replace ();
	}

	private void Replace()
	{
		Init ();

	}
}
