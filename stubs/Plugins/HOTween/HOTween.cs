// Stand-in for the HOTween plug-in (Holoville.HOTween, a tween engine): To/From apply the end state
// of every Prop at once by reflection and call OnUpdate, then OnComplete, right away. Nothing is
// ever left running, so IsTweening is always false and Kill/Complete have nothing to do.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseInOutQuad,
		EaseOutCirc,
		EaseOutElastic
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public enum UpdateType
	{
		Update,
		TimeScaleIndependentUpdate
	}

	public class Tweener
	{
	}

	public class TweenEvent
	{
	}

	public static class HOTween
	{
		/// <summary>
		/// Sets each Prop of the target to its value. With an even number of Yoyo loops the tween
		/// ends where it began, so the target is left as it is. A negative loop count means endless
		/// loops: the values are set but OnComplete never comes.
		/// </summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			if (!parms.EndsAtStart())
			{
				parms.ApplyTo(target);
			}
			parms.Finish();
			return new Tweener();
		}

		/// <summary>
		/// A From tween runs from the Prop values back to the target's current values, so the
		/// target ends as it is now; only an even number of Yoyo loops ends on the Prop values.
		/// </summary>
		public static Tweener From(object target, float duration, TweenParms parms)
		{
			if (parms.EndsAtStart())
			{
				parms.ApplyTo(target);
			}
			parms.Finish();
			return new Tweener();
		}

		public static bool IsTweening(object target)
		{
			return false;
		}

		public static void Kill(object target)
		{
		}

		public static void Complete(object target)
		{
		}
	}

	public class TweenParms
	{
		List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		int loops = 1;
		LoopType loopType;
		Core.TweenDelegate.TweenCallback onComplete;
		Core.TweenDelegate.TweenCallbackWParms onCompleteWithEvent;
		Core.TweenDelegate.TweenCallback onUpdate;

		public TweenParms Prop(string propertyName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propertyName, endValue));
			return this;
		}

		public TweenParms Delay(float delay)
		{
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			return this;
		}

		public TweenParms Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType)
		{
			return this;
		}

		public TweenParms OnComplete(Core.TweenDelegate.TweenCallback function)
		{
			onComplete = function;
			return this;
		}

		public TweenParms OnComplete(Core.TweenDelegate.TweenCallbackWParms function)
		{
			onCompleteWithEvent = function;
			return this;
		}

		public TweenParms OnUpdate(Core.TweenDelegate.TweenCallback function)
		{
			onUpdate = function;
			return this;
		}

		internal bool EndsAtStart()
		{
			return loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0;
		}

		internal void ApplyTo(object target)
		{
			foreach (KeyValuePair<string, object> prop in props)
			{
				for (Type type = target.GetType(); type != null; type = type.BaseType)
				{
					BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					PropertyInfo property = type.GetProperty(prop.Key, flags);
					if (property != null && property.CanWrite)
					{
						property.SetValue(target, Convert(prop.Value, property.PropertyType), null);
						break;
					}
					FieldInfo field = type.GetField(prop.Key, flags);
					if (field != null)
					{
						field.SetValue(target, Convert(prop.Value, field.FieldType));
						break;
					}
				}
			}
		}

		internal void Finish()
		{
			if (onUpdate != null)
			{
				onUpdate();
			}
			if (loops < 0)
			{
				return;
			}
			if (onComplete != null)
			{
				onComplete();
			}
			if (onCompleteWithEvent != null)
			{
				onCompleteWithEvent(new TweenEvent());
			}
		}

		static object Convert(object value, Type type)
		{
			// Prop("alpha", 0) gives an int for a float member.
			if (value != null && type.IsPrimitive && value.GetType() != type && value is IConvertible)
			{
				return System.Convert.ChangeType(value, type);
			}
			return value;
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent tweenEvent);
	}
}
