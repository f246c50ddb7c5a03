/*
 * Holds an on-tile object's type, drop string and vertical position, all set by one of two
 * constructors.
 */
using UnityEngine;


public class OnTileObject
{
	public string Type;
	public string Drop;
	
	public enum Position {
		High,
		Middle,
		Low,
		High2,
		Middle2,
		Low2
	}
	public Position yPos;
	
	public OnTileObject(string type, string drop)
	{
		Type = type;
		Drop = drop;
        yPos = Position.Middle;
	}
    // Support Y position parsing
    public OnTileObject(string type, string drop, string yPosition) {
        Type = type;
        Drop = drop;
        // Middle is handed to EnumParser with the text, matching the fixed height the two-argument
        // constructor uses.
        yPos = EnumParser.Parse<Position>(yPosition, Position.Middle);
    }
}
