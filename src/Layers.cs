using UnityEngine;

// The layer numbers the scenes use (0-7 are Unity's built-in layers).
public static class Layers
{
	public const int defaultLayer = 0;
	public const int groundLayer = 8;
	public const int obstacleLayer = 9;
	public const int carLayer = 10;
	public const int immigrantLayer = 11;
	public const int noCollisionLayer = 12;
	public const int hudLayer = 13;
	public const int fadePlaneLayer = 14;
	public const int levelListLayer = 15;
}
