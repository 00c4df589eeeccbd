/*
 * Test menu that draws seven 200 by 50 immediate-mode buttons. Pressing one stores the chosen
 * battle mechanic in the static BattleMechanic.MechanicType and loads Mechanics_TestScene, where
 * that static can be read after the load.
 */
using System.Collections.Generic;
using UnityEngine;

public class MechanicMenu : MonoBehaviour {
	private Dictionary<string, string> m_data;

	private void Awake()
	{
	}

	private void OnGUI()
	{
		// OnGUI runs for several events per frame, but GUILayout.Button returns true only on the
		// event that completes a click, so each press selects once.
		if (GUILayout.Button("Original", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			// The static is set before LoadLevel because static fields keep their values across a
			// scene load.
			BattleMechanic.MechanicType = BattleMechanicType.Original;
			Application.LoadLevel("Mechanics_TestScene");
		}
		if (GUILayout.Button("Concept 1", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C1;
			Application.LoadLevel("Mechanics_TestScene");
		}
		if (GUILayout.Button("Concept 2", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C2;
			Application.LoadLevel("Mechanics_TestScene");
		}
		if (GUILayout.Button("Concept 3", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C3;
			Application.LoadLevel("Mechanics_TestScene");
		}
		if (GUILayout.Button("Concept 4", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C4;
			Application.LoadLevel("Mechanics_TestScene");
		}
		if (GUILayout.Button("Concept 5", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C5;
			Application.LoadLevel("Mechanics_TestScene");
		}
		if (GUILayout.Button("Concept 6", new GUILayoutOption[]
		{
			GUILayout.Width(200f),
			GUILayout.Height(50f)
		}))
		{
			BattleMechanic.MechanicType = BattleMechanicType.Mechanic_C6;
			Application.LoadLevel("Mechanics_TestScene");
		}
	}
}
