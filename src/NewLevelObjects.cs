/*
 * Builds tile-based levels in the scene from a LevelData grid, either loaded from a string or
 * generated randomly, and finds which tile holds the object covering a given cell. NewLevelLoader
 * instantiates a NewLevel prefab, rings it with outer wall pieces, then creates one LevelTile per
 * cell and fills its wall, floor, decoration and core slots from the grid's layer arrays. Each
 * layer stores 1-based prefab indices, and values of 0 or less leave the slot empty. Column x sits
 * at local x = -2·x and row y at local y = 2·y, so the grid grows toward negative x.
 */
using UnityEngine;
using System;

public class NewLevel : MonoBehaviour {
	public string levelName;
	public int levelWidth;
	public int levelHeight;
	public GameObject outerWalls;
	public GameObject levelTiles;
	
	/// <summary>
	/// Linear search over the children of levelTiles for the tile with matching grid coordinates.
	/// It returns null when none matches, and also stops with null at the first child that has no
	/// LevelTile component, so later children are not examined.
	/// </summary>
	public LevelTile GetLevelTileAtCoordinate(int x, int y) {
		
		for (int i = 0; i < levelTiles.transform.childCount; i++) {
			Transform child = levelTiles.transform.GetChild(i);
			LevelTile levelTile = child.GetComponent<LevelTile>();
			if (levelTile == null) {
				return null;
			}
			
			if (levelTile.tileCoordinateX == x && levelTile.tileCoordinateY == y) {
				return levelTile;
			}
		}
		
		return null;
	}
}

[Serializable]
public class LevelResult {
	public LevelData levelData;
	public NewLevel level;
}

[Serializable]
public class RandomSelection {
	/// <summary>
	/// Relative weight, not a probability; weights are summed in SelectRandomWallPiece and need not
	/// add up to 1.
	/// </summary>
	public float distribution;
	public GameObject prefab;
}

public class NewLevelLoader : MonoBehaviour
{
	public NewLevel levelPrefab;
	public LevelTile levelTilePrefab;
	
	public GameObject[] sideWalls;
	public GameObject topCenter;
	public GameObject topSide;
	public GameObject[] bottomPieces;
	
	public RandomSelection[] wallPieces;
	public GameObject[] wallDecorations;
	
	public GameObject[] floorPieces;
	public GameObject[] floorDecorations;
	
	public LevelObject[] corePieces;
	
	
	/// <summary>
	/// The int overload of Random.Range excludes its upper bound, so every index from 0 to Length-1
	/// can be picked; an empty array makes the index lookup throw.
	/// </summary>
	GameObject CreateRandomGameObject(GameObject[] prefabs) {
		return (GameObject) Instantiate(prefabs[UnityEngine.Random.Range(0, prefabs.Length)]);
	}
	
	/// <summary>
	/// Weighted pick that returns a 1-based index to match the grid's id convention. Example:
	/// weights 1 and 3 sum to 4; a draw of 2.5 becomes 1.5 after the first entry and -1.5 after the
	/// second, so 2 is returned. The final return covers a draw left just above zero by float
	/// rounding; with no entries the sum and the result are both 0, meaning no wall piece.
	/// </summary>
	private int SelectRandomWallPiece() {
		float totalDistribution = 0.0f;
		foreach (RandomSelection rs in wallPieces) {
			totalDistribution += rs.distribution;
		}
		
		float selectedFloat = UnityEngine.Random.Range(0.0f, totalDistribution);
		
		for (int i = 0; i < wallPieces.Length; i++) {
			RandomSelection rs = wallPieces[i];
			
			selectedFloat-= rs.distribution;
			
			if (selectedFloat <= 0.0f) {
				return i + 1;
			}
		}
		
		return wallPieces.Length;
	}
	
