using UnityEngine;
using System.Collections.Generic;

public class Level : MonoBehaviour {
	
	/// <summary>
	/// 	The width of a wall. 
	/// 		in centimeters, 1.154f in game
	/// </summary>
	const float wallThickness = 1.154193f;
	
	/// <summary>
	/// 	Randomizeable walls used to make the level.
	/// 		4 wall windows, 2 wall doors
	/// </summary>
	///
	public GameObject[] wallPrefabs;
	
	/// <summary>
	/// 	Randomizeable floors used to generate the bottom.
	/// 		3 floor prefabs
	/// </summary>
	public GameObject[] floorPrefabs;
	
	/// <summary>
	/// 	Outside sides of the level.
	/// 		4 wall windows, 2 wall doors
	/// </summary>
	public GameObject[] outerWallPrefabs;
	
	/// <summary>
	/// 	Randomizeable tops that make up the top side of the level.
	/// </summary>
	public GameObject topTilePrefab;
	
	/// <summary>
	/// 	A side for the top of the level, sticks out to make them look all edgy.
	/// </summary>
	public GameObject topSidePrefab;
	
	/// <summary>
	/// 	The starting area the player is at when the level begins.
	/// </summary>
	public StartArea startAreaPrefab;
	
	/// <summary>
	/// 	The ending area the player goes to to finish a level.
	/// </summary>
	public FinishArea finishAreaPrefab;
	
	/// <summary>
	/// 	Used to create floor objects.
	/// </summary>
	public LevelObject floorPrefab;
	
	/// <summary>
	/// 	Decorative items placed on walls.
	/// </summary>
	public GameObject[] wallPropPrefabs;
	
	/// <summary>
	/// 	Decorative items placed on floors.
	/// </summary>
	public GameObject[] floorPropPrefabs;
	
	/// <summary>
	/// 	Tile containing the item connected to the player's starting location.
	/// </summary>
	public GameObject[,] wallTiles;
	
	/// <summary>
	/// 	LevelObjects placed within the level.
	/// </summary>
	public LevelObject[,] levelObjectTiles;
	
	/// <summary>
	/// 	The starting area. Not restricted to the x0y0 position.
	/// </summary>
	public StartArea startArea;
	
	/// <summary>
	/// 	The finishing area. Not restricted to the x11y0 position.
	/// </summary>
	public FinishArea finishArea;
	
	public int levelWidth;
	public int levelHeight;
	
	private GameObject tileContainer;
	private GameObject surroundingContainer;
	
	public Player playerPrefab;
	
	/// <summary>
	/// Old containers are destroyed first, so calling this again rebuilds the level from scratch.
	/// Destroy is deferred, so the old objects stay until the end of the frame.
	/// </summary>
	public void InitializeLevel( int width, int height ) {
		levelWidth = width;
		levelHeight = height;
		
		Destroy( tileContainer );
		tileContainer = null;
		
		Destroy( surroundingContainer );
		surroundingContainer = null;
		
		if ( tileContainer == null ) {
			tileContainer = new GameObject( "Tile Container" );
			tileContainer.transform.parent = transform;
			tileContainer.transform.localRotation = Quaternion.identity;
		}
		
		if ( surroundingContainer == null ) {
			surroundingContainer = new GameObject( "Walls, Floors and Top" );
			surroundingContainer.transform.parent = transform;
			surroundingContainer.transform.localRotation = Quaternion.identity;
		}
		
		// The start and finish must exist before CreateTiles, which reads their tile coordinates
		// to skip those cells.
		startArea = ( (GameObject)Instantiate( startAreaPrefab.gameObject ) ).GetComponent<StartArea>();
		finishArea = ( (GameObject)Instantiate( finishAreaPrefab.gameObject ) ).GetComponent<FinishArea>();
		
		CreateTiles();
		CreateWalls();
		CreateBottomFloor();
		CreateTop();
		
		// Start always goes in the bottom-left tile and finish in the bottom-right tile, for
		// example x 11 when the width is 12.
		PlaceObjectAtTile( 0, 0, startArea, false );
		PlaceObjectAtTile( levelWidth - 1, 0, finishArea, false );
	}
	
