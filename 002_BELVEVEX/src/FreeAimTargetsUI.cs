/*
 * Aim HUD for free aiming. Awake switches every circle and cross reticule sprite to its thick or
 * normal variant from device metadata, using normal when no persistent game data exists. Each
 * LateUpdate moves the turret marker to TargetPosition and, once the user has given input, the aim
 * marker to AimPosition, converting screen pixels to NGUI coordinates. It then sizes a radial
 * sprite from the aim bar cursor and shows a dot inside the perfect range before calling the base
 * LateUpdate. The on-target marker depends on the battle mechanic and state.
 */
using UnityEngine;
using Battle;

public class FreeAimTargetsUI : AimTargetsUI
{
	[SerializeField]private UISprite[] m_circleSprites;
	[SerializeField]private UISprite[] m_crossSprites;
    [SerializeField]private RadialSprite m_radialSprite;
    [SerializeField] private UISprite m_perfectDot;
    [SerializeField]private Transform m_turretOnTarget;
	[SerializeField]private Transform m_turretOffTarget;
    [SerializeField]protected Transform m_turretTargetUI;
	
	[SerializeField]string m_normalCircleSprite = "CircleRet";
	[SerializeField]string m_thickCircleSprite = "CircleRetSmlDevice";
	[SerializeField]string m_normalCrossSprite = "CrossRet";
	[SerializeField]string m_thickCrossSprite = "CrossRetCircleRetSmlDevice";

    [SerializeField]private float m_minRadius = 7;
    [SerializeField]private float m_maxRadius = 27;

	protected override void Awake()
	{
		base.Awake();

		bool isThick = false;
		
		//device configuration is disabled for editor so don't checj
		if(PersistentGameData.Instance != null)
		{
			isThick = PersistentGameData.Instance.GetCurrentDeviceMetaData().UseThickLockingReticule;
		}
		
		foreach(UISprite sprite in m_circleSprites)
		{
			sprite.spriteName = isThick ? m_thickCircleSprite : m_normalCircleSprite;
		}
		
		foreach(UISprite sprite in m_crossSprites)
		{
			sprite.spriteName = isThick ? m_thickCrossSprite : m_normalCrossSprite;
		}
	}

    protected override void LateUpdate()
    {
        m_turretTargetUI.localPosition = ScreenCoordToNGUICoord(TargetPosition, ManualHeight);

		if(HadUserInput){
        	m_aimTargetUI.localPosition = ScreenCoordToNGUICoord(AimPosition, ManualHeight);
		}

        if(m_radialSprite.gameObject.activeInHierarchy == true)
        {
            float cursor = Mathf.Abs(AimBar.CursorPosition);
            float perfectRange = AimBar.PerfectRange;

            // Maps the cursor's distance beyond the perfect band to 0..1: with perfectRange 0.2
            // and cursor 0.6, (0.6 - 0.2) / 0.8 = 0.5, giving radius 17 between 7 and 27; any
            // cursor inside the band clamps to 0.
            float normPerfect = Mathf.Clamp01((cursor - perfectRange) / (1f - perfectRange));

            m_radialSprite.Radius = Mathf.Lerp(m_minRadius, m_maxRadius, normPerfect);

            // activeSelf is checked first so SetActive runs only when the dot's state has to
            // change.
            if(normPerfect <= 0 && m_perfectDot.gameObject.activeSelf == false)
            {
                m_perfectDot.gameObject.SetActive(true);
            }
            else if(normPerfect > 0 && m_perfectDot.gameObject.activeSelf == true)
            {
                m_perfectDot.gameObject.SetActive(false);
            }
        }

        base.LateUpdate();
    }

    public override void ShowTurretAimGraphic(bool show)
    {
        if (m_turretTargetUI.gameObject.activeSelf != show)
        {
            m_turretTargetUI.gameObject.SetActive(show);
        }
    }

    public override void SetTurretAimState(bool onTarget)
    {
        m_turretOffTarget.gameObject.SetActive(!onTarget);

        // The on-target marker follows onTarget for the Original and Mechanic_C6 mechanics or in
        // any state but Combat; otherwise it stays hidden while the off-target marker still
        // follows onTarget.
        if ( BattleMechanic.MechanicType == BattleMechanicType.Original ||
			 BattleMechanic.MechanicType == BattleMechanicType.Mechanic_C6 ||
             m_game.State != BattleConstants.BattleState.Combat)
        {
            m_turretOnTarget.gameObject.SetActive(onTarget);
        }
        else
        {
            m_turretOnTarget.gameObject.SetActive(false);
        }
    }

    public static Vector3 ScreenCoordToNGUICoord(Vector3 screenPos)
    {
        return ScreenCoordToNGUICoord(screenPos, ManualHeight);
    }

    public static Vector3 ScreenCoordToNGUICoord(Vector3 screenPos, float manualHeight)
    {
        // Moves the origin to screen centre and scales so the screen height spans manualHeight
        // units; on 1920x1080 with manualHeight 720, pixel (1440, 540) becomes (480 * 720/1080, 0)
        // = (320, 0).
        Vector3 pixelPos = new Vector3(screenPos.x - (Screen.width / 2), screenPos.y - (Screen.height / 2), 0);
        pixelPos *= manualHeight / Screen.height;

        return pixelPos;
    }
}
