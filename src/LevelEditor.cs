/*
 * Lets the user build a tile level with mouse and keyboard, playtest it with a spawned player, and
 * save or load levels as text files under the user's Documents folder. Update moves and clamps the
 * main camera. It turns left-button presses into place, remove or drag actions through the
 * currentOperation state, and tints a floating ghost copy blue or red depending on whether it fits
 * under the cursor. OnGUI draws the menu bar, the toolbox and the optional load and save panels
 * each frame, and these draw calls also rewrite the panel rectangles that Update uses to ignore
 * clicks over the UI. SetGhost destroys the old ghost before making a new one, and selection,
 * drags and mode changes all go through it.
 */
using UnityEngine;
using System;
using System.IO;

public class LevelEditor : MonoBehaviour {
	/// <summary>
	/// In Playtesting, Update returns at once and OnGUI draws only the menu bar.
	/// </summary>
	private enum EditorMode {
		Editing,
		Playtesting
	};

	/// <summary>
	/// PlaceObject starts on any left press outside a panel. It becomes DragObject once the cursor
	/// moves more than 5 pixels from a draggable object. On release the current operation is acted
	/// on and then reset to None.
	/// </summary>
	private enum Operation {
		None,
		PlaceObject,
		DragObject,
	};
	
	public Level level;
	public LevelLoader levelLoader;
	public Player playerPrefab;

	/// <summary>
	/// Null means the remove tool is active, so a release deletes the object under the cursor
	/// instead of placing one.
	/// </summary>
	private LevelObject selectedLevelObjectType;
	/// <summary>
	/// Set by StartDragOperation and cleared by StopCurrentDragOperation, so it is non-null only
	/// during a drag.
	/// </summary>
	private LevelObject draggedLevelObject;
	/// <summary>
	/// An instantiated copy parented to this editor, with its renderers hidden until Update finds
	/// the cursor over a valid tile.
	/// </summary>
	private LevelObject currentLevelObjectGhost;
	private Player player;

	/// <summary>
	/// Returned by GetTileCoordinateAtMousePosition when the ray misses the level plane; callers
	/// compare against it before asking the level whether the tile is valid.
	/// </summary>
	private Vector2 invalidTileCoordinates = new Vector2(-999, -999);
	
	private bool mouseDownInEditorArea = false;
	/// <summary>
	/// Serves both the 5 pixel drag threshold and the lookup of the tile the drag started from.
	/// </summary>
	private Vector3 mouseDownStartPosition;
	private Operation currentOperation = Operation.None;
	private EditorMode editorMode = EditorMode.Editing;

	/// <summary>
	/// Saved on entering a playtest and restored on leaving it.
	/// </summary>
	private Vector3 editorCameraPosition;
	private Quaternion editorCameraRotation;

	/// <summary>
	/// Screen width divided by the menu bar texture width, recomputed by each draw method; for
	/// example, a 960 pixel wide screen with a 1920 pixel texture gives 0.5, halving every scaled
	/// rectangle.
	/// </summary>
	public float scaleFactor;
	public Texture2D menuBar;
	public Texture2D titleBar;
	
	/// <summary>
	/// These starting values only matter until the first OnGUI, when DrawMenuBar and DrawToolBox
	/// replace them with the scaled rectangles that IsCursorOverPanel tests.
	/// </summary>
	private Rect topLeftPanelRect = new Rect(0, 100, 130, 45);
	private Rect rightPanelRect = new Rect(Screen.width - 130, 100, 130, Screen.height);
	
	public string levelName = "LEVELNAME";
	
	/// <summary>
	/// Each button array holds the normal image at index 0 and the pressed image at index 1, as
	/// DrawButton reads them.
	/// </summary>
	public Texture2D[] newLevel = new Texture2D[2];
	public Texture2D[] saveLevel = new Texture2D[2];
	public Texture2D[] loadLevel = new Texture2D[2];
	public Texture2D[] playLevel = new Texture2D[2];
	public Texture2D[] stopLevel = new Texture2D[2];
	public Texture2D[] exitEditor = new Texture2D[2];
	
