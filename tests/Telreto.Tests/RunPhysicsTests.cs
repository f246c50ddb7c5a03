using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Telreto.Tests
{
	/// <summary>What the run asks of the engine stand-in's 2D boxes: ObjectPhysics' ground ray against the Tile layer, and the trigger contacts of actors.</summary>
	public class RunPhysicsTests : IDisposable
	{
		public RunPhysicsTests() { PlayerLoop.Reset(); }

		public void Dispose() { PlayerLoop.Reset(); }

		static GameObject Box(string name, string layer, float x, float y)
		{
			GameObject box = new GameObject(name);
			box.layer = LayerMask.NameToLayer(layer);
			box.transform.position = new Vector3(x, y, 0f);
			box.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
			return box;
		}

		[Fact]
		public void GroundRay_HitsTheNearestTileTopAndPassesOtherLayers()
		{
			Box("Enemy", "Enemy", 0f, 4f);
			Box("Tile", "Tile", 0f, 0f);

			RaycastHit2D hit = Physics2D.Raycast(new Vector2(0f, 10f), Vector2.up * -1f, 20f, 1 << LayerMask.NameToLayer("Tile"));
			RaycastHit2D tooShort = Physics2D.Raycast(new Vector2(0f, 10f), Vector2.up * -1f, 5f, 1 << LayerMask.NameToLayer("Tile"));

			Assert.Equal("Tile", hit.collider.name);
			Assert.Equal(1f, hit.point.y, 3);
			Assert.Null(tooShort.collider);
		}

		class Contacts : MonoBehaviour
		{
			public readonly List<string> Heard = new List<string>();
			void OnTriggerEnter2D(Collider2D other) { Heard.Add("enter " + other.name); }
			void OnTriggerStay2D(Collider2D other) { Heard.Add("stay " + other.name); }
			void OnTriggerExit2D(Collider2D other) { Heard.Add("exit " + other.name); }
		}

		[Fact]
		public void OverlappingBoxes_EnterStayThenExitWhenApart()
		{
			Contacts hero = Box("Hero", "Hero", 0f, 0f).AddComponent<Contacts>();
			GameObject enemy = Box("Enemy", "Enemy", 1f, 0f);

			PlayerLoop.RunFrame();
			PlayerLoop.RunFrame();
			enemy.transform.position = new Vector3(10f, 0f, 0f);
			PlayerLoop.RunFrame();

			Assert.Equal(new[] { "enter Enemy", "stay Enemy", "exit Enemy" }, hero.Heard);
		}
	}
}
