/*
 * Asset holding the default info list, the server base address and the remote list's path; the
 * manager requests BaseUrl joined with Url.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerMasterData : ScriptableObject
{
	[SerializeField] private List<ServerDataInfo> m_info;
	[SerializeField] private string m_baseUrl = "http://cdn.example/IOSBoomTanks/";
	[SerializeField] private string m_remoteInfoUrl = string.Empty;

	public string BaseUrl
	{
		get
		{
			return m_baseUrl;
		}
	}
	
	public string Url
	{
		get
		{
			return m_remoteInfoUrl;
		}
	}

	public List<ServerDataInfo> Info { get{ return m_info; } set{ m_info = value; } }
}
