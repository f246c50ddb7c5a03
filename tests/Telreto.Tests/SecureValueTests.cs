using System;
using System.Collections.Generic;
using System.Reflection;
using Telreto.FxR;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>Game values (damage, chances) that must compute like plain ones but never sit in memory as they are.</summary>
	public class SecureValueTests
	{
		static List<object> Held(object secure)
		{
			List<object> held = new List<object>();
			foreach (FieldInfo field in secure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				held.Add(field.GetValue(secure));
			return held;
		}

		[Fact]
		public void SecureInt_ComputesLikeAnIntAndHidesIt()
		{
			SecureInt damage = new SecureInt(120);
			damage.Value += (int)(damage.Value * 0.5f);
			damage.Update();
			damage.Value = damage.Value * -2;

			Assert.Equal(-360, damage.Value);
			Assert.DoesNotContain(-360, Held(damage));
		}

		[Fact]
		public void SecureFloat_ComputesLikeAFloatAndHidesIt()
		{
			SecureFloat evadeChance = new SecureFloat(0.25f);
			evadeChance.Value += 0.5f;
			evadeChance.Update();
			evadeChance.Value *= -1f;

			Assert.Equal(-0.75f, evadeChance.Value);
			Assert.DoesNotContain(-0.75f, Held(evadeChance));
			Assert.DoesNotContain(BitConverter.SingleToInt32Bits(-0.75f), Held(evadeChance));
		}
	}
}
