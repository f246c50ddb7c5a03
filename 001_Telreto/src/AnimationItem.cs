/*
 * Serializable record of one named animation's frame range and wrap mode.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationItem
{
	public int		animationStart;
	public int		animationEnd;
	public WrapMode	wrapMode;
	public string	animationName = string.Empty;
}
