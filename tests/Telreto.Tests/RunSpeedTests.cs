using System;
using UnityEngine;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>SpeedController's steps: the tile speed doubles in a dash, berserk runs at least at the maximum speed, and nothing moves once time is over.</summary>
	public class RunSpeedTests : IDisposable
	{
		readonly SpeedController speed;

		public RunSpeedTests()
		{
			PlayerLoop.Reset();
			speed = new GameObject("SpeedController").AddComponent<SpeedController>();
			speed.Init();
			// Its Update follows the run's distance; here only the steps are played.
			speed.enabled = false;
		}

		public void Dispose() { PlayerLoop.Reset(); }

		[Fact]
		public void ResultSpeed_StepsWithDashBerserkAndTimeOver()
		{
			float walking = speed.ResultSpeed;
			speed.ProcessDash(1f);
			float dashing = speed.ResultSpeed;
			PlayerLoop.RunFrames(40);
			float afterDash = speed.ResultSpeed;
			speed.ProcessBerserk(1f);
			float berserk = speed.ResultSpeed;
			speed.HasTimeEnd = true;

			Assert.Equal(15f, walking);
			Assert.Equal(30f, dashing);
			Assert.Equal(15f, afterDash);
			Assert.Equal(speed.MaxSpeed, berserk);
			Assert.Equal(50f, berserk);
			Assert.Equal(0f, speed.ResultSpeed);
		}
	}
}
