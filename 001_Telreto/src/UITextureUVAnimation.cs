/*
 * Scrolls a UITexture sideways each frame by advancing its UV rect's x offset at xSpeed per
 * second.
 */
using UnityEngine;

public class UITextureUVAnimation : MonoBehaviour
{
	private UITexture _uiTexture;

	public float xSpeed = 0.5f;

	private void Awake()
	{
		_uiTexture = GetComponent<UITexture>();
	}

	private void Update()
	{
		Rect uvRect = _uiTexture.uvRect;
		uvRect.x += xSpeed * Time.deltaTime;
		uvRect.width = 1f;
		uvRect.height = 1f;
		_uiTexture.uvRect = uvRect;
	}
}