	void CreateOuterWalls(LevelResult targetLevel) {
		// Side walls run from row -1 to height-1, so the extra piece at row -1 fills the corner
		// below the first tile row. The left wall sits one cell past column 0 at x = 2 and is
		// mirrored by a negative x scale; the right wall sits one cell past the last column at x =
		// -2·width. Only these side pieces get mesh colliders.
		for (int i = -1; i < targetLevel.levelData.levelHeight; i++) {
			GameObject leftWall = CreateRandomGameObject(sideWalls);
			leftWall.transform.parent = targetLevel.level.outerWalls.transform;
			leftWall.transform.localPosition = new Vector3(2, i * 2, 0);
			leftWall.transform.localRotation = Quaternion.identity;
			leftWall.transform.localScale = new Vector3(-1, 1, 1);
			leftWall.name = "Left Wall (" + i + ")";
			leftWall.AddComponent<MeshCollider>();
			
			GameObject rightWall = CreateRandomGameObject(sideWalls);
			rightWall.transform.parent = targetLevel.level.outerWalls.transform;
			rightWall.transform.localPosition = new Vector3(- targetLevel.levelData.levelWidth * 2, i * 2, 0);
			rightWall.transform.localRotation = Quaternion.identity;
			rightWall.name = "Right Wall (" + i + ")";
			rightWall.AddComponent<MeshCollider>();
		}
		
		// top walls loops
		for (int i = -1; i < targetLevel.levelData.levelWidth + 1; i++) {
			float zPosition;
			if (i == -1 || i == targetLevel.levelData.levelWidth) {
				zPosition = 0.84f;
			} else {
				zPosition = -1.16f;
			}
			
			GameObject topWall = (GameObject) Instantiate(topCenter);
			topWall.transform.parent = targetLevel.level.outerWalls.transform;
			topWall.transform.localPosition = new Vector3(- i * 2, targetLevel.levelData.levelHeight * 2, zPosition);
			topWall.transform.rotation = Quaternion.identity;
			topWall.name = "Top (" + i + ")";
		}
		
		// top left wall
		GameObject topSideLeft = (GameObject) Instantiate(topSide);
		topSideLeft.transform.parent = targetLevel.level.outerWalls.transform;
		topSideLeft.transform.localPosition = new Vector3(1.16f, targetLevel.levelData.levelHeight * 2, 0);
		topSideLeft.transform.rotation = Quaternion.Euler(0, 270, 0);
		topSideLeft.name = "Top Left";
		
		// top right wall
		GameObject topSideRight = (GameObject) Instantiate(topSide);
		topSideRight.transform.parent = targetLevel.level.outerWalls.transform;
		topSideRight.transform.localPosition = new Vector3(- targetLevel.levelData.levelWidth * 2 + 0.84f, targetLevel.levelData.levelHeight * 2, 0);
		topSideRight.transform.rotation = Quaternion.Euler(0, 90, 0);
		topSideRight.name = "Top Right";
		
		for (int i = 0; i < targetLevel.levelData.levelWidth; i++) {
			GameObject bottomWall = CreateRandomGameObject(bottomPieces);
			bottomWall.transform.parent = targetLevel.level.outerWalls.transform;
			bottomWall.transform.localPosition = new Vector3( - i * 2, 0, 0);
			bottomWall.name = "Bottom (" + i + ")";
		}
		
	}
	
	private void CreateLevel(LevelResult result) {
		CreateOuterWalls(result);
		
		for (int tileY = 0; tileY < result.levelData.levelHeight; tileY++) {
			for (int tileX = 0; tileX < result.levelData.levelWidth; tileX++) {
				// Create level tile
				LevelTile tile = (LevelTile) Instantiate(levelTilePrefab);
				
				tile.transform.parent = result.level.levelTiles.transform;
				tile.transform.localPosition = new Vector3(-tileX * 2, tileY * 2, 0);
				tile.transform.localRotation = Quaternion.identity;
				tile.transform.localScale = Vector3.one;
				
				tile.tileCoordinateX = tileX;
				tile.tileCoordinateY = tileY;
				tile.name = "Tile (" + tileX + ", " + tileY + ")";
				
				// Create wall piece
				int wallPieceId = result.levelData.wallPieces[tileX, tileY] - 1;
				if (wallPieceId >= 0) {
					GameObject wallPiece = (GameObject) Instantiate(wallPieces[wallPieceId].prefab);
					wallPiece.transform.parent = tile.wallTile.transform;
					wallPiece.transform.localPosition = Vector3.zero;
				}
				
				int wallDecorationId = result.levelData.wallDecorations[tileX, tileY] - 1;
				if (wallDecorationId >= 0) {
					GameObject wallDecoration = (GameObject) Instantiate(wallDecorations[wallDecorationId]);
					wallDecoration.transform.parent = tile.wallDecoration.transform;
					wallDecoration.transform.localPosition = Vector3.zero;
				}
				
				int floorTileId = result.levelData.floorTiles[tileX, tileY] - 1;
				if (floorTileId >= 0) {
					GameObject floorTile = (GameObject) Instantiate(floorPieces[floorTileId]);
					floorTile.transform.parent = tile.floorTile.transform;
					floorTile.transform.localPosition = Vector3.zero;
				}
				
				int floorDecorationId = result.levelData.floorDecorations[tileX, tileY] - 1;
				if (floorDecorationId >= 0) {
					GameObject floorDecoration = (GameObject) Instantiate(floorDecorations[floorDecorationId]);
					floorDecoration.transform.parent = tile.floorDecoration.transform;
					floorDecoration.transform.localPosition = Vector3.zero;
				}
				
				// A core object is instantiated only under the cell that holds its id; other cells
				// it covers are resolved through GetRootLevelTileForLevelObjectAtLocation.
				int corePieceId = result.levelData.corePieces[tileX, tileY] - 1;
				if (corePieceId >= 0) {
					LevelObject corePiece = (LevelObject) Instantiate(corePieces[corePieceId]);
					corePiece.transform.parent = tile.corePiece.transform;
					corePiece.transform.localPosition = Vector3.zero;
				}
			}
		}
	}
	