	public Texture2D toolbox;
	public Texture2D[] closeLoadPanel = new Texture2D[2];
	public Texture2D[] trapIcons;
	public Texture2D[] removeTool = new Texture2D[2];
	public bool showLoadingPanel = false;
	
	private Vector2 scrollPosition = Vector2.zero;

	public bool showSavingPanel;
	/// <summary>
	/// Zero-sized until DrawSavingPanel first runs, so before that it blocks no clicks.
	/// </summary>
	private Rect savingPanelRect = new Rect(0,0,0,0);
	
	// Use this for initialization
	void Start () {
		// Sets up a 12 by 12 level before the first Update reads tile data.
		level.InitializeLevel(12, 12);
	}
	
	// Update is called once per frame
	void Update () {
		// None of the camera, placement or ghost handling below runs while playtesting.
		if (editorMode == EditorMode.Playtesting) {
			return;
		}
		float xSpeed = 0;
		float ySpeed = 0;
		float cameraMoveSpeed = 10;
		
		// Keyboard camera control
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
			// Speeds are in units per second and are multiplied by Time.deltaTime when applied;
			// opposite keys held together cancel to zero.
			xSpeed += cameraMoveSpeed;
		}
		if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
			xSpeed -= cameraMoveSpeed;
		}
		if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow)) {
			ySpeed += cameraMoveSpeed;
		}
		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow)) {
			ySpeed -= cameraMoveSpeed;
		}
		
		// Mouse camera control
		if (Input.GetMouseButton(1) || Input.GetMouseButton(2)) {
			// While the right or middle button is held, each unit of mouse axis movement pans at
			// twice the keyboard speed.
			xSpeed += Input.GetAxis("Mouse X") * cameraMoveSpeed * 2;
			ySpeed += -Input.GetAxis("Mouse Y") * cameraMoveSpeed * 2;
		}

		// Mouse scroll zoom
		float zoomSpeed = Input.GetAxis("Mouse ScrollWheel") * 10;

		// Camera movement
		Camera.main.transform.position += new Vector3(xSpeed * Time.deltaTime, ySpeed * Time.deltaTime, 0);
		// Zoom is not multiplied by deltaTime, so each scroll step moves the camera a fixed
		// distance along its forward axis.
		Camera.main.transform.position += Camera.main.transform.forward * zoomSpeed;
		
		Vector3 cameraPos = Camera.main.transform.position;
		// The clamp runs after both pan and zoom, so z always ends in 10 to 50; for example, a z
		// of 8 becomes 10.
		if (cameraPos.z<10) cameraPos.z = 10;
		if (cameraPos.z>50) cameraPos.z = 50;
		Camera.main.transform.position = cameraPos;

		// Tile coordinates, only valid if mouse is over the level area
		Vector2 cursorTileCoordinates = GetTileCoordinateAtMousePosition(Input.mousePosition);
		// A tile counts only if the ray hit the level plane and the level accepts the coordinates.
		bool validCursorTileCoordinates = cursorTileCoordinates != invalidTileCoordinates && level.ValidTileCoordinates(cursorTileCoordinates);

		// Is the mouse cursor over a panel?
		bool isCursorOverPanel = IsCursorOverPanel(Input.mousePosition);
		
		// Mouse interaction
		if (Input.GetMouseButtonDown(0)) {
			// MouseDown
			if (!isCursorOverPanel) {
				// Place an object
				mouseDownInEditorArea = true;
				// Placement waits for the release, so a press can still turn into a drag if the
				// mouse moves.
				mouseDownStartPosition = Input.mousePosition;
				currentOperation = Operation.PlaceObject;
			}
		}
		else if (Input.GetMouseButton(0)) {
			// MouseDrag
			if (currentOperation == Operation.PlaceObject && mouseDownInEditorArea) {
				// Checked every frame the button is held; once the operation becomes DragObject
				// this block no longer runs.
				if ((Input.mousePosition - mouseDownStartPosition).magnitude > 5) {
					// Begin dragging an object if that object can be moved

					Vector2 mouseDownStartTileCoordinates = GetTileCoordinateAtMousePosition(mouseDownStartPosition);
					// The drag source is the tile under the original press, not the tile under the
					// current cursor.
					if (mouseDownStartTileCoordinates != invalidTileCoordinates && level.ValidTileCoordinates(mouseDownStartTileCoordinates)) {
						LevelObject levelObject = level.GetLevelObjectAtTile(mouseDownStartTileCoordinates);
						bool startDrag = true;
						// On an empty tile no drag starts and the operation stays PlaceObject, so
						// the release still places at the release tile.
						if (levelObject != null) {
							// Additional check if this is a floor piece, can only start dragging if there is no floor
							// deco piece above (otherwise a floor piece would be left below a deco piece) and if the 
							// floor piece is not in the bottom row
							if (levelObject.levelObjectName == level.floorPrefab.levelObjectName) {
								if (level.ValidTileCoordinates((int) mouseDownStartTileCoordinates.x, (int) mouseDownStartTileCoordinates.y - 1)) {
									LevelObject levelObjectAbove = level.GetLevelObjectAtTile((int) mouseDownStartTileCoordinates.x, (int) mouseDownStartTileCoordinates.y - 1);
									if (levelObjectAbove != null && levelObjectAbove.placeFloorAbove) {
										startDrag = false;
									}
								}
								else {
									startDrag = false;
								}
							}
							if (startDrag) {
								currentOperation = Operation.DragObject;
								StartDragOperation(levelObject);
							}
						}
					}
				}
			}
		}
		else if (Input.GetMouseButtonUp(0)) {
			// MouseUp
			if (currentOperation == Operation.PlaceObject) {
				// Place a new object
				if (validCursorTileCoordinates) {
					// IsLevelObjectRemovable returns false for null, so using the remove tool on
					// an empty tile does nothing.
					if (selectedLevelObjectType == null) {
						// No object was selected, so delete the object under the cursor (if that object can be deleted)
						LevelObject currentLevelObject = level.GetLevelObjectAtTile(cursorTileCoordinates);
						if (IsLevelObjectRemovable(currentLevelObject)) {
							level.RemoveObjectAtTile(cursorTileCoordinates, false);
						}
					} else if (LevelObjectFitsAtTileCoordinates(selectedLevelObjectType, cursorTileCoordinates)) {
						// A level object is selected, place it at the cursor if it can be placed there
						if (selectedLevelObjectType.levelObjectName == "Trap floor") {
							// Trap floors cannot be placed at the bottom nor over a trap
							if (cursorTileCoordinates.y == 0) {
								// Early return also skips the ghost update for this frame, which
								// is harmless because it refreshes next frame; the press is reset
								// first, as on every release.
								mouseDownInEditorArea = false;
								currentOperation = Operation.None;
								return;
							}
							// The tile at y - 1 is checked against the trap names below; for
							// example, a trap floor at (3, 5) is refused when (3, 4) holds a
							// "Swinging axe".
							if (level.ValidTileCoordinates((int) cursorTileCoordinates.x, (int) cursorTileCoordinates.y - 1)) {
								LevelObject trapCheck = level.GetLevelObjectAtTile((int) cursorTileCoordinates.x, 
							                                                       (int) cursorTileCoordinates.y - 1);
								if (trapCheck != null) {
									switch (trapCheck.levelObjectName) {
									case "Crushing boulder":
									case "Spiked crusher":
									case "Swinging axe":
									case "Dropping ceiling":
									case "Floor Block":
										mouseDownInEditorArea = false;
										currentOperation = Operation.None;
										return;
									}
								}
							}
						}
						// Each placement gets a new instance of the selected prefab.
						level.PlaceObjectAtTile(cursorTileCoordinates, (Instantiate(selectedLevelObjectType.gameObject) as GameObject).GetComponent<LevelObject>(), true);
					}						
				}				
			}
			else if (currentOperation == Operation.DragObject) {
				// Complete dragging an object
				StopCurrentDragOperation(GetTileCoordinateAtMousePosition(mouseDownStartPosition), cursorTileCoordinates);
			}
			
			// Reset on every release, including one over a panel, so the next press always starts
			// fresh.
			mouseDownInEditorArea = false;
			currentOperation = Operation.None;
		}
		
		// Handle floating object to be placed at cursor
		if (currentLevelObjectGhost != null) {
			// The ghost is shown only when the cursor is off the panels and over a valid tile, and
			// hidden otherwise.
			if (!isCursorOverPanel && validCursorTileCoordinates) {
				// Ghost floating object that is always near the cursor and above the level and shows where the object
				// will be placed
				SetVisibility(currentLevelObjectGhost.gameObject, true);
				// Raised 0.1 along z past the object's own zOffset so it sits apart from any
				// object already at that tile.
				currentLevelObjectGhost.transform.position = level.transform.InverseTransformPoint(
					level.TileToWorldCoordinates(cursorTileCoordinates) + new Vector3(0,0,currentLevelObjectGhost.zOffset + 0.1f));
				// The fit test uses the dragged object first, then the selected type, then the
				// ghost itself. Testing the dragged object lets it overlap its own current tiles,
				// because the fit check lets an object share tiles with itself.
				if (LevelObjectFitsAtTileCoordinates(draggedLevelObject ?? selectedLevelObjectType ?? currentLevelObjectGhost, 
				                                     cursorTileCoordinates)) {
					// Mirrors the trap floor rule from placement but only tints. At y == 0 the
					// tile below is invalid, so the else branch turns the ghost red.
					if (currentLevelObjectGhost.levelObjectName == "Trap floor") {
						if (level.ValidTileCoordinates((int) cursorTileCoordinates.x, (int) cursorTileCoordinates.y - 1)) {
							LevelObject trapCheck = level.GetLevelObjectAtTile((int) cursorTileCoordinates.x, 
							                                                       (int) cursorTileCoordinates.y - 1);
							if (trapCheck != null) {
								switch (trapCheck.levelObjectName) {
								case "Crushing boulder":
								case "Spiked crusher":
								case "Swinging axe":
								case "Dropping ceiling":
								case "Floor Block":
									SetColor(currentLevelObjectGhost.gameObject, Color.red);
									// Returning ends Update here, which skips the blue tint below;
									// nothing else in Update follows.
									return;
								}
							}
							SetColor(currentLevelObjectGhost.gameObject, Color.blue);
						}
						else {
							SetColor(currentLevelObjectGhost.gameObject, Color.red);
						}
					}
					else {
						SetColor(currentLevelObjectGhost.gameObject, Color.blue);
					}
				}
				else {
					SetColor(currentLevelObjectGhost.gameObject, Color.red);
				}
			}
			else {
				SetVisibility(currentLevelObjectGhost.gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// The ghost becomes a copy of the dragged object; StopCurrentDragOperation restores the
	/// selected type's ghost.
	/// </summary>
	private void StartDragOperation(LevelObject levelObject) {
		draggedLevelObject = levelObject;
		SetGhost(levelObject);
	}
	
	/// <summary>
	/// Called with the press tile and the release tile. If the object doesn't fit, it stays where
	/// it was, but the drag still ends and the ghost reverts.
	/// </summary>
	private void StopCurrentDragOperation(Vector2 fromTileCoordinates, Vector2 toTileCoordinates) {
		if (draggedLevelObject == null) {
			return;
		}
		if (LevelObjectFitsAtTileCoordinates(draggedLevelObject, toTileCoordinates)) {
			// The move removes the object at its origin and places a new instance of it at the
			// target.
			level.RemoveObjectAtTile(fromTileCoordinates, false);
			level.PlaceObjectAtTile(toTileCoordinates, (Instantiate(draggedLevelObject.gameObject) as GameObject).GetComponent<LevelObject>(), true);
		}
		draggedLevelObject = null;
		SetGhost(selectedLevelObjectType);
	}
	
	private Vector2 GetTileCoordinateAtMousePosition(Vector3 mousePosition) {
		Ray ray = Camera.main.ScreenPointToRay(mousePosition);
		// The plane faces along the level's forward axis and passes through the level's position
		// shifted by -1 in z.
		Plane levelPlane = new Plane(level.transform.forward, level.transform.position - new Vector3(0, 0, 1));
		float distance;
		if (levelPlane.Raycast(ray, out distance)) {
			Vector3 planeCoordinate = ray.GetPoint(distance);
			Vector3 worldCoordinate = level.transform.TransformPoint(planeCoordinate);
			return level.WorldToTileCoordinates(worldCoordinate);
		}
		
		return invalidTileCoordinates;
	}
	
	private bool IsCursorOverPanel(Vector3 mousePosition) {
		// Input.mousePosition has its origin at the bottom left and GUI rectangles at the top
		// left, so y is flipped; for example, mouse y 1000 on a 1080 pixel screen becomes 80.
		Vector2 pos = new Vector2(mousePosition.x, Screen.height - mousePosition.y);
		Rect[] rectsToTest = new Rect[] {
			topLeftPanelRect, rightPanelRect, savingPanelRect
		};
		foreach (Rect rectToTest in rectsToTest) {
			if (rectToTest.Contains(pos)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Draws a label-less button whose background switches from textures[0] to textures[1] while
	/// pressed.
	/// </summary>
	private bool DrawButton(Rect rect, Texture2D[] textures) {
		GUIStyle style = new GUIStyle();
		style.normal.background     = textures[0]; 
		style.active.background     = textures[1];
		return GUI.Button(rect, string.Empty, style);
	}

	void DrawMenuBar(){
		scaleFactor = (float)Screen.width/menuBar.width;
		topLeftPanelRect = new Rect(0, 0, Screen.width, 140*scaleFactor);
		GUI.DrawTexture(topLeftPanelRect, menuBar);

		Rect newButtonRect = new Rect(50*scaleFactor, 30*scaleFactor, 184*scaleFactor, 70*scaleFactor);
		if (DrawButton(newButtonRect, newLevel)) {
			// Builds a new 12 by 12 level; levelName is left as it is.
			level.InitializeLevel(12, 12);
		}

		Rect saveButtonRect = new Rect(245*scaleFactor, 30*scaleFactor, 184*scaleFactor, 70*scaleFactor);
		if (DrawButton(saveButtonRect, saveLevel)) {
			showSavingPanel = true;
		}

		Rect loadButtonRect = new Rect(430*scaleFactor, 30*scaleFactor, 186*scaleFactor, 70*scaleFactor);
		if (DrawButton(loadButtonRect, loadLevel)) {
			showLoadingPanel = true;
		}

		// The title's x comes from a fraction of the screen width, while its y and size use
		// scaleFactor.
		Rect titleBarRect = new Rect(Screen.width*0.38020833f, 10*scaleFactor, titleBar.width*scaleFactor, titleBar.height*scaleFactor);
		GUI.DrawTexture(titleBarRect, titleBar);

		GUIStyle textStyle = new GUIStyle();
		textStyle.alignment = TextAnchor.UpperCenter;
		textStyle.fontSize = (int)(40*scaleFactor);
		textStyle.normal.textColor = Color.white;

		// Insets the text area within the title art; both text lines below share this rectangle.
		titleBarRect.x += 10; 
		titleBarRect.y += 5; 
		titleBarRect.width -= 20; 
		titleBarRect.height -= 15;
		
		// With a custom style, the text fields draw "Tower of" at the top and the level name at
		// the bottom; their return values are discarded, so nothing is edited here.
		GUI.TextField(titleBarRect, "Tower of", 30, textStyle);
		
		textStyle.alignment = TextAnchor.LowerCenter;
		textStyle.fontSize = (int)(50*scaleFactor);
		GUI.TextField(titleBarRect, levelName, 30, textStyle);

		Rect playButtonRect = new Rect(Screen.width*0.776041667f, 30*scaleFactor, 186*scaleFactor, 70*scaleFactor);
		// One button toggles the mode, and its textures swap between play and stop to match. OnGUI
		// draws the menu bar during playtests too, so stop stays reachable.
		if (DrawButton(playButtonRect, editorMode == EditorMode.Editing ? playLevel : stopLevel)) {
			if (editorMode == EditorMode.Editing) {
				StartPlaytesting();
			}
			else if (editorMode == EditorMode.Playtesting) {
				StopPlaytesting();
			}
		}
		
		Rect exitEditorRect = new Rect(Screen.width*0.879166667f, 30*scaleFactor, 186*scaleFactor, 70*scaleFactor);
		if (DrawButton(exitEditorRect, exitEditor)) {
			Application.LoadLevel("MainMenu");
		}
	}
	
	void DrawToolBox(){
		scaleFactor = (float)Screen.width/menuBar.width;
		// Anchored to the right edge, 200 scaled pixels down; IsCursorOverPanel tests this
		// rectangle.
		rightPanelRect = new Rect(Screen.width - toolbox.width * scaleFactor, 
		                          200*scaleFactor, 
		                          toolbox.width*scaleFactor, 
		                          toolbox.height*scaleFactor);
		// Inside the group, rectangles are relative to the panel's top left corner.
		GUI.BeginGroup(rightPanelRect);
		
		Rect backgroundRect = new Rect(0, 0, rightPanelRect.width, rightPanelRect.height);
		GUI.DrawTexture(backgroundRect, toolbox);

		Rect removeRect = new Rect(10, 24, 208*scaleFactor, 42*scaleFactor);

		if(DrawButton(removeRect, removeTool)){
			selectedLevelObjectType = null;
			SetGhost(null);
		}
		
		// y counts only drawn icons, so skipped entries leave no gaps, with three icons per row;
		// for example, the fifth drawn icon (y = 4) lands in column 1 of row 1.
		int y=0;
		for (int i = 0; i < levelLoader.levelObjects.Length; i++) {
			// This local named level hides the level field for the rest of the loop body.
			LevelObject level = levelLoader.levelObjects[i];
			if (level.icon.upImage==null) continue;

			Texture2D[] currentIcon = new Texture2D[2];
			currentIcon[0] = level.icon.upImage;
			currentIcon[1] = level.icon.downImage;

			int x = y%3;
			int row = y/3;

			Rect iconRect = new Rect(10 + (x*(currentIcon[0].width * scaleFactor) + x*10), 
			                         60 + (row*(currentIcon[0].height * scaleFactor) + row*10), 
			                         (currentIcon[0].width * scaleFactor), 
			                         (currentIcon[0].height * scaleFactor));

			if(DrawButton(iconRect, currentIcon)){
				SelectLevelObject(levelLoader.levelObjects[i]);
			}
			y++;
		}


		GUI.EndGroup();
	}


	void DrawLoadingPanel(){
		scaleFactor = (float)Screen.width/menuBar.width;
		// Centred horizontally and drawn with the toolbox texture as its background.
		Rect backRect = new Rect((Screen.width - toolbox.width* scaleFactor)/2, 200*scaleFactor, toolbox.width*scaleFactor, toolbox.height*scaleFactor);

		GUI.BeginGroup(backRect);
		
		Rect backgroundRect = new Rect(0, 0, backRect.width, backRect.height);
		GUI.DrawTexture(backgroundRect, toolbox);

		Rect closeLoadRect = new Rect(backRect.width - closeLoadPanel[0].width*scaleFactor - 10, 20, 
		                              closeLoadPanel[0].width*scaleFactor, closeLoadPanel[0].height*scaleFactor);
		if(DrawButton(closeLoadRect, closeLoadPanel)){
			showLoadingPanel = false;
		}

		Rect scrollTotalRect = new Rect(10, 60, backRect.width-20, backRect.height-80);

		// If listing the folder throws, for example when it does not exist yet, the scroll view
		// never begins, so EndScrollView must be skipped to keep GUI begin and end calls paired.
		bool scrollViewBegun = false;

		try{ 
			string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			string path = dataPath + "/TowerMaster/Maps/";

			DirectoryInfo dir = new DirectoryInfo(path);
			FileInfo []fileInfo = dir.GetFiles("*.txt");
			int i=0;

			// The scrollable content is 25 pixels tall per file, matching the button spacing
			// below.
			Rect scrollRect = new Rect(0,0, backRect.width-20, fileInfo.Length*25);

			scrollPosition = GUI.BeginScrollView(scrollTotalRect,scrollPosition, scrollRect);
			scrollViewBegun = true;
			foreach(FileInfo finfo in fileInfo){
				// Strips the four-character ".txt" extension; for example, "Tower1.txt" is shown
				// as "Tower1".
				string filename = finfo.Name.Substring(0, finfo.Name.Length-4);

				Rect fileRect = new Rect(0, 0 + i*25, backRect.width-40, 20);
				if(GUI.Button(fileRect, filename)){
					string pathFile = path + finfo.Name;
					string text = File.ReadAllText(pathFile);
					levelName=filename;
					levelLoader.Load(text);
					showLoadingPanel = false;
					// Clearing input for the frame keeps this click from also reaching Update's
					// placement, because the loading panel's rectangle is not among those
					// IsCursorOverPanel tests.
					Input.ResetInputAxes();
				}

				i++;
			}
		}catch{}
		
		if(scrollViewBegun){
			GUI.EndScrollView();	
		}
		GUI.EndGroup();
	}

	void DrawSavingPanel()
	{
		// Centred on screen and stored in the field so that Update ignores clicks over the panel.
		savingPanelRect = new Rect((Screen.width - 400) / 2f, (Screen.height - 100) / 2f, 400, 80);
		GUI.BeginGroup(savingPanelRect);
		GUI.Box(new Rect(0, 0, 400, 80), string.Empty);
		GUI.Label(new Rect(10, 10, 70, 20), "Level name:");
		levelName = GUI.TextField(new Rect(90, 10, 300, 20), levelName);
		if (GUI.Button(new Rect(10, 40, 100, 30), "Save")) {
			// Both save buttons write to the same file name and differ only in the flag passed to
			// Save.
			string text = levelLoader.Save(false);
			string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			folderpath = folderpath + "/TowerMaster/Maps/";
			string pathFile = folderpath + levelName + ".txt";
			
			// CreateDirectory creates any missing folders and does nothing if they exist;
			// WriteAllText replaces an existing file of the same name.
			Directory.CreateDirectory(folderpath);
			File.WriteAllText(pathFile, text);
			
			showSavingPanel = false;
		}
		if (GUI.Button(new Rect(120, 40, 100, 30), "Save Alt")) {
			string text = levelLoader.Save(true);
			string folderpath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			folderpath = folderpath + "/TowerMaster/Maps/";
			string pathFile = folderpath + levelName + ".txt";
			
			Directory.CreateDirectory(folderpath);
			File.WriteAllText(pathFile, text);
			
			showSavingPanel = false;
		}
		if (GUI.Button(new Rect(290, 40, 100, 30), "Close")) {
			showSavingPanel = false;
		}
		GUI.EndGroup();
	}
	
	void OnGUI(){
		DrawMenuBar();
		// The menu bar is drawn in both modes; the toolbox and panels appear only while editing.
		if (editorMode != EditorMode.Playtesting) {
			DrawToolBox();
			if(showLoadingPanel) DrawLoadingPanel();
			if(showSavingPanel) DrawSavingPanel();
		}
	}
	
	/// <summary>
	/// The guard makes a repeated call do nothing, so the camera pose saved below is not
	/// overwritten with the playtest view.
	/// </summary>
	void StartPlaytesting() {
		if (editorMode == EditorMode.Playtesting) {
			return;
		}
		editorMode = EditorMode.Playtesting;
		editorCameraPosition = Camera.main.transform.position;
		editorCameraRotation = Camera.main.transform.rotation;
		showLoadingPanel = false;
		
		// The player brings its own audio listener. Because there can only be one audio listener per scene,
		// the editor's audio listener is removed while playtesting.
		Destroy(gameObject.GetComponent<AudioListener>());

		// StopPlaytesting destroys and clears the player, so a new one is usually made here; an
		// existing one is reused.
		if (player == null) {
			player = (Instantiate(playerPrefab.gameObject) as GameObject).GetComponent<Player>();
        }
		// The player starts at the level's start area spawn point each time a playtest begins.
		player.transform.position = level.startArea.spawnLocation.position;
		player.transform.rotation = level.startArea.spawnLocation.rotation;

		level.ResetAnimState();
		// Removes the ghost so it is not shown during the playtest.
		SetGhost(null);
	}
	
	void StopPlaytesting() {
		if (editorMode != EditorMode.Playtesting) {
			return;
		}
		editorMode = EditorMode.Editing;
		
		// Return the main camera to its editor position
		Camera.main.transform.position = editorCameraPosition;
		Camera.main.transform.rotation = editorCameraRotation;
		
		// Remove the player and give the editor its audio listener back
		if (player != null) {
			Destroy(player.gameObject);
		}
		// Restores the AudioListener destroyed in StartPlaytesting.
		gameObject.AddComponent<AudioListener>();
		player = null;
		
		// Restore the ghost of the selected object
		if (selectedLevelObjectType != null) {
			SetGhost(selectedLevelObjectType);
		}
	}

	
	/*
	 * Logic things
	 */
	
	bool LevelObjectFitsAtTileCoordinates(LevelObject levelObject, Vector2 tileCoordinates) {
		// Both loop bounds are inclusive, so a size of 0 tests one tile. For example, at tile (4,
		// 4) with origin (0, 0) and size (1, 1), x and y each run 4 to 5, testing four tiles.
		for (int x = (int) (tileCoordinates.x + levelObject.objectOrigin.x); 
		     x <= (int) (tileCoordinates.x + levelObject.objectOrigin.x + levelObject.objectSize.x); 
		     x++) {
			for (int y = (int) (tileCoordinates.y + levelObject.objectOrigin.y); 
			     y <= (int) (tileCoordinates.y + levelObject.objectOrigin.y + levelObject.objectSize.y); 
			     y++) {
				// Any tile outside the grid rejects the whole object.
				if (x < 0 || x >= level.levelWidth || y < 0 || y >= level.levelHeight) {
					return false;
				}
				LevelObject currentLevelObject = level.GetLevelObjectAtTile(x, y);
				if (currentLevelObject != null) {
					// Overlapping another object of the same name counts as a clash, so the same
					// type can't be stacked on itself.
					if (currentLevelObject != levelObject && levelObject.levelObjectName == currentLevelObject.levelObjectName) {
						return false;
					}
					// Removable occupants don't block, and non-removable ones block unless they
					// are the object itself; that exception lets a dragged object fit over its old
					// position.
					if (currentLevelObject.isRemovable) {
						continue;
					}
					
					if (currentLevelObject != levelObject) {
						return false;
					}
				}
			}
		}
		return true;
	}
	
	bool IsLevelObjectRemovable(LevelObject levelObject) {
		if (levelObject == null) {
			return false;
		}
		// Because && binds tighter than ||, a "Floor Plateau" is protected only in row 0, while
		// start and finish areas are protected in every row.
		return !(levelObject is StartArea || levelObject is FinishArea || levelObject.levelObjectName == "Floor Plateau" && levelObject.tileCoordinateY == 0);
	}
	
	void SetVisibility(GameObject gameObject, bool visible) {
		// Covers every child renderer so multi-part objects hide and show together.
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
			renderer.enabled = visible;
		}
	}
	
	void SetColor(GameObject gameObject, Color color) {
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>()) {
			// Reading renderer.material gives each renderer its own material instance, so tinting
			// the ghost leaves the shared prefab material unchanged.
			renderer.material.color = color;
		}
	}
	
	void SelectLevelObject(LevelObject levelObject) {
		selectedLevelObjectType = levelObject;
		SetGhost(selectedLevelObjectType);
	}
	
	/// <summary>
	/// Passing null only removes the current ghost.
	/// </summary>
	void SetGhost(LevelObject levelObject) {
		if (currentLevelObjectGhost!=null) {
			Destroy(currentLevelObjectGhost.gameObject);
			currentLevelObjectGhost = null;
		}
		if (levelObject!=null) {
			currentLevelObjectGhost = (Instantiate(levelObject.gameObject) as GameObject).GetComponent<LevelObject>();
			// Hidden right after creation; Update shows and positions it once the cursor is over a
			// valid tile.
			currentLevelObjectGhost.transform.parent = transform;
			currentLevelObjectGhost.transform.position = new Vector3(0,0,currentLevelObjectGhost.zOffset);
			SetVisibility(currentLevelObjectGhost.gameObject, false);
		}
	}
}
