using System;
using UnityEngine;

[Serializable]
public class LevelObjectIcon {
	public Texture2D upImage;
	public Texture2D downImage;
	
	public override string ToString ()  {
		// Uses Unity's object bool check, so a destroyed texture counts as missing.
		if ( upImage ) { return upImage.name; }
		if ( downImage ) { return downImage.name; }
		return "Icon";      
	}
}

/// <summary>
/// 	An object that occupies a plane in a game level for both decoration and actions.
/// </summary>
public class LevelObject : MonoBehaviour {
	/// <summary>
	/// 	The name of the level object.
	/// </summary>
	public string levelObjectName;
	
	public LevelObjectIcon icon;
	
	/// <summary>
	/// 	The object left-bottom point in tiles, relative to the object's position.
	/// </summary>
	public Vector2 objectOrigin = new Vector2( 0, 0 );
	
	/// <summary>
	/// 	Object size in tiles.
	/// </summary>
	public Vector2 objectSize = new Vector2( 0, 0 );
	
	public bool isRemovable;
	public bool replacesFloor;
	public bool replacesFloorAbove;
	
	public bool placeFloorAbove;
	
	/// <summary>
	/// 	Syncs the render of all animations in the level when reset is called.
	/// </summary>
	public bool syncAnims;
	
	
	public Vector2[] wallsToRemove;
	
	/// <summary>
	/// 	Z offset when placing in world space.
	/// 		1 in Ruins World.
	/// </summary>
	public float zOffset;
	
	public int tileCoordinateX;
	public int tileCoordinateY;
	
	/// <summary>
	/// 	Returns whether or not the object occupies a tile.
	/// </summary>
	/// <returns>
	/// 	Whether or not the object occupies the tile.
	/// </returns>
	/// <param name='tileCoordinate'>
	/// 	Tile to check.
	/// </param>
	public bool OccupiesTileCoordinate( Vector2 tileCoordinate ) {
		return OccupiesTileCoordinate( (int)tileCoordinate.x, (int)tileCoordinate.y );
	}
	
	/// <summary>
	/// 	Returns whether or not the object occupies a tile.
	/// </summary>
	/// <returns>
	/// 	Whether or not the object occupies the tile.
	/// </returns>
	/// <param name='x'>
	/// 	Horizontal tile position.
	/// </param>
	/// <param name='y'>
	/// 	Vertical tile position.
	/// </param>
	public bool OccupiesTileCoordinate( int x, int y ) {
		// Both bounds are inclusive, so a size of 0 still covers one tile and a size of 1 covers
		// two.
		return 	x >= (int)( tileCoordinateX + objectOrigin.x ) &&
				x <= (int)( tileCoordinateX + objectOrigin.x + objectSize.x ) &&
				y >= (int)( tileCoordinateY + objectOrigin.y ) &&
				y <= (int)( tileCoordinateY + objectOrigin.y + objectSize.y );
	}
}
