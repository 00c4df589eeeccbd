/*
 * Runs three device checks and reports true when any of them flags the device: a signature check
 * on an altered copy of a bundled data asset, and two path-existence probes. Each check stores its
 * own result and records that it ran in a bit-flag set. CheckIfJailBroken is the entry point;
 * Start calls it only when the test toggle is set, and DeviceChecker calls it directly.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


public class CrackTest : MonoBehaviour
{
	/// <summary>
	/// One bit per check, so any mix of completed checks can be OR-ed into one value; None is zero.
	/// </summary>
	[Flags]
	public enum CrackCheck
	{
		None		= 0x00,
		Signing		= 0x01,
		Bash		= 0x02,
		Cydia		= 0x04
	}
	
	[SerializeField] GUISkin		m_skin;
	[SerializeField] DataAsset 		m_dataAsset;
	[SerializeField] bool			m_test = false;
	
	private bool m_test2Signed = false;
	private bool m_bashFound = false;
	private bool m_cydiaFound = false;	
	/// <summary>
	/// Records which checks have run, not which of them found anything.
	/// </summary>
	CrackCheck	m_crackChecks = CrackCheck.None;

	#region unity methods
	void Start ()
	{
		if (m_test)
		{
			CheckIfJailBroken();	
		}
	}
	#endregion
	#region public methods
	/// <summary>
	/// Every call reruns all three checks, and each overwrites its stored result, so the answer
	/// reflects this call only.
	/// </summary>
	public bool CheckIfJailBroken()
	{
		checkSigning();		
		findBash();
		findCydia();		
		
		if (m_bashFound || m_cydiaFound || m_test2Signed)
			return (true);
		else
			return (false);
	}
	#endregion
	#region private methods
	private bool checkSigning()
	{
		// The asset must hold at least 131 bytes, or the index below throws; the byte edit is made
		// on this copy, not on the asset's array.
		byte[] 	dat = new byte[m_dataAsset.bytes.Length];
		
		for (int i = 0; i < dat.Length; i++)
			dat[i] = m_dataAsset.bytes[i];
		
		dat[130] = (byte)~dat[130];
		// Stores the signature call's answer for the altered copy as this check's finding.
		m_test2Signed = ServerSecurity.CheckIsSigned(dat);
		
		m_crackChecks |= CrackCheck.Signing;
		
		return m_test2Signed;

	}
	
	// object "/bin/bash" exists in cracked units... 
	private bool findBash()
	{
		FileInfo	file = new FileInfo("/bin/bash");
		
		m_bashFound = file.Exists;
		
		m_crackChecks |= CrackCheck.Bash;

		return (m_bashFound);
	}

	private bool findCydia()
	{
	    FileInfo	file = new FileInfo("cydia://package/com.xsellize.iapfree");
		
		m_cydiaFound = file.Exists;
		
		m_crackChecks |= CrackCheck.Cydia;

		return (m_cydiaFound);
	}
	
	public static bool FileExists(string filename)
	{
		// Static helper that DeviceChecker uses to probe fixed library paths.
		FileInfo file = new FileInfo(filename);
		return file.Exists;
	}
	
	/// <summary>
	/// Recurses depth first, so files from subdirectories come before the directory's own files; a
	/// missing directory yields an empty list.
	/// </summary>
	List<FileInfo> getFiles(DirectoryInfo d)
	{
		List<FileInfo>	all = new List<FileInfo>();
		if (d.Exists)
		{
			DirectoryInfo[] 	dirs = d.GetDirectories();
			foreach(var f in dirs)
			{
				List<FileInfo>	list = getFiles(f);
				if (list != null)
					all.AddRange(list);
			}
			FileInfo[] files = d.GetFiles();
			all.AddRange(files);
		}
		return all;
	}
	#endregion

}
