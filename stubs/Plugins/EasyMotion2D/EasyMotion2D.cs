// Stand-in for the EasyMotion2D plug-in (2D bone sprite animation): keeps the clips, states,
// attached sprites and renderer values the game sets; animates and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMotion2D
{
	[Serializable]
	public class Sprite
	{
		public string name;
	}

	[Serializable]
	public class SpriteGroup
	{
		public Sprite[] frames = new Sprite[0];
	}

	public class SpriteAsset : UnityEngine.Object
	{
		public SpriteGroup[] spriteGroups = new SpriteGroup[0];
	}

	[Serializable]
	public class SpriteAnimationClip
	{
	}

	public class SpriteAnimationState
	{
		public string name;
		public SpriteAnimationClip clip;
		public WrapMode wrapMode;
		public float length;
	}

	public class SpriteTransform
	{
		public string name;
		public Sprite overrideSprite;
		public bool overrideVisible;
		public bool useOverrideVisible;
	}

	public class SpriteAnimation : MonoBehaviour
	{
		public SpriteAnimationClip clip;
		public bool playAutomatically = true;
		public bool rotateClosestWhenCrossFade;
		Dictionary<string, SpriteAnimationState> states = new Dictionary<string, SpriteAnimationState>();

		/// <summary>
		/// The state added under that name, or null for a name never added.
		/// </summary>
		public SpriteAnimationState this[string name]
		{
			get
			{
				SpriteAnimationState state;
				states.TryGetValue(name, out state);
				return state;
			}
		}

		public void AddClip(SpriteAnimationClip clip, string newName)
		{
			states[newName] = new SpriteAnimationState { name = newName, clip = clip };
		}

		public void AddClip(SpriteAnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AddClip(clip, newName);
		}

		public void Play(string name)
		{
		}

		public void PlayQueued(string name)
		{
		}

		public void Stop()
		{
		}

		public void StopAll()
		{
		}

		public void CalculateData()
		{
		}
	}

	public class SpriteRenderer : MonoBehaviour
	{
		public Color color = Color.white;
		public float localRotation;
		public bool visible = true;
		List<SpriteTransform> attached = new List<SpriteTransform>();
		List<KeyValuePair<Texture, Texture>> replaceTextures = new List<KeyValuePair<Texture, Texture>>();

		public void AttachSprite(Sprite sprite)
		{
			attached.Add(new SpriteTransform { name = sprite.name });
		}

		public int GetAttachSpriteCount()
		{
			return attached.Count;
		}

		public SpriteTransform GetSpriteTransform(int index)
		{
			return attached[index];
		}

		public void Clear()
		{
			attached.Clear();
		}

		public void AddReplaceTexture(Texture original, Texture replacement)
		{
			replaceTextures.Add(new KeyValuePair<Texture, Texture>(original, replacement));
		}
	}
}