	/// <summary>
	/// 	Resets any and all animating LevelObjects to their default state. Used when starting a level after restarting.
	/// </summary>
	public void ResetAnimState() {
		List<Animation> anims = new List<Animation>( 128 );
		
		// Each LevelObject that syncs adds every Animation under the whole level, not just its
		// own, so the list can hold duplicates. Rewinding one twice does no harm.
		foreach ( LevelObject lo in levelObjectTiles ) {
			if ( lo != null && lo.syncAnims == true ) {
				anims.AddRange( gameObject.GetComponentsInChildren<Animation>() );
			}
		}
				
		foreach ( Animation a in anims ) {
			if ( a != null ) {
				a.Stop();
				a.Rewind();
				a.Play();
			}
		}
	}
	
	private void OnNetworkLoadedLevel() {
		GameObject levelGameObject = GameObject.Find( "Level" );
		Level lvl = levelGameObject.GetComponent<Level>();
		// Network.Instantiate spawns this player on every peer, placed at the start area of the
		// object named "Level".
		Player player = (Player)Network.Instantiate( playerPrefab, lvl.startArea.spawnLocation.position, transform.rotation, 0 );
		player.name = "Player " + player.networkView.viewID;
	}
	
	private void CreateTiles() {
		levelObjectTiles = new LevelObject[levelWidth, levelHeight];
		wallTiles = new GameObject[levelWidth, levelHeight];
		
		for ( int i = 0; i < levelHeight; ++i ) {
			for ( int j = 0; j < levelWidth; ++j ) {
				// The start and finish cells get no wall, so those areas stay open.
				if ( ( j == startArea.tileCoordinateX && i == startArea.tileCoordinateY ) ||
				   ( j == finishArea.tileCoordinateX && i == finishArea.tileCoordinateY ) ) {
					continue;
				}
		
				GameObject currentObject = CreateRandomWall( wallPrefabs, 10 );
				
				// Walls sit 1 unit behind the tile plane on z, so level objects render in front of
				// them.
				currentObject.transform.localPosition = TileToWorldCoordinates( j, i ) - new Vector3( 0, 0, 1 );
				currentObject.transform.localRotation = Quaternion.identity;
				currentObject.name = "Center (" + j + ", " + i + ")";
				
				wallTiles[j, i] = currentObject;
			}
		}
	}
	
	/// <summary>
	/// 	Creates the walls around the level.
	/// </summary>
	private void CreateWalls() {
		//generate the left and right facing walls, staggered up and down using the level height.
		for ( int i = -1; i < levelHeight; ++i ) {
			GameObject currentObject = CreateRandomGameObject( outerWallPrefabs );
			currentObject.transform.parent = surroundingContainer.transform;
			currentObject.transform.localPosition = TileToWorldCoordinates( -1, i );
			currentObject.transform.localRotation = Quaternion.identity;
			// A negative x scale mirrors the left wall so it faces into the level.
			currentObject.transform.localScale = new Vector3( -1, 1, 1 );
			currentObject.name = "Left Wall (0, " + i + ")";
			currentObject.AddComponent<MeshCollider>();

			GameObject nextObject = CreateRandomGameObject( outerWallPrefabs );
			nextObject.transform.parent = surroundingContainer.transform;
			nextObject.transform.localPosition = TileToWorldCoordinates( levelWidth, i );
			nextObject.transform.localRotation = Quaternion.identity;
			nextObject.name = "Right Wall (0, " + i + ")";
			nextObject.AddComponent<MeshCollider>();
		}
	}
	
