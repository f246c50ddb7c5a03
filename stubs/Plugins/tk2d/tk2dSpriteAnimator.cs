// Stand-in for 2D Toolkit's tk2dSpriteAnimator (plays sprite animation clips): has no clips, so
// advancing it changes nothing.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public virtual void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}

	public void UpdateAnimation(float deltaTime)
	{
	}
}
