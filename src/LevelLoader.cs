using UnityEngine;

/// <summary>
/// Loads LevelData's "v1" strings into a Level and writes a Level back into one. Core pieces are stored
/// as 1 + their index in levelObjects, 0 for none.
/// </summary>
public class LevelLoader : MonoBehaviour {
	public Level level;
	
	/// <summary>
	/// Every type a level file can name: start, finish, the floor piece, blocks and traps.
	/// </summary>
	public LevelObject[] levelObjects;
	
	/// <summary>
	/// Rebuilds the level from a level string, rows from y = 0 up. False when a core piece names no
	/// entry of levelObjects.
	/// </summary>
	public bool Load( string levelString ) {
		LevelData levelData = LevelData.LoadLevel( levelString );
		level.InitializeLevel( levelData.levelWidth, levelData.levelHeight );
		
		for ( int y = 0; y < levelData.levelHeight; ++y ) {
			for ( int x = 0; x < levelData.levelWidth; ++x ) {
				int id = levelData.corePieces[x, y];
				if ( id == 0 ) { continue; }
				if ( id < 0 || id > levelObjects.Length ) { return false; }
				
				LevelObject levelObject = ( (GameObject)Instantiate( levelObjects[id - 1].gameObject ) ).GetComponent<LevelObject>();
				level.PlaceObjectAtTile( x, y, levelObject );
			}
		}
		return true;
	}
	
	/// <summary>
	/// Writes each placed object's core id at its tile; saveWallsAndFloors also fills the wall layer
	/// (1 where a wall still stands) and the floor layer (1 where the floor piece stands).
	/// </summary>
	public string Save( bool saveWallsAndFloors ) {
		LevelData levelData = new LevelData( level.name, level.levelWidth, level.levelHeight );
		
		for ( int y = 0; y < level.levelHeight; ++y ) {
			for ( int x = 0; x < level.levelWidth; ++x ) {
				LevelObject levelObject = level.levelObjectTiles[x, y];
				if ( levelObject != null ) {
					levelData.corePieces[x, y] = 1 + GetIndexOfTrapWithName( levelObject.levelObjectName );
				}
				if ( saveWallsAndFloors ) {
					levelData.wallPieces[x, y] = level.wallTiles[x, y] != null ? 1 : 0;
					levelData.floorTiles[x, y] = levelObject != null && levelObject.levelObjectName == level.floorPrefab.levelObjectName ? 1 : 0;
				}
			}
		}
		return levelData.WriteLevel();
	}
	
	/// <summary>
	/// The index of the levelObjects entry with that name, -1 when there is none.
	/// </summary>
	public int GetIndexOfTrapWithName( string levelObjectName ) {
		for ( int i = 0; i < levelObjects.Length; ++i ) {
			if ( levelObjects[i].levelObjectName == levelObjectName ) { return i; }
		}
		return -1;
	}
}