	/// <summary>
	/// 	Creates the floors on the bottom of the level.
	/// </summary>
	private void CreateBottomFloor() {
		//generate the the bottom facing floors to fill the bottom of the level. 
		for ( int i = 0; i < levelWidth; ++i ) {
			GameObject currentObject = (GameObject)Instantiate( floorPrefabs[Random.Range( 0, floorPrefabs.Length )] );
			currentObject.transform.parent = surroundingContainer.transform;
			currentObject.transform.localPosition = TileToWorldCoordinates( i, 0 ) + new Vector3( 0,-0.0f,0.0f );
			currentObject.transform.localRotation = Quaternion.identity;
			currentObject.name = "Floor (" + i + ")";
			ApplyRandomPropToObject( currentObject, 0.15f );
			
			// Floor LevelObjects are placed only on inner columns; columns 0 and width-1 hold the
			// start and finish.
			if ( i < 1 || i >= ( levelWidth - 1) ) { continue; }
			
			LevelObject lo = (LevelObject)Instantiate( floorPrefab );
			levelObjectTiles[i,0] = lo;
			lo.tileCoordinateX = i;
			lo.tileCoordinateY = 0;
			lo.transform.parent = tileContainer.transform;
			lo.transform.localPosition = TileToWorldCoordinates( i, 0 ) + new Vector3( 0, 0, lo.zOffset );
		}
	}
	/// <summary>
	/// 	Generates the tops and sides of the level.
	/// </summary>
	private void CreateTop() {
		for ( int i = 0; i < levelWidth; ++i ) {
			GameObject currentObject = (GameObject)Instantiate( topTilePrefab );
			currentObject.transform.parent = surroundingContainer.transform;
			currentObject.transform.localPosition = TileToWorldCoordinates( i, levelHeight ) - new Vector3( 0,0,1 );
			currentObject.transform.localRotation = Quaternion.identity;
			currentObject.name = "Top (" + i + ")";
		}
		
		GameObject obj = (GameObject)Instantiate( topTilePrefab );
		obj.transform.parent = surroundingContainer.transform;
		// The corner tops sit one tile outside each edge and are pushed forward 0.85 on z.
		obj.transform.localPosition = TileToWorldCoordinates( -1, levelHeight ) + new Vector3( 0,0,0.85f );
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = new Vector3( -1, 1, 1 );
		obj.name = "LeftTop (-1)";	
		
		GameObject obj2 = (GameObject)Instantiate( topTilePrefab );
		obj2.transform.parent = surroundingContainer.transform;
		obj2.transform.localPosition = TileToWorldCoordinates( levelWidth, levelHeight ) + new Vector3( 0,0,0.85f );
		obj2.transform.localRotation = Quaternion.identity;
		obj2.name = "RightTop (" + levelWidth + ")";
		
		// Sides
		GameObject sideObject = (GameObject)Instantiate( topSidePrefab );
		sideObject.transform.parent = surroundingContainer.transform;
		// The side pieces are moved inward by one wall thickness and turned to face outward, 270
		// degrees on the left and 90 on the right.
		sideObject.transform.localPosition = TileToWorldCoordinates( 0, levelHeight ) + new Vector3( wallThickness, 0, 0 );
		sideObject.transform.localRotation = Quaternion.Euler( 0, 270, 0 );
		sideObject.name = "Top (-1)";	
		sideObject.AddComponent<MeshCollider>();
		
		GameObject nextObject = (GameObject)Instantiate( topSidePrefab );
		nextObject.transform.parent = surroundingContainer.transform;
		nextObject.transform.localPosition = TileToWorldCoordinates( levelWidth - 1, levelHeight ) - new Vector3( wallThickness, 0, 0 );
		nextObject.transform.localRotation = Quaternion.Euler( 0, 90, 0 );
		nextObject.name = "Top (" + levelWidth + ")";
		nextObject.AddComponent<MeshCollider>();
	}
	
	/// <summary>
	/// 	Generates a random wall from a set of wall tiles. Can be given a chance for windows or doors.
	/// </summary>
	/// <returns>
	/// 	A created wall game object.
	/// </returns>
	/// <param name='prefabs'>
	/// 	The set of wall tiles to pull from.
	/// </param>
	/// <param name='windowChance'>
	/// 	A percent chance that the tile will be a window over a door. If 0, it will never create a window. If 100, it will always create a window.
	/// </param>
	private GameObject CreateRandomWall( GameObject[] prefabs, int windowChance ) {
		// Random.Range with ints excludes the maximum, so this gives 0 to 99, and windowChance
		// acts as a whole percent.
		int randomChance = Random.Range( 0, 100 );
		GameObject obj = null;
		if ( randomChance < windowChance ) {
			// The int overload leaves out the upper bound: this picks from index 3 up to Length-2,
			// so the last prefab is never chosen. The array needs at least 5 entries.
			obj = (GameObject)Instantiate( prefabs[Random.Range( 3, prefabs.Length-1 )] );
		} else {
			// This picks only index 0 or 1, never 2.
			obj = (GameObject)Instantiate( prefabs[Random.Range( 0, 2 )] );
		}
		
		obj.transform.parent = tileContainer.transform;
		
		ApplyRandomPropToObject( obj, 0.15f );
		
		return obj;
	}
	
	/// <summary>
	/// 	Generates a random game object from a collection of prefabs.
	/// </summary>
	/// <returns>
	/// 	The created object.
	/// </returns>
	/// <param name='prefabs'>
	/// 	The collection of prefab game objects to pull from.
	/// </param>
	private GameObject CreateRandomGameObject( GameObject[] prefabs ) {
		GameObject obj = (GameObject)Instantiate( prefabs[Random.Range( 0, prefabs.Length )] );
		// Note that outer walls are also parented here at first; callers then move them under the
		// surrounding container.
		obj.transform.parent = tileContainer.transform;
			
		ApplyRandomPropToObject( obj, 0.15f );
		
		return obj;
	}
	