	/// <summary>
	/// Places the level root at the world origin, copies name and size from the data, and builds
	/// walls and tiles under it; the returned LevelResult holds the same LevelData reference that
	/// was passed in.
	/// </summary>
	public LevelResult CreateLevel(LevelData levelData)
	{
		NewLevel level = (NewLevel) Instantiate(levelPrefab);
		level.transform.position = Vector3.zero;
		level.name = "Level";
		level.levelName = levelData.levelName;
		level.levelWidth = levelData.levelWidth;
		level.levelHeight = levelData.levelHeight;
		
		LevelResult result = new LevelResult();
		result.levelData = levelData;
		result.level = level;
		
		CreateLevel(result);
		
		return result;
	}
	
	/// <summary>
	/// Generates random data: the bottom row gets floor id 1 (floorPieces[0]), every cell gets a
	/// weighted wall piece, and about 15% of cells independently get a uniformly chosen wall
	/// decoration. Floor decorations are rolled, again at about 15%, only where the floor id is
	/// positive.
	/// </summary>
	public LevelResult NewLevel(string levelName, int levelWidth, int levelHeight) {
		LevelData levelData = new LevelData(levelName, levelWidth, levelHeight);
		
		for (int tileY = 0; tileY < levelHeight; tileY++) {
			for (int tileX = 0; tileX < levelWidth; tileX++) {
				if (tileY == 0) {
					levelData.floorTiles[tileX, tileY] = 1;
				}
				
				levelData.wallPieces[tileX, tileY] = SelectRandomWallPiece();
				
				float randValue = UnityEngine.Random.Range(0.0f, 1.0f);
				
				if (randValue > 0.85f) {
					// Random.Range with ints excludes the upper bound, so ids fall in 1..Length
					// and map back to indices 0..Length-1 in CreateLevel.
					levelData.wallDecorations[tileX, tileY] = 1 + UnityEngine.Random.Range(0, wallDecorations.Length);
				}
				
				if (levelData.floorTiles[tileX, tileY] > 0) {
					randValue = UnityEngine.Random.Range(0.0f, 1.0f);
				
					if (randValue > 0.85f) {
						levelData.floorDecorations[tileX, tileY] = 1 + UnityEngine.Random.Range(0, floorDecorations.Length);
					}
				}
			}
		}
		
		return CreateLevel(levelData);
	}
	
	public LevelResult LoadLevel(string levelString) {
		LevelData levelData = LevelData.LoadLevel(levelString);
		return CreateLevel(levelData);
	}
	
	/// <summary>
	/// Returns null for cells outside the grid, the cell's own tile when it holds a core id, and
	/// otherwise the root tile of the first core object whose footprint covers the cell, scanning
	/// by increasing y and then increasing x.
	/// </summary>
	public LevelTile GetRootLevelTileForLevelObjectAtLocation(LevelResult levelResult, int locX, int locY) {
		if (locX < 0 || locX >= levelResult.levelData.levelWidth) {
			return null;
		}
		
		if (locY < 0 || locY >= levelResult.levelData.levelHeight) {
			return null;
		}
		
		// Check: if level tile is root tile return the current level tile at this position.
		if (levelResult.levelData.corePieces[locX, locY] > 0) {
			return levelResult.level.GetLevelTileAtCoordinate(locX, locY);	
		}
		
		// Go over all level tiles.
		for (int tileY = 0; tileY < levelResult.levelData.levelHeight; tileY++) {
			for (int tileX = 0; tileX < levelResult.levelData.levelWidth; tileX++) {
				
				int corePieceId = levelResult.levelData.corePieces[tileX, tileY];
				if (corePieceId == 0) {
					continue;	
				}
				
				LevelObject testObject = corePieces[corePieceId - 1];
				
				// Bounds are inclusive at both ends after truncating casts. Example: a core at
				// (2,3) with origin (0,0) and size (1,1) matches x 2..3 and y 3..4, four cells.
				bool isPartOfTile = locX >=  (int)(tileX + testObject.objectOrigin.x) && 
									locX <=  (int)(tileX + testObject.objectOrigin.x + testObject.objectSize.x) && 
				 					locY >=  (int)(tileY + testObject.objectOrigin.y) && 
									locY <=  (int)(tileY + testObject.objectOrigin.y + testObject.objectSize.y);
				
				if (isPartOfTile) {
					return levelResult.level.GetLevelTileAtCoordinate(tileX, tileY);	
				}
			}
		}
		
		return null;
	}
}
