/*
 * Per-device settings asset: display name, device ID, reticule style, lock-on sight offset and
 * screen pixel density.
 */
using System;
using UnityEngine;

public class DeviceMetaData : ScriptableObject {
		[SerializeField]
		public String FriendlyName;
		[SerializeField]
		public String DeviceID;
		[SerializeField]
		public bool UseThickLockingReticule;
		[SerializeField]
		public float LockOnSightOffset = 100f;
		[SerializeField]
		public float PPI = 132;
}
