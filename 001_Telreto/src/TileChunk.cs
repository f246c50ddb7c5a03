/*
 * Holds a chunk's type together with its integer start and height values.
 */
using System;

public class TileChunk
{
	public int Start;
	public int Height;
	public ChunkType Type;

	public TileChunk (ChunkType type, int start, int height)
	{
		Type = type;
		Start = start;
		Height = height;
	}
}
