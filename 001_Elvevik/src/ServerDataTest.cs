/*
 * A debug GUI with three buttons for loading and saving an info list file and for starting the
 * manager's server load. It also starts that load when the scene begins, so it expects a
 * ServerDataManager to exist already. Loaded lists replace the list in its own master data asset.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class ServerDataTest : MonoBehaviour 
{
	[SerializeField] private ServerMasterData m_masterData;

	public List<ServerDataInfo> DataInfo { 
		get
		{
			return m_masterData.Info;
		}
		set
		{
			m_masterData.Info = value;
		}
	}

	// Use this for initialization
	void Awake () 
	{
	}
	
	// Start is called on the frame when a script is enabled just before any of the Update methods is called the first time.
	void Start () 
	{
		// Requires ServerDataManager.Instance, which is set in that manager's Awake, to exist
		// before this Start runs.
		ServerDataManager.Instance.LoadServerData();
	}
	
	void OnGUI()
	{
		if (GUILayout.Button("Load File", GUILayout.Width(200), GUILayout.Height(80))) 
		{
			LoadLocalInfoFile( "info.xml" );
		}
		
		if (GUILayout.Button("Save File", GUILayout.Width(200), GUILayout.Height(80))) 
		{
			// Goes through the manager's static save, so the file is written through
			// ServerSecurity as info.xml in the persistent data folder.
			ServerDataManager.SaveInfoList( "info.xml", DataInfo );
		}
		
		if (GUILayout.Button("Load Server Data", GUILayout.Width(200), GUILayout.Height(80))) 
		{
			ServerDataManager.Instance.LoadServerData();;
		}	
	}
	
	/// <summary>
	/// Mirrors the manager's local load, but for any file name, and logs when the file is absent; a
	/// file that can't be read leaves DataInfo unchanged.
	/// </summary>
	private void LoadLocalInfoFile( string filename )
	{
		string path = Application.persistentDataPath + "/" + filename;

		if( System.IO.File.Exists(path) )
		{
			byte[] data = ServerSecurity.LoadSecureData( path );
			if(data != null)
			{
				List<ServerDataInfo> info = LoadInfoList( data );
				if(info !=  null)
				{
					DataInfo = info;
				}
			}
		}
		else
		{
			Debug.Log( string.Format( "{0} does not exist", filename ) );
		}
	}	


	private List<ServerDataInfo> LoadInfoList( byte[] data )
	{
		MemoryStream stream = new MemoryStream( data );
		return LoadInfoList( stream );
	}
	
	/// <summary>
	/// Parses with the serializer's default reader, which, unlike the manager's version, sets no
	/// reader settings; errors are logged and give null.
	/// </summary>
	private List<ServerDataInfo> LoadInfoList( Stream stream )
	{
		XmlSerializer serializer = new XmlSerializer( DataInfo.GetType() );
		List<ServerDataInfo> info = null;
		try 
		{
			info = serializer.Deserialize( stream ) as List<ServerDataInfo>;
		} 
		catch (System.Exception e) 
		{
			Debug.LogException( e );
		} 
		finally 
		{
			stream.Close();
		}
		
		return info;
	}
}
