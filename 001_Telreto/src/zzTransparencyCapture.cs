/*
 * Captures a screen region with alpha by rendering the main camera twice, over solid black and
 * then solid white, and reading the pixels after each render. Each pixel's alpha comes from the
 * difference between the two red values, and its color is the black-pass value divided by that
 * alpha. The camera's clear flags and background color are restored afterwards, and the caller
 * owns the returned texture.
 */
using System.IO;
using UnityEngine;


public class zzTransparencyCapture
{
	public static Texture2D capture( Rect pRect )
	{
		Camera camera = Camera.mainCamera;

		CameraClearFlags beforeClearFlags = camera.clearFlags;
		Color beforeBacgroundColor = camera.backgroundColor;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = Color.black;
		
		camera.Render();
		Texture2D texWhenBlack = captureView( pRect );
		camera.backgroundColor = Color.white;
		
		camera.Render();
		Texture2D capturedTexture = captureView( pRect );
		
		for ( int x = 0;x < capturedTexture.width; ++x )
		{
			for ( int y = 0;y < capturedTexture.height; ++y )
			{
				Color colorWhenBlack = texWhenBlack.GetPixel( x, y );
				Color colorWhenWhite = capturedTexture.GetPixel( x, y );
				// Pixels that are fully clear in the black pass keep their white-pass value.
				if ( colorWhenBlack != Color.clear )
				{
					capturedTexture.SetPixel( x, y, getColor( colorWhenBlack, colorWhenWhite ) );
				}
			}
		}
		
		capturedTexture.Apply();
		Texture2D outputTexture = capturedTexture;
		
		UnityEngine.GameObject.DestroyImmediate( texWhenBlack );
		
		camera.backgroundColor = beforeBacgroundColor;
		camera.clearFlags = beforeClearFlags;
		return outputTexture;
	}

	public static Texture2D captureScreenshot()
	{
		return capture( new Rect( 0, 0, Screen.width, Screen.height ) );
	}

	public static void captureScreenshot( string pFileName )
	{
		Texture2D screenShot = captureScreenshot();
		try
		{
			using ( FileStream file = new FileStream( pFileName, FileMode.Create ) )
			{
				BinaryWriter binary = new BinaryWriter( file );
				binary.Write( screenShot.EncodeToPNG() );
			}
		}
		finally
		{
			UnityEngine.GameObject.DestroyImmediate( screenShot );
		}
	}
	
	private static Color getColor( Color pColorWhenBlack, Color pColorWhenWhite )
	{
		// Example: red 0.3 over black and 0.8 over white gives alpha 1 + 0.3 - 0.8 = 0.5, and
		// dividing 0.3 by 0.5 gives a red of 0.6.
		float alpha = getAlpha(pColorWhenBlack.r, pColorWhenWhite.r);
		return new Color(pColorWhenBlack.r / alpha, pColorWhenBlack.g / alpha, pColorWhenBlack.b / alpha, alpha);
	}
	
	private static float getAlpha( float pColorWhenZero, float pColorWhenOne )
	{
		return 1.0f + pColorWhenZero - pColorWhenOne;
	}
	
	private static Texture2D captureView( Rect pRect )
	{
		Texture2D capturedTexture = new Texture2D( (int)pRect.width, (int)pRect.height, TextureFormat.ARGB32, false );
		capturedTexture.ReadPixels( pRect, 0, 0, false );
		return capturedTexture;
	}
}