	/// <summary>
	/// 	Applies a random wall or floor prop to a level object, if there is a valid slot for one within the object.
	/// </summary>
	/// <param name='gameObject'>
	/// Game object to forcibly change.
	/// </param>
	/// <param name='chance'>
	/// Chance, from 0 to 1, for a prop to be applied.
	/// </param>
	private void ApplyRandomPropToObject( GameObject gameObject, float chance ) {
		// Each call rolls separately, so an object with both slot kinds can get both a wall prop
		// and a floor prop.
		ApplyRandomPropToObject( gameObject, chance, "WallProp_", wallPropPrefabs );
		ApplyRandomPropToObject( gameObject, chance, "FloorProp_", floorPropPrefabs );
	}
	
	/// <summary>
	/// 	Applies a random prop from an object multiset to an object.
	/// </summary>
	/// <param name='gameObject'>
	/// 	Game object to forcibly change.
	/// </param>
	/// <param name='chance'>
	/// 	Chance, from 0 to 1, for a prop to be applied.
	/// </param>
	/// <param name='slotNamePrefix'>
	/// 	String prefix that slots on the game object have. Names of a child under the root game object should begin with this.
	/// </param>
	/// <param name='propPrefabs'>
	/// 	Array of prefabs to select from.
	/// </param>
	private void ApplyRandomPropToObject( GameObject gameObject, float chance, string slotNamePrefix, GameObject[] propPrefabs ) {
		List<int> possibleProps = new List<int>();
			
		for ( int i = 0; i < gameObject.transform.childCount; ++i ) {
			if ( gameObject.transform.GetChild( i ).name.StartsWith( slotNamePrefix ) ) {
				possibleProps.Add( i );
			}
		}
		
		// Chance is a 0–1 fraction, not a percent: 0.15 means 15%.
		if ( possibleProps.Count > 0 && Random.Range( 0f, 1f ) < chance ) {
			GameObject prop = (GameObject)Instantiate( propPrefabs[Random.Range( 0, propPrefabs.Length )] );
			// The prop goes into one slot at random and is set to the slot's origin.
			prop.transform.parent = gameObject.transform.GetChild( possibleProps[Random.Range( 0, possibleProps.Count )] ).transform;
			prop.transform.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// 	Gets a level object occupying a tile.
	/// </summary>
	/// <returns>
	/// 	The object at a specified tile.
	/// </returns>
	/// <param name='tileCoordinates'>
	/// 	Tile coordinates to with the desired object.
	/// </param>
	public LevelObject GetLevelObjectAtTile( Vector2 tileCoordinates ) {
		return GetLevelObjectAtTile( (int)tileCoordinates.x, (int)tileCoordinates.y );
	}
	
	/// <summary>
	/// 	Gets a level object occupying a tile.
	/// </summary>
	/// <returns>
	/// 	The object at a specified tile.
	/// </returns>
	/// <param name='x'>
	/// 	Horizontal tile coordinate.
	/// </param>
	/// <param name='y'>
	/// 	Vertical tile coordinate.
	/// </param>
	public LevelObject GetLevelObjectAtTile( int x, int y ) {
		// The direct cell is checked first. Otherwise every anchor is scanned for a multi-tile
		// object that covers the tile, so the cost grows with the level's area.
		if ( levelObjectTiles[x, y] != null ) { return levelObjectTiles[x, y]; }
		for ( int i = 0; i < levelHeight; ++i ) {
			for ( int j = 0; j < levelWidth; ++j ) {
				LevelObject obj = levelObjectTiles[j, i];
				if ( obj != null && obj.OccupiesTileCoordinate( x, y ) ) { return obj; }
			}
		}
		return null;
	}
	
	/// <summary>
	/// 	Places an object at a given tile.
	/// </summary>
	/// <param name='tileCoordinates'>
	/// 	Tile coordinates to position the object at.
	/// </param>
	/// <param name='levelObject'>
	/// 	Type of level object to instantiate.
	/// </param>
	/// <param name='placeProp'>
	/// 	A value representing whether or not a prop will be added.
	/// </param>
	public void PlaceObjectAtTile( Vector2 tileCoordinates, LevelObject levelObject, bool placeProp = true ) { 
		PlaceObjectAtTile( (int)tileCoordinates.x, (int)tileCoordinates.y, levelObject, placeProp );
	}
	
	/// <summary>
	/// 	Places an object at a given tile.
	/// </summary>
	/// <param name='x'>
	/// 	Horizontal position to place the object at.
	/// </param>
	/// <param name='y'>
	/// 	Vertical position to place the object at.
	/// </param>
	/// <param name='levelObject'>
	/// Level object.
	/// </param>
	/// <param name='placeProp'>
	/// 	Whether or not a wall or floor prop will be applied to the object.
	/// </param>
	public void PlaceObjectAtTile( int x, int y, LevelObject levelObject, bool placeProp = true ) {
		// Only one start and one finish may exist: placing a new one removes the old one wherever
		// it was.
		if ( levelObject is StartArea ) {
			if ( startArea != null ) {
				RemoveObjectAtTile( startArea.tileCoordinateX, startArea.tileCoordinateY, true );
			}
			startArea = (StartArea)levelObject;
		} else if ( levelObject is FinishArea ) {
			if ( finishArea != null ) {
				RemoveObjectAtTile( finishArea.tileCoordinateX, finishArea.tileCoordinateY, true );
			}
			finishArea = (FinishArea)levelObject;
		}
		
		// The lookup covers multi-tile objects as well, so placing here removes any object that
		// overlaps this tile.
		LevelObject prevObject = GetLevelObjectAtTile( x, y );
		if ( prevObject != null ) {
			RemoveObjectAtTile( x, y, true );
		}
		
		levelObjectTiles[x, y] = levelObject;
		levelObject.tileCoordinateX = x;
		levelObject.tileCoordinateY = y;
		
		levelObject.transform.parent = tileContainer.transform;
		levelObject.transform.localPosition = TileToWorldCoordinates( x, y ) + new Vector3( 0, 0, levelObject.zOffset );
		
		if ( levelObject.wallsToRemove.Length > 0 ) {
			foreach ( Vector2 v in levelObject.wallsToRemove ) {
				// The offsets are relative to the anchor tile. A result outside the grid throws an
				// index exception.
				int xa = x + (int)v.x;
				int ya = y + (int)v.y;
				
				if ( wallTiles[xa, ya] != null ) {
					Destroy( wallTiles[xa, ya].gameObject );
					wallTiles[xa, ya] = null;
				}
			}
		}
		
		if ( placeProp ) {
			ApplyRandomPropToObject( levelObject.gameObject, 0.15f );
		}
		
		if ( levelObject.placeFloorAbove ) {
			int i = y;
			// Walk up the column while the object still covers it, then put a floor on the first
			// tile above it. For example, an object at y=2 with a height extent of 1 covers y 2–3,
			// so the floor goes at y=4.
			while ( ValidTileCoordinates( x, i ) ) {
				if ( !levelObject.OccupiesTileCoordinate( x, i ) ) {
					break;
				}
				
				++i;
			}
			
			TryPlaceFloorTile( x, i );
		}
	}
	
	private void TryPlaceFloorTile( int x, int y ) {
		if ( ValidTileCoordinates( x, y ) ) {
			LevelObject existingObject = GetLevelObjectAtTile( x, y );
			if ( existingObject == null ) {
				LevelObject lo = (LevelObject)Instantiate( floorPrefab );
				levelObjectTiles[x,y] = lo;
				lo.tileCoordinateX = x;
				lo.tileCoordinateY = y;
				lo.transform.parent = tileContainer.transform;
				lo.transform.localPosition = TileToWorldCoordinates( x, y ) + new Vector3( 0, 0, lo.zOffset );
			}
		}
	}
	
	public void RemoveObjectAtTile( Vector2 tileCoordinates, bool placementRemoved ) {
		RemoveObjectAtTile( (int)tileCoordinates.x, (int)tileCoordinates.y, placementRemoved );
	}
	
	public void RemoveObjectAtTile( int x, int y, bool placementRemoved ) {
		LevelObject lo = GetLevelObjectAtTile( x, y );
		
		if ( lo != null ) {
			if ( lo is StartArea ) {
				startArea = null;
			} else if ( lo is FinishArea ) {
				finishArea = null;
			}
			
			// The anchor is used from here on, since (x, y) may have hit any covered tile of a
			// multi-tile object.
			x = lo.tileCoordinateX;
			y = lo.tileCoordinateY;
			
			foreach ( Vector2 v in lo.wallsToRemove ) {
				int xa = x + (int)v.x;
				int ya = y + (int)v.y;
				
				// Walls that this object had removed are put back as new random walls.
				GameObject currentObject = CreateRandomGameObject( wallPrefabs );
				
				currentObject.transform.localPosition = TileToWorldCoordinates( xa, ya ) - new Vector3( 0, 0, 1 );
				currentObject.transform.localRotation = Quaternion.identity;
				currentObject.name = "Center (" + xa + ", " + ya + ")";
				
				wallTiles[xa, ya] = currentObject;
			}
			
			if ( lo.levelObjectName != floorPrefab.levelObjectName ) {
				LevelObject botLevelObject = null;
				if ( ValidTileCoordinates( x, y - 1 ) ) {
					botLevelObject = GetLevelObjectAtTile( x, y - 1 );
				}
					
				// Replace floor if there was nothing under
				if ( !ValidTileCoordinates( x, y - 1 ) ) {
					LevelObject flo = (LevelObject)Instantiate( floorPrefab );
					int modY = 0;
					// This always equals y, so the floor is placed back at the same row.
					if ( y != 0 ) { modY = y; }
					levelObjectTiles[x,modY] = flo;
					flo.tileCoordinateX = x;
					flo.tileCoordinateY = modY;
					flo.transform.parent = tileContainer.transform;
					flo.transform.localPosition = TileToWorldCoordinates( x, modY ) + new Vector3( 0, 0, flo.zOffset );
				// Replace floor if under is something that generates a floor tile above it.
				} else if ( botLevelObject != null && botLevelObject.levelObjectName != floorPrefab.levelObjectName && botLevelObject.placeFloorAbove ) {
					LevelObject flo = (LevelObject)Instantiate( floorPrefab );
					levelObjectTiles[x,y] = flo;
					flo.tileCoordinateX = x;
					flo.tileCoordinateY = y;
					flo.transform.parent = tileContainer.transform;
					flo.transform.localPosition = TileToWorldCoordinates( x, y ) + new Vector3( 0, 0, flo.zOffset );
				}
				
				// Any floor that was sitting on top of the removed object is deleted as well.
				int i = y;
				while ( ValidTileCoordinates( x, i ) ) {
					if ( !lo.OccupiesTileCoordinate( x, i ) ) {
						break;
					}
					
					++i;
				}
				
				if ( ValidTileCoordinates( x, i ) ) {
					LevelObject objAbove = GetLevelObjectAtTile( x, i );
					if ( objAbove != null && objAbove.levelObjectName == floorPrefab.levelObjectName ) {
						levelObjectTiles[x,i] = null;
						Destroy( objAbove.gameObject );
					}
				}
				
			} else if ( !placementRemoved ) {
				if ( ValidTileCoordinates( x, y - 1 ) ) {
					LevelObject botLevelObject = GetLevelObjectAtTile( x, y - 1 );
					if ( botLevelObject != null ) {
						if ( !botLevelObject.placeFloorAbove ) {
							levelObjectTiles[x,y] = null;
							Destroy( lo.gameObject );
						} else {
							return;
						}
					}
				} 
			} else {
				levelObjectTiles[x,y] = null;
			}
			
			Destroy( lo.gameObject );
		}
	}
	
	public Vector3 TileToWorldCoordinates( int x, int y ) {
		// Tiles are 2 units apart and x grows to the left in world space: tile (3,1) maps to (-6,
		// 2, 0).
		return new Vector3( -x*2, y*2, 0 );
	}
	
	public Vector3 TileToWorldCoordinates( Vector2 tileCoordinates ) {
		return TileToWorldCoordinates( (int)tileCoordinates.x, (int)tileCoordinates.y );
	}
	
	public Vector2 WorldToTileCoordinates( Vector3 point ) {
		// This is the reverse of the line above, with rounding up. For example, world x -6 gives
		// ceil(2.5)=3, and world y 2 gives ceil(0)=0.
		return new Vector2( Mathf.Ceil( ( -point.x - 1 ) / 2 ), Mathf.Ceil( ( point.y - 2 ) / 2 ) );
	}
	
	public bool ValidTileCoordinates( int x, int y ) {
		return x >= 0 && x < levelWidth && y >= 0 && y < levelHeight;
	}
	
	public bool ValidTileCoordinates( Vector2 tileCoordinates ) {
		return ValidTileCoordinates( (int)tileCoordinates.x, (int)tileCoordinates.y );
	}
}
