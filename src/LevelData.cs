using System;
using UnityEngine;

/// <summary>
///     Level data.
/// 	Stores the data for an entire level.
/// </summary>
[Serializable]
public class LevelData {
	public string levelName;
	public int levelWidth;
	public int levelHeight;
	
	public int[,] wallPieces;
	public int[,] corePieces;
	public int[,] floorTiles;
	public int[,] wallDecorations;
	public int[,] floorDecorations;
	
	/// <summary>
	///     Initializes a new instance of the <see cref="LevelData"/> class.
	/// </summary>
	/// <param name='name'>
	///     Level Name.
	/// </param>
	/// <param name='width'>
	///     Width of level in tiles.
	/// </param>
	/// <param name='height'>
	///     Height of level in tiles.
	/// </param>
	public LevelData( string name, int width, int height ) {
		this.levelName = name;
		this.levelWidth = width;
		this.levelHeight = height;
	
		// Definitions of array sizes.
		this.wallPieces = new int[width,height];
		this.corePieces = new int[width,height];
		this.floorTiles = new int[width,height];
		this.wallDecorations = new int[width,height];
		this.floorDecorations = new int[width,height];
	}
	
	/// <summary>
	///     Determines if a string is a valid level definition and loads the level.
	/// </summary>
	/// <returns>
	///     The loaded level.
	/// </returns>
	/// <param name='levelString'>
	///     Level string.
	/// </param>
	public static LevelData LoadLevel( string levelString ) {
		// Basic validity check
		if ( levelString == null || levelString.Length == 0 ) { return new LevelData( "New", 12, 12 ); }
		
		 // Split by evaluator and see if there are two objects from split
		string[] levelStringSplit = levelString.Split( ':' );
		if ( levelStringSplit.Length != 2 ) { return new LevelData( "New", 12, 12 ); }
		
		// First is header, second is the tile data.
		string levelHeader = levelStringSplit[0];
		string[] headerPieces = levelHeader.Split( ',' );
		string levelTileData = levelStringSplit[1];
		string[] tileDataPieces = levelTileData.Split( ';' );
		
		// Verify proper level version
		if ( headerPieces[0] != "v1" ) { return new LevelData( "New", 12, 12 ); }
		
		// Verify size of header (should have 4 objects.
		if ( headerPieces.Length != 4 ) { return new LevelData( "New", 12, 12 ); }
		
		// Create level data
		int width = int.Parse( headerPieces[2] );
		int height = int.Parse( headerPieces[3] );
		int size = width*height;
		
		// Verify size of tile data
		if ( tileDataPieces.Length != size ) { return new LevelData( "New", 12, 12 ); }
		
		// The level name must not contain ',' or ':', or the split no longer lines up.
		LevelData levelData = new LevelData( headerPieces[1], width, height );
		for ( int i = 0; i < height; ++i ) {
			for ( int j = 0; j < width; ++j ) {
				// The cells are stored row-major: cell (j, i) is at index i*width+j. For example,
				// in a 12-wide level, (2,1) is at index 14.
				string[] dataPieces = tileDataPieces[i*width + j].Split( ',' );
				if ( dataPieces.Length != 5 ) { return new LevelData( "New", 12, 12 ); }
		
				levelData.wallPieces[j,i]        = int.Parse( dataPieces[0] );
				levelData.corePieces[j,i]        = int.Parse( dataPieces[1] );
				levelData.floorTiles[j,i]        = int.Parse( dataPieces[2] );
				levelData.wallDecorations[j,i]   = int.Parse( dataPieces[3] );
				levelData.floorDecorations[j,i]  = int.Parse( dataPieces[4] );
			}
		}
		
		return levelData;
	}
	
	/// <summary>
	///     Writes the level state to a string,
	/// </summary>
	/// <returns>
	///     String representation of the level.
	/// </returns>
	public string WriteLevel() {
		string headerData = "v1," + levelName + "," + levelWidth + "," + levelHeight;
		
		// Repeated string joining makes the cost grow with the square of the cell count on large
		// levels.
		string tileData = string.Empty;
		for ( int i = 0; i < levelHeight; ++i ) {
			for ( int j = 0; j < levelWidth; ++j ) {
				if ( tileData.Length > 0 ) { tileData += ";"; }
				tileData += wallPieces[j,i].ToString();
				tileData += "," + corePieces[j,i].ToString();
				tileData += "," + floorTiles[j,i].ToString();
				tileData += "," + wallDecorations[j,i].ToString();
				tileData += "," + floorDecorations[j,i].ToString();
			}
		}
		
		return headerData + ":" + tileData;
	}
}
