/*
 * Reads mouse and keyboard every frame to drive the game camera, hero selection, movement orders,
 * object highlighting and the game panel's windows. Update waits until loading is over and
 * InputEnable has succeeded once. It then calls the handlers in a fixed order, so hits found under
 * the mouse, the click position and the "a hero was clicked" flag are ready before later handlers
 * read them. Much of the state is static (highlighted object, camera regime, key map, hero list),
 * so static helpers such as CharacterSelected and SetCameraOnWorldPos can be called from other
 * classes. Camera motion is built as one delta per frame and handed to the current ICameraRegime
 * strategy. Screen and viewport points become world points by raycasting onto the ground plane at
 * y = 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UniLinq;
using Balance;

public class InputController : SingletonComponent<InputController> {
    /// <summary>
    /// Set by the log and chat UI; while either is true MouseScrolled ignores the wheel, and
    /// GamePanelInput clears cursorOnGameLog before toggling the log.
    /// </summary>
    public static bool cursorOnGameLog = false, cursorOnGameChat = false;
    private const float onePointDistance = 0.05f; //Максимальное расстояние от точки, для того чтобы считать, что юнит прибыл в заданную позицию по условию круга. За единицу берется сторона одной M2-ячейки, т.е. d = 1.

    [Tooltip("Чувствительность камеры")]
    [SerializeField]
    private float sensitivity;

    /// <summary>
    /// Width of the edge-scroll band as a viewport fraction. The horizontal part is divided by
    /// ResolutionRatio so both bands come out close in pixels: 0.05 with a 16:9 ratio gives 0.028
    /// of the width but 0.05 of the height.
    /// </summary>
    [Range(0.0f, 0.5f)]
    [SerializeField]
    private float distFromEdgeOfScreen;

    /// <summary>
    /// Inset of the inner rectangle used by CalculateCursorClampPos. Its corners are the centres of
    /// the rounded corner zones, and the gap between it and the edge band sets the corner radii.
    /// </summary>
    [Range(0.0f, 0.5f)]
    [SerializeField]
    [Tooltip("Должно быть обязательно больше чем distFromEdgeOfScreen.")]
    private float distFromPointToTurnArrow;

    /// <summary>
    /// Offsets from the viewport centre (0.5) within which WindowCameraRegime keeps the current
    /// hero; for example min (-0.2, -0.2) and max (0.2, 0.2) keep the hero between 0.3 and 0.7 of
    /// the screen on both axes.
    /// </summary>
    [SerializeField]
    public Vector2 cameraWindowMin, cameraWindowMax;

    /// <summary>
    /// When non-zero, InputEnable shifts CameraStartPos by the ground offset from the screen centre
    /// to this point.
    /// </summary>
    [SerializeField]
    private Vector3 worldCenterPos;

    [Tooltip("Скорость движения камеры клавишами по горизонтали")]
    [SerializeField]
    private float cameraControlHorizontalSpeed = 1.0f;

    [Tooltip("Скорость движения камеры клавишами по вертикали")]
    [SerializeField]
    private float cameraControlVerticalSpeed = 1.0f;

    [SerializeField]
    private float cameraOvertakeSpeed;

    /// <summary>
    /// Compared with a squared pixel distance, so a value of 25 lets the mouse move about 5 pixels
    /// between press and release and still count as a click.
    /// </summary>
    [SerializeField]
    private float isClickedOnSamePosDistance;

    [SerializeField]
    private Light directionalLight;

    /// <summary>
    /// Added or subtracted on every frame that Shift+N or Shift+M is held.
    /// </summary>
    [SerializeField]
    private float intensityChangeValue;

    /// <summary>
    /// Seconds one rotation step takes; RotateAround advances its 0..1 progress by unscaled delta
    /// time divided by this value.
    /// </summary>
    [SerializeField]
    private float cameraRotationTime = 1.0f;

    /// <summary>
    /// The four brightness bounds are interpolated by PlayerProfile.Brightness on every Update;
    /// with the defaults a brightness of 0.5 gives ambient 1.575.
    /// </summary>
    [SerializeField]
    private float brightnessAmbientMin = 0.9f;

    [SerializeField]
    private float brightnessAmbientMax = 2.25f;

    [SerializeField]
    private float brightnessDirectionalMin = 0.22f;

    [SerializeField]
    private float brightnessDirectionalMax = 0.37f;

    /// <summary>
    /// If set, moved to the mouse's ground point every frame by SeeThrough.
    /// </summary>
    [SerializeField]
    private GameObject mouseSeeThroughObject;

    /// <summary>
    /// Flips the sign of the 90 degree steps that the rotate keys start.
    /// </summary>
    [SerializeField]
    private bool cameraRotationInverted;

    [SerializeField]
    private EasingFunctions.Easing cameraEasingFunction;

    /// <summary>
    /// Copied into the static WorldLayers in AwakeSingleton so the static MouseWorldPosByObjects
    /// can use it.
    /// </summary>
    [Tooltip("Маска объектов, по которым происходит слежение за фонариком.")]
    [SerializeField]
    private LayerMask worldLayers;

    public static LayerMask WorldLayers { get; private set; }

    /// <summary>
    /// UI graphics registered from outside; while the mouse is over an active one, edge scrolling
    /// is zeroed. Destroyed entries are pruned lazily in IsMouseOnGraphicToHideArrow.
    /// </summary>
    private static List<UnityEngine.UI.Graphic> graphicsToHideArrow = new List<UnityEngine.UI.Graphic>();

    public static List<UnityEngine.UI.Graphic> GraphicsToHideArrow
    {
        get { return graphicsToHideArrow; }
    }

    /// <summary>
    /// Written by CameraMove when not dragging: the mouse position clamped to the edge band, with
    /// rounded corners.
    /// </summary>
    public static Vector3 MouseScreenClampPos { get; private set; }

    /// <summary>
    /// Writing this also writes the static IsManualControl, so the two flags hold the same value.
    /// </summary>
    private bool IsManualRegime
    {
        get { return isManualRegime; }
        set
        {
            isManualRegime = value;
            IsManualControl = value;
        }
    }

    public static Vector3 MouseScreenPos { get { return Input.mousePosition; } }

    /// <summary>
    /// Intersects the mouse ray with the ground plane; the point is taken at whatever distance
    /// Plane.Raycast reports.
    /// </summary>
    public static Vector3 MouseWorldPos
    {
        get
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            float distance;
            groundPlane.Raycast(ray, out distance);
            return ray.GetPoint(distance);
        }
    }

    /// <summary>
    /// Starts from the ground point under the mouse. Among hits on WorldLayers that carry an
    /// active, non-character ObjectHighlight, it keeps the one whose collider bounds centre lies
    /// nearest the ray and returns that centre flattened to y = 0. With no such hit, the plain
    /// ground point is returned.
    /// </summary>
    public static Vector3 MouseWorldPosByObjects 
    {
        get 
        {
           
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            Vector3 pos = MouseWorldPos;

            RaycastHit[] hits = Physics.RaycastAll(ray, 10000, (int) WorldLayers);
            // -1 marks "no candidate yet", so the first valid hit is always taken.
            float dist = -1;
            foreach (var hit in hits)
            {
                var objHighlight = hit.transform.gameObject.GetComponent<ObjectHighlight>();

                if (objHighlight == null)
                {
                    continue;
                }

                if (!objHighlight.isActiveAndEnabled)
                {
                    continue;
                }

                if (objHighlight is CharacterHighlight)
                {
                    continue;
                }

                float newDist = hit.collider.bounds.center.Distance(ray);
                if (dist < 0 || dist > newDist)
                {
                    dist = newDist;
                    pos = hit.collider.bounds.center;
                }
            }

            pos.y = 0;
            return pos;
        }
	}

    /// <summary>
    /// Every camera move through ShiftCamera, SetCameraOnWorldPos, the regimes and the bone focus
    /// passes through this setter, so LockCameraMove freezes all of them; a refused move only logs
    /// a warning.
    /// </summary>
    public static Vector3 CameraPos
    {
        set
        {
            if (LockCameraMove)
            {
                LogModule<LogModuleConfigs.Global>.w("Camera Move is Locked");
                return;
            }
            Camera.main.transform.position = value;
        }

        get { return Camera.main.transform.position; }
    }

    /// <summary>
    /// Width over height of the CanvasScaler reference resolution. AwakeSingleton sets it once,
    /// only while it is still zero, because it is static and outlives the scene.
    /// </summary>
    public static float ResolutionRatio { get; private set; }

    public static Vector3 CameraStartPos { get; private set; }

    public bool IsCameraOnSamePos
    {
        // Compares the current mouse pixel position with the one stored on the last press; a small
        // squared distance means press and release were a click rather than a drag.
        get { return (clickedMousePos - Input.mousePosition).sqrMagnitude < isClickedOnSamePosDistance; }
    }

    public static List<GameObject> ObjectsUnderMouse { get; private set; }

    public static RaycastHit[] HitsUnderMouse { get; private set; }

    /// <summary>
    /// The setter switches the highlight off on the old object and on for the new one. Assigning
    /// the same object would turn it off and on again, so GetObjectsUnderMouse assigns only when
    /// the object changes.
    /// </summary>
    public static ObjectHighlight HighlightedObject 
	{
       get {return highlightedObject;}
       set {
			if (highlightedObject != null)
            {
	        	highlightedObject.HightLightOff();
            }
		 	highlightedObject = value;
			if (highlightedObject != null)
            {
                highlightedObject.HightLightOn();    
            }
		}
    }
    
    public static bool IsInventoryOpen { get { return SceneObj<GamePanel>.SceneInstance.CurrentWindow != null; } }

    public static bool IsMouseOnUI { get { return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(); } }

    /// <summary>
    /// The game counts as stopped when there is no game, it is paused, or any panel window is open.
    /// </summary>
    public static bool IsGameStopped { get { return R.game == null || GamePanel.IsGamePaused || IsInventoryOpen; } }

    public static bool IsMouseOutOfGame { get { return IsMouseOnUI || IsGameStopped || IsInventoryOpen; } }

    /// <summary>
    /// Set when a mouse press starts over UI and cleared once no button is held or the camera
    /// scrolls. While it is set, holding the button does not pan the camera.
    /// </summary>
    public bool IsMouseClickedUIStatic;

    public void NotifyCameraScrolled()
    {
        IsMouseClickedUIStatic = false;
    }

    /// <summary>
    /// Walks backwards so RemoveAt on a destroyed entry does not skip the next one. Each screen
    /// rect is the local rect scaled by localScale.x on both axes and moved to the transform
    /// position.
    /// </summary>
    private bool IsMouseOnGraphicToHideArrow
    {
        get
        {
            for (int i = graphicsToHideArrow.Count - 1; i >= 0; i--)
            {
                UnityEngine.UI.Graphic graphic = graphicsToHideArrow[i];
                if (graphic == null)
                {
                    graphicsToHideArrow.RemoveAt(i);
                    continue;
                }
                if (!graphic.IsActive())
                {
                    continue;
                }
                Rect rect = new Rect(graphic.rectTransform.rect);
                rect.size *= graphic.transform.localScale.x;
                rect.position += (Vector2) graphic.rectTransform.position;
                if (rect.Contains(Input.mousePosition))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Checks SceneInstanceSilent first, so a scene without a CharacterMoveController yields null.
    /// </summary>
    public static Hero CurrentCharacter { get { return SceneObj<CharacterMoveController>.SceneInstanceSilent == null ? null : SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter; } }
    public static bool IsCameraManualControl { get { return IsManualControl; } }
    /// <summary>
    /// Accepts any world point whose viewport coordinates fall within 0..1 inclusive on both axes.
    /// </summary>
    public static bool IsOnScreen(Vector3 worldPos)
    {
        Vector3 screenPos = Camera.main.WorldToViewportPoint(worldPos);
        return screenPos.x >= 0 && screenPos.x <= 1 && screenPos.y >= 0 && screenPos.y <= 1;
    }

    /// <summary>
    /// Ground point under the viewport centre; it is the pivot for rotation and the reference point
    /// for every camera shift.
    /// </summary>
    public static Vector3 ScreenCenterWorldPos
    {
        get
        {
            Ray screenCenterRay = Camera.main.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
            float distance;
            groundPlane.Raycast(screenCenterRay, out distance);
            return screenCenterRay.GetPoint(distance);
        }
    }

    /// <summary>
    /// Returns Vector3.zero, after logging an error, when no main camera exists.
    /// </summary>
    public static Vector3 ViewportToWorld(Vector3 viewport)
    {
        if(Camera.main == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Something goes wrong. There is no Main camera. May be called from OnDisable/OnDestoy, when camera was destroyed");
            return Vector3.zero;
        }

        Ray screenCenterRay = Camera.main.ViewportPointToRay(viewport);
        float distance;
        groundPlane.Raycast(screenCenterRay, out distance);
        return screenCenterRay.GetPoint(distance);
    }

    public static event Action OnCameraSet;
    public static event Action<float> OnCameraRotate;
    public static event Action<float> OnCameraScroll;
    public static event Action<Vector3, bool> OnCharacterManualControl;
    public static event Action<bool> OnSwitchManualControl;
    public static event Action OnDoubleClick;
    public static event Action OnMouseClicked;
    public static event Action OnInputEnabled;
    public static event Action<Vector3> OnMouseNearEdge;

    public static List<Hero> CharacterButtons { get { return characterButtons; } }

    /// <summary>
    /// Reuses the first null slot before appending, so heroes keep the positions that map them to
    /// the Hero1..HeroN keys; for example [A, null, C] plus D gives [A, D, C].
    /// </summary>
    public static void AddCharacterButton(Hero character)
    {
        int index = characterButtons.FindIndex(ch => ch == null);

        if(index >= 0)
        {
            characterButtons[index] = character;
        }
        else
        {
            characterButtons.Add(character);
        }
    }


    public static void RemoveCharacterButton(Hero character)
    {
    }

    /// <summary>
    /// Picks the first listed hero that is not current and can be selected; with none, Find yields
    /// null and the overload returns false.
    /// </summary>
    public static void CharacterSelected()
    {
        var hero = characterButtons.Find(hero2 => hero2 != SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter && hero2.CanSelect);
        CharacterSelected(hero);
    }

    /// <summary>
    /// While true, CameraMove keeps the current regime even when there is movement input.
    /// </summary>
    public static bool IsManualControl
    {
        set
        {
            isManualControl = value;
        }
        get { return isManualControl; }
    }

    /// <summary>
    /// Returns true only when the selection really changed. Selecting the current hero, or any hero
    /// in multiplayer once one is selected, only centres the camera. After a change, the old hero's
    /// effects are switched off, the regime selects the new hero, its effects are switched on, the
    /// camera goes back to the window regime and a 5-frame cooldown starts.
    /// </summary>
    public static bool CharacterSelected(Hero character, bool withSound = true, bool characterWasAlreadySelected = false)
    {
        // Passing withSound false skips the CanSelect check; InputEnable relies on this to force
        // the first selection.
        if (character == null || (!character.CanSelect && withSound != false))
        {
			return false;
		}

        if (character == CurrentCharacter && CurrentCharacter != null)
        {
            CenterCameraOnCharacter(character);
			return false;
        }

        if (R.game.IsMultiPlayer && CurrentCharacter != null && character != null)
        {
            CenterCameraOnCharacter(character);
            return false;
        }

        // Update counts the cooldown down, so for 5 frames after a change further selections are
        // refused, for example a hotkey and a click arriving together.
        if (framesToSelectAbility > 0)
        {
            return false;
        }

        if (CurrentCharacter != null)
        {
            CurrentCharacter.Entity.SetEffectsEnabled(false);
        }

        R.game.regime.SelectCharacter(character, withSound);

        if (CurrentCharacter != null)
        {
            CurrentCharacter.Entity.SetEffectsEnabled(true, characterWasAlreadySelected);
        }

        cameraRegime = cameraRegimes[typeof (WindowCameraRegime)];
        needToCenterCamera = false;
        framesToSelectAbility = 5;

        return true;
    }

    /// <summary>
    /// In single player it marks the hero as double-clicked. The mark lasts until the next
    /// CameraMove, which clears it whenever the window regime is active.
    /// </summary>
    public static void CenterCameraOnCharacter(Character character)
    {
        if(R.game && !R.game.IsMultiPlayer) isCharacterDoubleClicked = true;

        cameraRegime = cameraRegimes[typeof (WindowCameraRegime)];

        SetCameraOnWorldPos(character.transform.position);
    }

    /// <summary>
    /// Moves the camera horizontally by the ground offset from the screen centre to the target.
    /// With insideZone the move goes through ShiftCamera and is kept inside the zone.
    /// </summary>
    public static void SetCameraOnWorldPos(Vector3 worldPos, bool insideZone = false)
    {
        Vector3 delta = worldPos - ScreenCenterWorldPos;
        delta.y = 0;

        if (insideZone)
        {

            ShiftCamera(delta);
        }
        else
        {
            CameraPos += delta;
        }
    }

    /// <summary>
    /// Converts the wanted screen-centre point to grid cells, clamps it to the bounds of the
    /// current zone's border and converts it back. For example, with cell size 2 a target x of 30
    /// is 15 cells; if xMax is 12 it becomes 12 cells, or x = 24, and the camera moves only far
    /// enough for the centre to reach 24.
    /// </summary>
    public static void ShiftCamera(Vector3 delta)
    {

        Vector3 worldPos = ScreenCenterWorldPos + delta;
        Vector2 dst = new Vector2(worldPos.x, worldPos.z) / B.ABC.GridCellSize;
        var zone = R.game.world.CurrentZone;

        {
            var shape = zone.Shape.shape;
            var area = shape.border;
            var rect = area.GetBounds(0);
            dst.x = Mathf.Clamp(dst.x, rect.xMin, rect.xMax);
            dst.y = Mathf.Clamp(dst.y, rect.yMin, rect.yMax);
        }

        // The rebuilt point has y = 0 and the screen centre lies on the ground plane, so the move
        // stays horizontal.
        delta = new Vector3(dst.x, 0, dst.y) * B.ABC.GridCellSize - ScreenCenterWorldPos;

        CameraPos += delta;
    }

    //--------------------------------------------------

    void OnLevelWasLoaded(int level) {
        if(level == 0) {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// The regimes get a reference to this instance so the window regime can read the inspector
    /// limits. The static hero list is cleared because it survives scene loads, and the highlight
    /// is reset for the same reason.
    /// </summary>
    protected override void AwakeSingleton()
    {
        if (ResolutionRatio == 0)
        {
            var canvasScaler = UnityEngine.Object.FindObjectOfType<CanvasScaler>();

            var referenceResolution = canvasScaler.referenceResolution;
            ResolutionRatio = referenceResolution.x / referenceResolution.y;
        }

        cameraRegimes = new Dictionary<Type, ICameraRegime>();
        cameraRegimes[typeof(WindowCameraRegime)] = new WindowCameraRegime(this);
        cameraRegimes[typeof(CenterCameraRegime)] = new CenterCameraRegime();

        Cursor.lockState = CursorLockMode.Confined;

        WorldLayers = worldLayers;
        characterButtons.Clear();

        HighlightedObject = null;
    }

    private static bool isCharacterDoubleClicked;

    /// <summary>
    /// The order of the handler calls matters. GetObjectsUnderMouse runs before ObjectClicked so
    /// clicks see this frame's hits. ObjectClicked sets characterClicked before CharacterControl
    /// reads it, so clicking a hero selects it instead of sending the current hero there.
    /// CharacterControl stores clickPos before CameraMove pans from it. Locked keys stop camera
    /// motion and hotkeys but not the mouse handlers above them.
    /// </summary>
    private void Update()
    {
        RenderSettings.ambientIntensity = Mathf.Lerp(brightnessAmbientMin, brightnessAmbientMax, PlayerProfile.Brightness);
        directionalLight.intensity = Mathf.Lerp(brightnessDirectionalMin, brightnessDirectionalMax, PlayerProfile.Brightness);

        if (framesToSelectAbility > 0)
        {
            framesToSelectAbility--;
        }

        // Confinement is set again every frame so the cursor stays inside the window.
        Cursor.lockState = CursorLockMode.Confined;

        // Resetting isGameLoaded here makes InputEnable run again after the next load.
        if(LoadingScreen.IsLoading || !R.game)
        {
            isGameLoaded = false;

	        if(B.worldGeneration.Editor.logCharacterMoving)
	        {
	             LogModule<LogModuleConfigs.Global>.i("Character can't be moved because of LoadingScreen.IsLoading || !R.game");
	        }

            return;
        }

        if(!isGameLoaded)
        {
            // InputEnable is retried each frame until it finds a hero and returns true.
            isGameLoaded = InputEnable();
	        if(B.worldGeneration.Editor.logCharacterMoving)
	        {
	            LogModule<LogModuleConfigs.Global>.i("Character can't be moved because of !isGameLoaded && !Input.anyKey");
	        }
            return;
        }

        MouseScrolled();
        GetObjectsUnderMouse();
        ObjectClicked();
        CheckDoubleClick();
        CharacterControl();
        MouseClicked();
        SetLightIntensity();
        SeeThrough();
        EscHandle();        
        ChatHanlde();
        MouseDragHandle();

        if(SceneObj<GamePanel>.SceneInstance.LockedKeys)
        {
            return;
        }

        CenterCameraOnCharacter();
        CameraMove();
        
        if(!R.game.IsMultiPlayer)
            CharButtonClicked();

        GamePanelInput();
    }

	/// <summary>
	/// Escape always counts, the Menu binding only while chat is not typing. The Blocker object
	/// found here is the one the UI Dropdown creates while its list is open, so canShowMenu really
	/// records that a list is open. In that case all dropdowns are closed and neither the menu nor
	/// the back action runs. Otherwise the in-game menu is shown when no window is open or the menu
	/// itself is showing, and any other window gets its back action.
	/// </summary>
	void EscHandle() {

        bool canShowMenu = false;

        if (Input.GetKeyDown(KeyCode.Escape) || (GetKeyDown(PlayerProfile.Keys.Menu) && !WorldChat.typing))
        {
		    canShowMenu = GameObject.Find("Blocker");
		    if(canShowMenu) {
				Dropdown[] dropdowns = FindObjectsOfType<Dropdown>();
                dropdowns.ForEach(dd => dd.Hide());
            }
        }

        bool isAnyWindowShown = SceneObj<GamePanel>.SceneInstance.CurrentWindow != null;

        if (Input.GetKeyDown(KeyCode.Escape) || (GetKeyDown(PlayerProfile.Keys.Menu) && !WorldChat.typing))
        {
            if ((!isAnyWindowShown || SceneObj<GamePanel>.SceneInstance.IsInGameMenuShown()) && !canShowMenu)
            {
                SceneObj<GamePanel>.SceneInstance.ShowInGameMenu();
            }
            else
            {
                if (isAnyWindowShown)
                {
                    SceneObj<GamePanel>.SceneInstance.CurrentWindow.OnBackButton();
                }
            }
        }
    }

    private void ChatHanlde() {
		if (GetKeyDown(PlayerProfile.Keys.Chat))
        {
			SceneObj<GamePanel>.SceneInstance.ShowChatAndType();
		}		
	}

    /// <summary>
    /// The angle is first added to the world's stored rotation so InputEnable can restore it after
    /// a reload. The final yaw is announced normalised into 0..360, for example 300 + 90 = 390
    /// becomes 30. The coroutine then eases over unscaled time, so it also runs while paused. Each
    /// frame it turns by the difference between successive eased angles around the screen centre,
    /// so the steps add up to angleDelta. Clearing the handle at the end allows the next rotation.
    /// </summary>
    IEnumerator RotateAround(float angleDelta)
    {
        R.game.world.CameraRotationAngle += angleDelta;
        var time = 0.0f;

        var angle = 0.0f;

        if (OnCameraRotate != null && !LockCameraMove)
        {
            float rotateAngle = Camera.main.transform.eulerAngles.y + angleDelta;
            if (rotateAngle < 0)
            {
                rotateAngle += 360;
            }
            if (rotateAngle > 360)
            {
                rotateAngle -= 360;
            }
            OnCameraRotate(rotateAngle);
        }

        while (time != 1)
        {
            time = Mathf.MoveTowards(time, 1, Time.unscaledDeltaTime * (1/cameraRotationTime));
            var newAngle = EasingFunctions.Function(cameraEasingFunction, time, 0, angleDelta, 1);
            if (!LockCameraMove)
            {
                Camera.main.transform.RotateAround(ScreenCenterWorldPos, Vector3.up, newAngle - angle);
            }
            angle = newAngle;
            yield return null;
        }

        rotateAroundCoroutine = null;
    }

    /// <summary>
    /// Non-null while a rotation runs; rotate keys are ignored until it is cleared.
    /// </summary>
    Coroutine rotateAroundCoroutine;

	/// <summary>
	/// The inventory, map and tools keys first close the open window (a bio window is disabled
	/// instead) and remember it. A key then opens its own window unless that window was the one
	/// just closed, which makes each key a toggle. Pressing Inventory with the inventory open just
	/// closes it, while pressing Map then closes the inventory and opens the map.
	/// </summary>
	void GamePanelInput(){

	    if (LoadingScreen.Instance.gameObject.activeInHierarchy) return;

		GamePanel panel = SceneObj<GamePanel>.SceneInstance;

        ControlModal currWindow = null;

        if (GetKeyDown(PlayerProfile.Keys.Inventory) || GetKeyDown(PlayerProfile.Keys.Minimap) || GetKeyDown(PlayerProfile.Keys.Tools))
        {
            if (panel.CurrentWindow != null)
            {
                if (panel.CurrentWindow is BioWindow)
                {
                    ((BioWindow)panel.CurrentWindow).EnableBioWindow(false);
                }
                else
                {
                    currWindow = panel.CurrentWindow;
                    panel.CurrentWindow.OnBackButton();
                }
            }
        }

        if (GetKeyDown(PlayerProfile.Keys.Inventory) && !(currWindow is CommonInventory))
        {
            panel.ShowInventory();
        }

        if (GetKeyDown(PlayerProfile.Keys.RotateRight) && rotateAroundCoroutine == null)
        {
            rotateAroundCoroutine = StartCoroutine(RotateAround(90*(!cameraRotationInverted ? 1 : -1)));
        }

        if (GetKeyDown(PlayerProfile.Keys.RotateLeft) && rotateAroundCoroutine == null)
        {
            rotateAroundCoroutine = StartCoroutine(RotateAround(-90*(!cameraRotationInverted ? 1 : -1)));
        }

        if (GetKeyDown(PlayerProfile.Keys.Tools) && !(currWindow is ToolsWindow))
        {
            panel.ShowToolsWindow();
        }

        if (GetKeyDown(PlayerProfile.Keys.Minimap) && !(currWindow is MapWindow))
        {
            panel.ShowMap();
        }

        // The log toggles only when no window is open.
        if (GetKeyDown(PlayerProfile.Keys.Log) && panel.CurrentWindow == null){
			cursorOnGameLog = false;
			panel.OpenCloseLog();
		}

		// Ctrl+Backslash restarts the game.
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
			if (Input.GetKeyDown(KeyCode.Backslash))
            {
				LogModule<LogModuleConfigs.Global>.w("New Game');");
				panel.RestartGame();
			}
		}

		// Releasing either mouse button clears the panel's shown graphic.
		if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
			SceneObj<GamePanel>.SceneInstance.ShowGraphic(null);
		}

		if (GetKeyDown(PlayerProfile.Keys.Pause))
        {
			R.game.regime.SwitchActivePause();
		}
	}

    private void SeeThrough()
    {
        if (mouseSeeThroughObject != null)
        {
            mouseSeeThroughObject.transform.position = MouseWorldPos;
        }
    }

    /// <summary>
    /// On the first pass with no current hero it loads the squad's saved fields, restores the
    /// stored camera rotation and raises OnCameraSet. It keeps the current hero if it is active.
    /// Otherwise it takes the regime's first hero, and flags a reposition when a squad hero is
    /// marked as selected. Returning false with no hero makes Update retry. It then forces the
    /// selection, centres the camera, starts the button heroes' tasks, records the start camera
    /// position and seeds the click positions so the first drag does not jump.
    /// </summary>
    private bool InputEnable()
    {
        if(CurrentCharacter == null)
        {
            R.game.world.squad.Characters.ForEach(c=> c.LoadFields());

            Camera.main.transform.RotateAround(ScreenCenterWorldPos, Vector3.up, R.game.world.CameraRotationAngle);

            if(OnCameraSet != null) {
                OnCameraSet();
            }
	    }

		var hero = CurrentCharacter;
		var reposition = false;

		if(hero == null || !hero.isActiveAndEnabled) {
            var squadHeroes = R.game.world.squad.Heroes;

            var squadHero = squadHeroes.SingleOrDefault(hero2=>hero2.IsThisSelected);
			reposition = squadHero != null;

		    hero = R.game.regime.GetFirstHero();
            if(hero == null) return false;
		}

        CharacterSelected(hero, false, reposition);
		CenterCameraOnCharacter(hero);

		characterButtons.ForEach(hero2=>hero2.StartTask());

		CameraStartPos = CameraPos;
		if(worldCenterPos != Vector3.zero)
        {
			var delta = worldCenterPos - ScreenCenterWorldPos;
			delta.y = 0;
			CameraStartPos += delta;
		}

        clickPos = MouseWorldPos;
        clickedMousePos = Input.mousePosition;

        // On the first load the current intensity is kept; on later loads the value kept in the
        // static field is restored.
        directionalLight.intensity = currentLightIntensity ?? directionalLight.intensity;
        currentLightIntensity = directionalLight.intensity;

        if(R.game.world.isCurrentZoneAlienShip) {
	        R.game.world.squad.Heroes.ForEach(hero2=>hero2.Instance.NotifyToSwitchOnOffFlashlight(hero2.CurrentRoom, true));
		}

        if(OnInputEnabled != null) OnInputEnabled();

        return true;
    }

    // Dragging:
    bool IsMouseButtonPressed;
    Vector3 StartDragPosition;
    [SerializeField]
    float dragThresholdSqr = 100f; // 10px * 10px
    /// <summary>
    /// A drag is a held left button that has moved more than the threshold from its press point;
    /// 100 squared pixels is 10 pixels.
    /// </summary>
    bool IsDragged {
    	get {
    		return IsMouseButtonPressed
    		       && (Input.mousePosition - StartDragPosition).sqrMagnitude > dragThresholdSqr;
    	}
    }

    /// <summary>
    /// Runs after ObjectClicked in Update, so on the release frame ObjectClicked still sees the
    /// button as pressed and can tell a drag from a click.
    /// </summary>
    void MouseDragHandle() {
       if (!IsMouseButtonPressed && Input.GetMouseButtonDown(0)) {
	        IsMouseButtonPressed = true;
	        StartDragPosition = Input.mousePosition;
        } else if (IsMouseButtonPressed && Input.GetMouseButtonUp(0)) {
	        IsMouseButtonPressed = false;
        }
    }

    /// <summary>
    /// Zoom is called every frame, also with a zero axis; the event fires only for non-zero
    /// scrolling.
    /// </summary>
    void MouseScrolled() {
        if(cursorOnGameLog || cursorOnGameChat || GamePanel.IsGamePaused) return;
        float axis = Input.GetAxis("Mouse ScrollWheel");

        if (OnCameraScroll != null && axis != 0)
        {
            OnCameraScroll(axis);
        }

        UniqueCamera.Instance.Zoom(axis);
    }

    /// <summary>
    /// Horizontal plane through the origin that every screen-to-world conversion here hits.
    /// </summary>
    static Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

    private static List<Hero> characterButtons = new List<Hero>();

    /// <summary>
    /// Static so a brightness change survives a reload; null until the first InputEnable.
    /// </summary>
    static float? currentLightIntensity;
    /// <summary>
    /// Pixel corners of the edge-scroll band, recomputed in CameraMove just before
    /// CalculateCursorClampPos reads them.
    /// </summary>
    static Vector3 screenLeftBottom;
    static Vector3 screenRightTop;

    static ObjectHighlight highlightedObject;
    static bool isManualControl;

    bool isManualRegime = false;

    static bool needToCenterCamera;
    /// <summary>
    /// The current camera strategy, static so the static selection helpers can switch it.
    /// </summary>
    static ICameraRegime cameraRegime;
    static Dictionary<Type, ICameraRegime> cameraRegimes;

    /// <summary>
    /// Stops the CameraPos setter, CameraMove and each rotation step.
    /// </summary>
    public static bool LockCameraMove;

    private Vector3 clickedMousePos;

    static int framesToSelectAbility;

    /// <summary>
    /// Maps input x onto the camera's right vector and input z onto its up vector, both flattened
    /// to the ground and normalised. The "up" key then moves the camera where it faces whatever its
    /// yaw; with the camera turned so its right is (0,0,-1), input (1,0,0) gives (0,0,-1).
    /// </summary>
    private static UnityEngine.Vector3 ToScroll(UnityEngine.Vector3 dir) {
		UnityEngine.Vector3 localscroll1 = Camera.main.transform.right;
		localscroll1.y = 0;
		localscroll1.Normalize();
		UnityEngine.Vector3 localscroll2 = Camera.main.transform.up;
		localscroll2.y = 0;
		localscroll2.Normalize();

		return localscroll1 * dir.x + localscroll2 * dir.z;
    }

    /// <summary>
    /// True during a mouse drag so ManualCameraRegime treats the delta as world-space; reset at the
    /// end of CameraMove.
    /// </summary>
    static bool isMouseMove;
    bool arrowsPressedOnLastFrame;
    bool arrowsPressed;

    bool isGameLoaded;

    /// <summary>
    /// Builds one world delta per frame from the scroll keys, mouse drag or screen-edge hover,
    /// scaled by unscaled time so it also works while paused. Any key input switches to the window
    /// regime. While the inventory is open clickPos follows the mouse, so closing it does not cause
    /// a jump. When the game is not loaded or stopped it returns before anything moves.
    /// </summary>
    private void CameraMove() {
        if (LockCameraMove) {
            return;
        }

        Vector3 delta = Vector3.zero;

        Vector3 scrollInput = Vector3.zero;
        scrollInput.x = GetAxis(PlayerProfile.Keys.ScrollLeft, PlayerProfile.Keys.ScrollRight) * cameraControlHorizontalSpeed;
        scrollInput.z = GetAxis(PlayerProfile.Keys.ScrollDown, PlayerProfile.Keys.ScrollUp) * cameraControlVerticalSpeed;

        delta += ToScroll(scrollInput) * Time.unscaledDeltaTime;

        if (scrollInput.magnitude > 0)
            cameraRegime = cameraRegimes [typeof (WindowCameraRegime)];

        if (IsInventoryOpen) {
			clickPos = MouseWorldPos;
		}

		if(!isGameLoaded || IsGameStopped) {
			return;
		}

        bool moveRegimeManual =  IsManualControl;
        // Press and release frames are excluded, so the first pan frame already uses the clickPos
        // stored on the press frame.
        bool isMouseDown = (Input.GetMouseButton(0) && !(Input.GetMouseButtonDown (0) || Input.GetMouseButtonUp (0)))
                        || (Input.GetMouseButton(1) && !(Input.GetMouseButtonDown (1) || Input.GetMouseButtonUp (1)));

        // A press over UI, outside active pause, marks the press and re-anchors clickPos, so a
        // drag that starts on UI never pans.
        if(IsMouseOnUI && !GamePanel.ActivePause && (Input.GetMouseButtonDown (0) || Input.GetMouseButtonDown (1))) {
            IsMouseClickedUIStatic = true;
            clickPos = MouseWorldPos;
        } else if(!isMouseDown) {
            IsMouseClickedUIStatic = false;
        }

        // clickPos minus the current ground point under the mouse is exactly the move that puts
        // the grabbed ground point back under the cursor, so the ground stays pinned to the mouse
        // while dragging.
        if(isMouseDown && !IsInventoryOpen && !IsMouseClickedUIStatic) {
            isMouseMove = true;
            Vector3 toClickedPos = clickPos - new Vector3(MouseWorldPos.x, 0, MouseWorldPos.z);
            moveRegimeManual = true;
            delta += toClickedPos;
        } else {
        //Проверим мышку на том, что в окне вьюпорта.

	        Vector3 mouseCursorArrow = Vector3.zero;

            screenLeftBottom = Camera.main.ViewportToScreenPoint(new Vector2(0f + distFromEdgeOfScreen / ResolutionRatio, 0f + distFromEdgeOfScreen));
            screenRightTop = Camera.main.ViewportToScreenPoint(new Vector2(1f - distFromEdgeOfScreen / ResolutionRatio, 1f - distFromEdgeOfScreen));

	        MouseScreenClampPos = CalculateCursorClampPos(ref mouseCursorArrow);

	        mouseCursorArrow.x = mouseCursorArrow.x * cameraControlHorizontalSpeed;
	        mouseCursorArrow.z = mouseCursorArrow.z * cameraControlVerticalSpeed;

			Rect screenRect = new Rect(0, 0, Screen.width, Screen.height);

			// Zero when the mouse is outside the window or over a registered graphic.
			// OnMouseNearEdge receives the direction after speed scaling but before it is turned
			// into world space.
			mouseCursorArrow = (!screenRect.Contains(Input.mousePosition) || IsMouseOnGraphicToHideArrow ? Vector3.zero : mouseCursorArrow);
			if (OnMouseNearEdge != null)
				OnMouseNearEdge(mouseCursorArrow);

	        mouseCursorArrow = ToScroll(mouseCursorArrow) * Time.unscaledDeltaTime;
	        delta += mouseCursorArrow;
        }
        ICameraRegime newCameraRegime;

        // Movement switches to the window regime unless manual control is on; with no movement the
        // current regime, such as centring, is kept.
        if(delta != Vector3.zero && !IsManualControl)
        {
            newCameraRegime = cameraRegimes[typeof(WindowCameraRegime)];
        }
        else
        {
            newCameraRegime = cameraRegime;
        }

        cameraRegime = newCameraRegime;

        if (cameraRegime == cameraRegimes [typeof (WindowCameraRegime)])
            isCharacterDoubleClicked = false;
        

        cameraRegime.MoveCamera(delta);

        isMouseMove = false;
    }


    /// <summary>
    /// Seconds; also used for double presses of hero hotkeys in CharButtonClicked.
    /// </summary>
    public float timeToCheckDoubleClick = 0.4f;

     /// <summary>
     /// Resets characterClicked each frame and acts only on a left release off UI with keys
     /// unlocked. If the release was not a drag, the first object under the mouse that is a listed
     /// hero, and either not highlighted by its locator or with an active task, counts as a hero
     /// click; a hero that is not current gets selected. The highlighted object is then clicked,
     /// whether or not the release was a drag.
     /// </summary>
     void ObjectClicked() {
		characterClicked = false;

        if (!Input.GetMouseButtonUp (0) || ObjectsUnderMouse == null || SceneObj<GamePanel>.SceneInstance.LockedKeys) return;

        if (IsMouseOnUI) return; 

        if (!IsDragged) 
        {
			for (int i = 0; i < ObjectsUnderMouse.Count; i++) 
            {
				Hero h = ObjectsUnderMouse[i].GetComponent<Hero>();
				if (!characterButtons.Contains(h))
					continue;
				characterClicked = h != null && (!h.Locator.IsHighlighted || h.Locator.HasActiveTask);
                if (characterClicked) 
                {
                    if (h != CurrentCharacter) 
                    {
                        CharacterSelected(h);
                    }
                    break;
                }
            }
        }

        if (HighlightedObject != null) 
        {
            HighlightedObject.Click();
        }
    }

    float clickedTimeForCheckDoubleClick;
    bool isDoubleClick;

    /// <summary>
    /// Each left press is compared with the previous one: presses at 10.0 and 10.3 give 0.3 &lt;
    /// 0.4, a double click. The time is updated on every press, so a third press at 10.5 counts as
    /// well.
    /// </summary>
    void CheckDoubleClick() {
        isDoubleClick = false;
        if (Input.GetMouseButtonDown(0)) {
            isDoubleClick = Time.unscaledTime - clickedTimeForCheckDoubleClick < timeToCheckDoubleClick;
            clickedTimeForCheckDoubleClick = Time.unscaledTime;
            if (OnDoubleClick != null && isDoubleClick) {
                OnDoubleClick();
            }
        }
    }

    /// <summary>
    /// Raycasts every layer. A hit with a character highlight wins at once; if that character is
    /// being carried, the carrier's highlight is used instead. Otherwise the highlight whose bounds
    /// centre lies nearest the ray wins. All hit objects and raw hits are stored for ObjectClicked
    /// and other readers.
    /// </summary>
    void GetObjectsUnderMouse() {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        ObjectHighlight objHighlight = null;

        float minDist = 0;

        foreach (var hit in hits) {
			var objH = hit.transform.gameObject.GetComponent<ObjectHighlight>();

            if (objH != null && objH.isActiveAndEnabled) {
                if (objH is CharacterHighlight)
                {
                    var ch = objH.GetComponent<Character>();
                    objHighlight = ch.Carried != null ? ch.Carried.Holder.InstanceGameObject.GetComponent<ObjectHighlight>() : objH;
                    break;
                }

                float dist = hit.collider.bounds.center.Distance(ray);

                // The null check makes the first valid hit the candidate even though minDist
                // starts at 0.
                if (objHighlight == null || minDist > dist) {
                    minDist = dist;
                    objHighlight = objH;
                }
            }
        }

        if (HighlightedObject != objHighlight) {
            HighlightedObject = objHighlight;
        }

        ObjectsUnderMouse = hits.Select(hit => hit.transform.gameObject).ToList();
        HitsUnderMouse = hits;
    }
    
    /// <summary>
    /// GetKey, not GetKeyDown, so this runs on every frame the key is held. Re-selecting the
    /// current hero only centres the camera. In multiplayer each held hero hotkey centres on the
    /// squad member whose HotKey matches.
    /// </summary>
    void CenterCameraOnCharacter() {

        if (GetKey (PlayerProfile.Keys.CenterCharacter)) {

            CharacterSelected(CurrentCharacter);
        } else if (R.game != null && R.game.IsMultiPlayer)
        {
            foreach (var kv in CharactersHotKeysMapping)
            {
                if (GetKey(kv.Key))
                {
                    var hero = R.game.env.squad.FindCharacter(c => c.Instance && c.Instance.Is<Hero>() && (c.Instance as Hero).HotKey == kv.Value);
                    if (hero != null)
                        CenterCameraOnCharacter(hero.Instance);
                }
            }
        }
    }

    /// <summary>
    /// Button index i maps to the key named Hero(i+1), so index 0 uses Hero1. The list must not be
    /// longer than the numbered Hero keys, since Enum.Parse throws for a missing name. A press on
    /// another hero selects it. A second press on the current hero within the double-click time
    /// sets charDoubleButton, and the camera then re-centres while the key is held.
    /// </summary>
    void CharButtonClicked() {
        for (int i = 0; i < characterButtons.Count; i++) {

			var cb = characterButtons [i];
			var key = "Hero" + (i + 1).ToString();
			var pKey = (PlayerProfile.Keys)Enum.Parse(typeof (PlayerProfile.Keys), key);

			var clicked = GetKeyDown(pKey);
			var justClicked = clicked && cb != CurrentCharacter;

			if (GetKeyDown(pKey)) {
				// Отделим нажатие НА персонажа от нажатия с клавиатуры
				charDoubleButton = cb == CurrentCharacter && Time.unscaledTime - clickedTimeForCheckDoubleButton < timeToCheckDoubleClick;
				clickedTimeForCheckDoubleButton = Time.unscaledTime;
			}

			if (justClicked || (charDoubleButton && GetKey(pKey))) {
                CharacterSelected(cb);
                return;
            }
        }

        // Cycles through selectable heroes: with 3 available and the current one at index 2, (2 +
        // 1) % 3 gives 0; a current hero not in the list gives IndexOf -1 and so index 0.
        if (GetKeyDown(PlayerProfile.Keys.NextHero) && !R.game.IsMultiPlayer) {
            var availHeroes = characterButtons.FindAll(h => h.CanSelect);
            var currIndex = availHeroes.IndexOf(CurrentCharacter);
            var nextChar = availHeroes [(currIndex + 1) % availHeroes.Count];
			if (CharacterSelected(nextChar)) 
				CenterCameraOnCharacter(nextChar);
        }
    }

    /// <summary>
    /// Ground point under the mouse at the last press; the anchor for drag panning.
    /// </summary>
    Vector3 clickPos;
    Vector3 deltaOnLastFrame;

    private float clickedTimeForCheckDoubleButton;
    private bool charDoubleButton;
    private bool characterClicked;

    /// <summary>
    /// Skipped when there is no hero or this frame's click selected one. On a mouse release it
    /// sends the hero to the ground point under the mouse if the release was a click, or if the
    /// hero's camera rect is enabled but empty, which makes any release count. The order is blocked
    /// when the mouse is out of game, on a contoured non-NPC object, on a lore click or while the
    /// hero is busy. LoreWindowUI.justClicked is consumed on every release.
    /// </summary>
    private void CharacterControl() {

        if (CurrentCharacter == null || characterClicked) {
	        if(B.worldGeneration.Editor.logCharacterMoving)
	        {
	             LogModule<LogModuleConfigs.Global>.i("CharacterControl not working because of CurrentCharacter == null || characterClicked");
	        }
            return;
        }

        Vector3 input = Vector3.zero;

        input.x = GetAxis(PlayerProfile.Keys.ScrollLeft, PlayerProfile.Keys.ScrollRight);
        input.z = GetAxis(PlayerProfile.Keys.ScrollDown, PlayerProfile.Keys.ScrollUp);

        // Diagonal input (1,0,1) becomes about (0.707, 0, 0.707), so diagonals are not faster.
        input = Vector3.ClampMagnitude(input, 1);
        arrowsPressed = input != Vector3.zero;

        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
            clickPos = MouseWorldPos;

            clickedMousePos = Input.mousePosition;
        }

        CharacterEntity currentCharacterEntity = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter.Entity;
        var notSetCameraRect = currentCharacterEntity.ChangeCameraRect && currentCharacterEntity.CameraRect.size == Vector2.zero;

		var mouseMove = Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1);
        if (mouseMove && (notSetCameraRect || IsCameraOnSamePos))
        {
            var isContourOn = HighlightedObject is ContourHighlighter && ((ContourHighlighter) HighlightedObject).IsContourOn && HighlightedObject.GetComponent<NPC>() == null;

            if (!IsMouseOutOfGame && !IsGameStopped && !isContourOn && !LoreWindowUI.justClicked && !currentCharacterEntity.Instance.IsBusyByAnomaly)
            {
                SceneObj<CharacterMoveController>.SceneInstance.SetCharacterTarget(MouseWorldPos, null, Camera.main.ScreenPointToRay(Input.mousePosition));

                if (isCharacterDoubleClicked)
                    cameraRegime = cameraRegimes [typeof (WindowCameraRegime)];
            }
            else
            {
                if(B.worldGeneration.Editor.logCharacterMoving)
                {
                    LogModule<LogModuleConfigs.Global>.i("Button click but character not moving because of :" +
                          (!IsMouseOutOfGame ? string.Empty : " IsMouseOutOfGame") +
                          (!IsGameStopped ? string.Empty : " IsGameStopped") +
                          (!isContourOn ? string.Empty : " isContourOn") +
                          (!LoreWindowUI.justClicked ? string.Empty : " LoreWindowUI.justClicked"));
                }
            }
        }
        else if(mouseMove && B.worldGeneration.Editor.logCharacterMoving)
        {
             LogModule<LogModuleConfigs.Global>.i("Button click but character not moving because of notCheckSamePos and IsCameraOnSamePos is false");
        }

        if (mouseMove)
        {
            LoreWindowUI.justClicked = false;
        }

        arrowsPressedOnLastFrame = arrowsPressed;

        if (currentCharacterEntity.focusCameraOnBone != null)
            CameraPos = currentCharacterEntity.focusCameraOnBone.transform.position - Camera.main.transform.forward * 100f;        
    }

    /// <summary>
    /// Clamps the mouse into the edge band and adds a scroll direction to result: +1 or -1 per axis
    /// where the mouse is at or beyond the band. In a corner, beyond the inner rectangle's corner
    /// on both axes, the squared distance to that corner is compared with the squared smaller gap
    /// between the two rectangles. With gaps of 40 and 30 pixels the limit is 900, so a mouse 35
    /// right and 20 above scores 1625 and takes the rounded path instead.
    /// </summary>
    Vector3 CalculateCursorClampPos(ref Vector3 result) {
        Vector2 leftBottom = Camera.main.ViewportToScreenPoint(new Vector3(0f + distFromPointToTurnArrow / ResolutionRatio, 0f + distFromPointToTurnArrow, 0));
        Vector2 rightTop = Camera.main.ViewportToScreenPoint(new Vector3(1 - distFromPointToTurnArrow / ResolutionRatio, 1 - distFromPointToTurnArrow, 0));

        var leftTop = new Vector2(leftBottom.x, rightTop.y);
        var rightBottom = new Vector2(rightTop.x, leftBottom.y);

        float cornerDistX = Mathf.Abs(screenLeftBottom.x - leftBottom.x);
        float cornerDistY = Mathf.Abs(screenLeftBottom.y - leftBottom.y);

        float cornerRadius = cornerDistY < cornerDistX ? cornerDistY * cornerDistY : cornerDistX * cornerDistX;

        Vector2 mousePos2 = Input.mousePosition;

        if (mousePos2.x > rightTop.x && mousePos2.y > rightTop.y) {
            var distVec = mousePos2 - rightTop;
            if (distVec.sqrMagnitude > cornerRadius) {
                return CalculatePosOnCirclePoint(rightTop, mousePos2, cornerDistX, cornerDistY, ref result);
            }
        }

        if (mousePos2.x > rightBottom.x && mousePos2.y < rightBottom.y) {
            var distVec = mousePos2 - rightBottom;
            if (distVec.sqrMagnitude > cornerRadius) {
                return CalculatePosOnCirclePoint(rightBottom, mousePos2, cornerDistX, cornerDistY, ref result);
            }
        }

        if (mousePos2.x < leftBottom.x && mousePos2.y < leftBottom.y) {
            var distVec = mousePos2 - leftBottom;
            if (distVec.sqrMagnitude > cornerRadius) {
                return CalculatePosOnCirclePoint(leftBottom, mousePos2, cornerDistX, cornerDistY, ref result);
            }
        }

        if (mousePos2.x < leftTop.x && mousePos2.y > leftTop.y) {
            if ((mousePos2 - leftTop).sqrMagnitude > cornerRadius) {
                return CalculatePosOnCirclePoint(leftTop, mousePos2, cornerDistX, cornerDistY, ref result);
            }
        }

        result += new Vector3(mousePos2.x >= screenRightTop.x ? 1 : 0, 0, mousePos2.y >= screenRightTop.y ? 1 : 0);
        result += new Vector3(mousePos2.x <= screenLeftBottom.x ? -1 : 0, 0, mousePos2.y <= screenLeftBottom.y ? -1 : 0);

        mousePos2.x = Mathf.Clamp(mousePos2.x, screenLeftBottom.x, screenRightTop.x);
        mousePos2.y = Mathf.Clamp(mousePos2.y, screenLeftBottom.y, screenRightTop.y);

        return mousePos2;
    }

    /// <summary>
    /// Adds the unit direction (cos, 0, sin) of the corner-to-mouse angle to result, which gives
    /// diagonal scrolling in corners, and returns the matching point on an ellipse around the
    /// corner with the two gaps as radii.
    /// </summary>
    Vector2 CalculatePosOnCirclePoint(Vector2 center, Vector2 mousePos, float radiusX, float radiusY, ref Vector3 result) {
        var angle = MathfExt.AngleLineToHorizontal(mousePos, center);
        var rad = angle * Mathf.Deg2Rad;
        result += new Vector3(Mathf.Cos(rad), 0, Mathf.Sin(rad));
        Vector2 pointOnCircle = VectorExtensions.GetPointOnCircle(center, angle, radiusX, radiusY);
        return pointOnCircle;
    }

    //Управление яркостью.
    void SetLightIntensity() {
		// The new value is also stored in the static currentLightIntensity so InputEnable can
		// restore it after a reload.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
			if (Input.GetKey(KeyCode.N))
            {
				directionalLight.intensity += intensityChangeValue;
				currentLightIntensity = directionalLight.intensity;
            }
			else if (Input.GetKey(KeyCode.M))
            {
				directionalLight.intensity -= intensityChangeValue;
				currentLightIntensity = directionalLight.intensity;
            }
        }
    }

    void MouseClicked() {
        if (Input.GetMouseButtonDown(0) && OnMouseClicked != null) {
			OnMouseClicked();
		}
    }

    #region Keyboard settings

    /// <summary>
    /// Loaded from PlayerProfile on first access; assigning null makes the next access reload the
    /// bindings.
    /// </summary>
    public static Dictionary<PlayerProfile.Keys, PlayerProfile.TwoKeyCode> keys
    {
        get
        {
            if(privateKeys == null)
			{
				privateKeys = PlayerProfile.GetKeys();
			}
			return privateKeys;
        }
		set { privateKeys = value; }
    }

	/// <summary>
	/// Hotkey numbers matched against Hero.HotKey when centring in multiplayer.
	/// </summary>
	List<KeyValuePair<PlayerProfile.Keys, int>> CharactersHotKeysMapping = new List<KeyValuePair<PlayerProfile.Keys, int>>
	{
		new KeyValuePair<PlayerProfile.Keys, int>(PlayerProfile.Keys.Hero1, 1) ,
		new KeyValuePair<PlayerProfile.Keys, int>(PlayerProfile.Keys.Hero2, 2) ,
		new KeyValuePair<PlayerProfile.Keys, int>(PlayerProfile.Keys.Hero3, 3) ,
	};

    static Dictionary<PlayerProfile.Keys, PlayerProfile.TwoKeyCode> privateKeys;

    /// <summary>
    /// An unmapped id logs an error and yields null, which the key helpers below treat as "not
    /// pressed".
    /// </summary>
    PlayerProfile.TwoKeyCode GetKeyCode(PlayerProfile.Keys key)
    {
		PlayerProfile.TwoKeyCode val;
		if(keys.TryGetValue(key, out val)) {
			return val;
        }
		LogModule<LogModuleConfigs.Global>.e("Unknown key id: " + key);
        return null;
    }

    bool GetKey(PlayerProfile.Keys key)
    {
        var kc = GetKeyCode(key);
		return kc != null && (Input.GetKey(kc.primary) || Input.GetKey(kc.secondary));
    }

    bool GetKeyDown(PlayerProfile.Keys key)
    {
        var kc = GetKeyCode(key);
        return kc != null && (Input.GetKeyDown(kc.primary) || Input.GetKeyDown(kc.secondary));
    }

    bool GetKeyUp(PlayerProfile.Keys key)
    {
        var kc = GetKeyCode(key);
        return kc != null && (Input.GetKeyUp(kc.primary) || Input.GetKeyUp(kc.secondary));
    }

    /// <summary>
    /// Gives -1, 0 or +1; holding both keys cancels to 0.
    /// </summary>
    float GetAxis(PlayerProfile.Keys dec, PlayerProfile.Keys inc)
    {
        return (GetKey(inc) ? 1 : 0) - (GetKey(dec) ? 1 : 0);
    }

    #endregion

    #region Camera Classes
    /// <summary>
    /// Receives this frame's horizontal world delta and moves the camera by its own rule.
    /// </summary>
    private interface ICameraRegime
    {
        void MoveCamera(Vector3 result);
    }

    /// <summary>
    /// Predicts where the hero would be on screen once the camera moves by the delta; moving the
    /// camera by result moves the hero by -result relative to it. The hero's offset from the centre
    /// is clamped into the window, and the camera moves by the delta plus the world distance
    /// between the predicted and clamped points. With a window of ±0.2, a predicted x of 0.8 is
    /// clamped to 0.7, so the camera follows until the hero sits at 0.7. ShiftCamera still keeps
    /// the result inside the zone.
    /// </summary>
    private class WindowCameraRegime : ICameraRegime
    {
        private readonly InputController controller;

        public WindowCameraRegime(InputController ic)
        {
            controller = ic;
        }

        public void MoveCamera(Vector3 result)
        {
            var cur = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter;

            if(cur == null) return;

            // With drag disabled even the user's own delta is dropped, so the camera stays put.
            if(cur.Entity.disableCameraDrag) return;

            Vector3 pos = cur.transform.position;
            pos.y = 0;
            Vector3 viewPortPos = Camera.main.WorldToViewportPoint(pos - result);

            Vector3 localResult = Vector3.zero;
            Vector2 cameraWindowMin = controller.cameraWindowMin;
            Vector2 cameraWindowMax = controller.cameraWindowMax;

            // The hero's own rect replaces the inspector window, in the same units of offset from
            // the centre.
            if(cur.Entity.ChangeCameraRect) {
                var rect = cur.Entity.CameraRect;
                cameraWindowMin = rect.min;
                cameraWindowMax = cur.Entity.CameraRect.max;
            } 

            localResult.x = Mathf.Clamp(viewPortPos.x - 0.5f, cameraWindowMin.x, cameraWindowMax.x) + 0.5f;
            localResult.y = Mathf.Clamp(viewPortPos.y - 0.5f, cameraWindowMin.y, cameraWindowMax.y) + 0.5f;

            Vector3 cameraMove = ViewportToWorld(viewPortPos) - ViewportToWorld(localResult) + result;
            ShiftCamera(cameraMove);
        }
    }

    /// <summary>
    /// Ignores the delta and keeps the current hero at the screen centre each frame, without the
    /// zone clamp.
    /// </summary>
    private class CenterCameraRegime : ICameraRegime
    {
        public void MoveCamera(Vector3 result)
        {
            var cur = SceneObj<CharacterMoveController>.SceneInstance.CurrentCharacter;
            if(cur == null) return;

            SetCameraOnWorldPos(cur.transform.position);
        }
    }

    class ManualCameraRegime : ICameraRegime
    {
        private readonly float sensitivity;

        public ManualCameraRegime(float sensitivity)
        {
            this.sensitivity = sensitivity;
        }

        public void MoveCamera(Vector3 result)
        {
            // A drag delta is already in world space and is only scaled; any other delta is first
            // turned by the camera's rotation. The result is flattened before it moves the camera.
            result = isMouseMove ? result * sensitivity : Camera.main.transform.rotation * result * sensitivity;
            result.y = 0;
            CameraPos += result;
        }
    }
	#endregion
}
