/*
 * Holds the floor, wall, decoration and core objects of one tile along with its grid coordinates.
 */
using UnityEngine;

public class LevelTile : MonoBehaviour {
	public GameObject floorTile;
	public GameObject floorDecoration;
	public GameObject wallTile;
	public GameObject wallDecoration;
	public GameObject corePiece;
	
	public int tileCoordinateX;
	public int tileCoordinateY;
}
