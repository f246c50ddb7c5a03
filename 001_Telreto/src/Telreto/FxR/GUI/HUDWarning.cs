/*
 * Warning marker that follows a target's screen position but is held back at a reference object's
 * world position. On spawn it looks up the reference by name if none is assigned, and for the side
 * variant it starts an endless blink. ApplyPosition clamps the marker to the reference each frame,
 * and OnDespawned stops the blink.
 */
using UnityEngine;
using Holoville.HOTween;

namespace Telreto.FxR.GUI
{
		public class HUDWarning : HUD
		{
				[SerializeField]
				private GameObject referential;
				[SerializeField]
				private string referentialName;
				[SerializeField]
				private tk2dSprite spriteToUse;
				[SerializeField]
				private bool isForUpper;

				#region Private Functions

				private void OnSpawned ()
				{
						if (referential == null)
						{
								if (string.IsNullOrEmpty( referentialName ))
								{
										// With no name configured, the lookup uses
										// "HUDWarningRef".
										referential = GameObject.Find( "HUDWarningRef" );
								}
								else
								{
										referential = GameObject.Find( referentialName );
								}
						}
						if (isForUpper == false && spriteToUse != null)
						{
								spriteToUse.color = new Color( 1f, 1f, 1f, 1f );
								// A From tween with Yoyo loops of -1 swings the colour between
								// transparent and opaque every 0.2 s until it is killed in
								// OnDespawned.
								HOTween.From( spriteToUse, 0.2f,
										new TweenParms().Prop( "color", new Color( 1f, 1f, 1f, 0f ) )
										.Loops( -1, LoopType.Yoyo ) );
						}
				}

				protected override void ApplyPosition ()
				{
						if (this.targetObject != null)
						{
								Vector3 targetObjectScreenPosition;
								if (TryGetTargetObjectScreenPosition( out targetObjectScreenPosition ))
								{
										Vector3 targetObjectWorldPosition = this.renderCamera.ScreenToWorldPoint( targetObjectScreenPosition );
										Transform cachedTransform = this.transform;
										// The marker keeps its own depth; only x and y come from
										// the target.
										targetObjectWorldPosition.z = cachedTransform.position.z;
										Vector3 referentialPosition = referential.transform.position;
										if (isForUpper == false)
										{
												// Side variant: once the target is left of the
												// reference, removal is requested, yet the clamped
												// position is still assigned this frame. The x is
												// capped at the reference: a target at 5 with the
												// reference at 3 gives 3.
												if (targetObjectWorldPosition.x < referentialPosition.x)
												{
														HUDController.Instance.RemoveHUD( this.gameObject );
												}
												targetObjectWorldPosition.x = Mathf.Min( targetObjectWorldPosition.x,
													referentialPosition.x );
										}
										else
										{
												// Upper variant: the sprite is hidden while the
												// target is below the reference and shown otherwise,
												// and y is capped at the reference's y.
												if (targetObjectWorldPosition.y < referentialPosition.y)
												{
														spriteToUse.color = new Color( 1f, 1f, 1f, 0f );
												}
												else
												{
														spriteToUse.color = new Color( 1f, 1f, 1f, 1f );
												}
												targetObjectWorldPosition.y = Mathf.Min(targetObjectWorldPosition.y,
													referentialPosition.y);
										}
										cachedTransform.position = targetObjectWorldPosition;
								}
						}
				}

				#endregion

				#region OnDespawned

				private void OnDespawned ()
				{
						HOTween.Kill( this.spriteToUse );
				}

				#endregion
		}
}
