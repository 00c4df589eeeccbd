/*
 * Moves a lock reticule sideways with simple velocity physics and places it on screen. Each
 * UpdateLockReticule call accelerates while LockPressed is set and decelerates otherwise, clamps
 * the velocity, steps XPos by it, clamps XPos to the screen width and then converts the pixel
 * position to a screen-centred local position. Acc, Dec, VXMax and VXMin must be set before the
 * first update, because Init resets only the press flag, velocity and X.
 */
using UnityEngine;

public class BattleLockReticule : MonoBehaviour
{
	[SerializeField]
	private GameObject m_lockReticule = null;

	#region Public_Functions
	public void Show()
	{
		SetActive(true);
	}
	
	public void Hide()
	{
		SetActive(false);
	}
	
	#endregion //Public_Functions
	
	#region Private_Functions
	void SetActive(bool active)
	{
		if (m_lockReticule != null)
		{
			m_lockReticule.SetActive(active);
		}
	}
	#endregion //Private_Functions
	
	#region Public_Properties
	public bool LockPressed { get; set; }

	public float VX { get; set; }
	public float Acc { get; set; }
	public float Dec { get; set; }
	public float VXMax { get; set; }
	public float VXMin { get; set; }
	public float XPos { get; set; }
	public float YPos { get; set; }
	
	#endregion //Public_Properties
	
	public void Init(BattleSettings settings, PlayerTank playerSettings)
	{
		LockPressed = false;
		
		VX = 0.0f;
		XPos = 0.0f;
	}
	
	public void UpdateLockReticule(float yPos)
	{
		if (LockPressed)
		{
			VX += Acc * Time.deltaTime;
		}
		else
		{
			VX -= Dec * Time.deltaTime;
		}
		
		if (VX > VXMax)
		{
			VX = VXMax;
		}
		
		if (VX < VXMin)
		{
			VX = VXMin;
		}
		
		// Velocity is scaled by deltaTime when it changes, but is added to XPos unscaled, so VX is
		// pixels per call.
		XPos += VX;
		YPos = yPos;
		
		// Reaching either screen edge stops the reticule dead, so it must accelerate again from
		// zero to leave the edge.
		if (XPos <= 0.0f)
		{
			XPos = 0.0f;
			VX = 0.0f;
		}
		else if (XPos >= Screen.width)
		{
			XPos = Screen.width;
			VX = 0.0f;
		}
		
		UpdateScreenPosition();
	}
	
	private void UpdateScreenPosition()
	{
		if (m_lockReticule != null)
		{
			Transform myTransform = m_lockReticule.transform;
			
			// Screen.width / 2 is integer division. With a width of 1024, XPos 0 maps to -512 and
			// XPos 1024 maps to +512.
			float posX = XPos - Screen.width / 2;
			float posY = YPos - Screen.height / 2;
			
			float posZ = myTransform.localPosition.z;
			
			myTransform.localPosition = new Vector3(posX, posY, posZ);
		}
	}
}
