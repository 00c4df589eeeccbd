/*
 * Downloads versioned data files from a server and caches them in the persistent data folder, with
 * a fallback to the cached copies. A single instance survives scene loads. LoadServerData starts a
 * per-frame state machine. That machine reads the locally saved info list, fetches the remote
 * list, and merges the versions by Id. It then downloads or loads from cache each entry in turn,
 * saves the updated list and new files, and ends in Finished, which fires OnLoaded and
 * OnPostLoaded. If a request runs past the timeout, it restores the local list, loads cached files
 * instead, and still ends in Finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class ServerDataManager : MonoBehaviour 
{
	private enum ServerDataState
	{
		Off,
		NotStarted,
		LoadLocalInfo,
		LoadRemoteInfo,
		LoadData,
		CacheData,
		Finished,
		TimeOut
	}

	#region Singleton
	/// <summary>
	/// The first instance to wake claims this; any later copy destroys its own GameObject in Awake.
	/// </summary>
	private static ServerDataManager m_instance = null;
	public static ServerDataManager Instance { get { return m_instance; } }
	#endregion

	#region Fields
	private const string c_localInfoFilename = "local_data.xml";

	[SerializeField] private ServerMasterData m_masterData;
	[SerializeField] private bool m_enableInEditor = false;
	#endregion

	#region Private Members
	private List<ServerDataInfo> m_remoteInfo;
	private List<ServerDataInfo> m_localBackup;
	
	private ServerDataState m_state = ServerDataState.NotStarted;
	/// <summary>
	/// Seconds since the last request started before LoadRemoteInfo or LoadData gives up and goes
	/// to TimeOut.
	/// </summary>
	private float m_timeOutDuration = 10.0f;

	public System.Action OnLoaded;
	public System.Action OnPostLoaded;

	private bool m_remoteInfoLoadFinished = false;
	/// <summary>
	/// Set by the coroutines when they end, whether or not the download worked; Update polls these
	/// to advance.
	/// </summary>
	private bool m_remoteDataLoadFinished = false;
	private int m_loadDataIndex = 0;
	private bool m_internetAvailable = false;

	private float m_startTime = 0;
	/// <summary>
	/// The request in flight. ChangeState clears it on timeout and on later transitions, and the
	/// coroutines check it after their yield so that they drop a result that arrives late.
	/// </summary>
	private WWW m_activeWWW;
	#endregion

	#region Properties
	/// <summary>
	/// Reads and writes the list held by the master data asset, so the merged list replaces the
	/// asset's list in memory.
	/// </summary>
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
	public bool IsFinished
	{
		get{
			if(m_state == ServerDataState.Finished)
			{
				return true;
			}
			if(m_state == ServerDataState.TimeOut)
			{
				// The TimeOut state lasts only one frame before Update moves on to Finished.
				return true;	// TimeOut is normal, there is a fall back loaded.
			}
			return false;
		}
	}
	#endregion

	#region Builtin Methods
	// Use this for initialization
	void Awake () 
	{
		if (m_instance == null) 
		{
			m_instance = this;
			DontDestroyOnLoad( gameObject );
			m_state = ServerDataState.NotStarted;
		} 
		else 
		{
			Destroy (gameObject);
		}
	}

	public void LoadServerData()
	{
		// A load can also be restarted after a finished run; calls made while a run is in progress
		// are ignored.
		if(m_state == ServerDataState.NotStarted || m_state == ServerDataState.Finished)
		{
			ChangeState(ServerDataState.LoadLocalInfo);
		}
	}
	
	public void DontLoadServerData()
	{
		// Skipping the load still goes through Finished, so OnLoaded and OnPostLoaded fire either
		// way.
		if(m_state == ServerDataState.NotStarted)
		{
			ChangeState(ServerDataState.Finished);
		}
	}
	
	/// <summary>
	/// Runs the entry work for the new state before storing it, so the cases here can still compare
	/// against the previous state.
	/// </summary>
	private void ChangeState( ServerDataState newState )
	{
		switch( newState )
		{
		case ServerDataState.Off:
			break;

		case ServerDataState.LoadLocalInfo:
			m_internetAvailable = Application.internetReachability == NetworkReachability.NotReachable ? false : true;
			Debug.Log( "SERVER DATA - internet reachable " + m_internetAvailable );
			break;

		case ServerDataState.LoadRemoteInfo:
			m_activeWWW = null;
			m_remoteInfoLoadFinished = false;
			m_startTime = Time.realtimeSinceStartup;
			StartCoroutine(LoadRemoteInfoFile());
			break;

		case ServerDataState.LoadData:
			// An index reset only happens when entering LoadData from another state; moving to the
			// next entry re-enters LoadData from LoadData and keeps the index Update has just
			// incremented.
			if(newState != m_state)
			{
				m_loadDataIndex = 0;
			}
			m_activeWWW = null;
			m_remoteDataLoadFinished = false;
			// Each entry gets its own timeout window, counted from when its request begins.
			m_startTime = Time.realtimeSinceStartup;
			StartCoroutine( LoadData() );
			break;

		case ServerDataState.TimeOut:
			Debug.LogError( "SERVER DATA - Time out" );
			if(m_activeWWW != null)
			{
				// Disposing the request and clearing the field makes the still-running coroutine
				// ignore whatever it gets back.
				m_activeWWW.Dispose();
				m_activeWWW = null;
			}
			break;

		case ServerDataState.Finished:
			m_activeWWW = null;
			if(OnLoaded != null)
			{
				OnLoaded();
			}
			if(OnPostLoaded != null)
			{
				OnPostLoaded();
			}
			break;
		default:
			break;
		}
		
		m_state = newState;
		Debug.Log("SERVER DATA : Change State to " + m_state + " " + Time.realtimeSinceStartup);
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch (m_state) 
		{
		case ServerDataState.Off:
			ChangeState( ServerDataState.Finished );
			break;

		case ServerDataState.NotStarted:
			break;
			
		case ServerDataState.LoadLocalInfo:
			LoadLocalInfoFile(); //load local info
			ChangeState(ServerDataState.LoadRemoteInfo);
			break;
		case ServerDataState.LoadRemoteInfo:
			if(m_remoteInfoLoadFinished)
			{
				UpdateLocalInfo();
				ChangeState( ServerDataState.LoadData );
			}
			else if( Time.realtimeSinceStartup - m_startTime > m_timeOutDuration )
			{
				ChangeState( ServerDataState.TimeOut );
			}
			break;

		case ServerDataState.LoadData:
			if(m_remoteDataLoadFinished)
			{
				// go to next data
				m_loadDataIndex++;
				// After the last entry, for example index 3 with three entries, the run moves on
				// to caching.
				if( DataInfo == null || m_loadDataIndex >= DataInfo.Count)
				{
					ChangeState( ServerDataState.CacheData );
				}
				else
				{
					ChangeState( ServerDataState.LoadData );
				}
			}
			else if( Time.realtimeSinceStartup - m_startTime > m_timeOutDuration )
			{
				ChangeState( ServerDataState.TimeOut );
			}
			break;

		case ServerDataState.CacheData:
			{
				//Save the local info
				SaveLocalInfo();

				//Save new data
				foreach( ServerDataInfo info in DataInfo )
				{
					// Only entries downloaded successfully in this run have EncryptedData; entries
					// loaded from cache are not written again.
					if(info.EncryptedData != null)
					{
						// File names come from the downloaded list, so any path that resolves
						// outside the persistent data folder is logged and not written.
						if( IsInDataFolder( info.FullPathFilename ) )
						{
							SaveEncryptedData( info.EncryptedData, info.FullPathFilename );
						}
						else
						{
							Debug.LogError( "SERVER DATA : invalid filename " + info.Filename );
						}
					}
				}
			}
			ChangeState( ServerDataState.Finished );
			break;
		case ServerDataState.TimeOut:	// use local
			// m_localBackup is the list in place before the remote merge, so its entries still
			// hold the versions of the cached files.
			if(m_localBackup != null)
			{
				DataInfo = m_localBackup;
				if(DataInfo != null)
				{
					foreach( ServerDataInfo info in DataInfo )
					{
						LoadCachedData( info );
					}
				}
			}
			ChangeState( ServerDataState.Finished );
			break;
		case ServerDataState.Finished:
			break;
		}
	}
	#endregion

	#region Private Load Methods
	private void LoadLocalInfoFile()
	{
		// The local list is stored through ServerSecurity, so it is read back through
		// ServerSecurity rather than parsed directly.
		string filename = Application.persistentDataPath + "/" + c_localInfoFilename;

		if( System.IO.File.Exists(filename) )
		{
			byte[] data = ServerSecurity.LoadSecureData( filename );
			if(data != null)
			{
				List<ServerDataInfo> info = LoadInfoList( data );
				if(info !=  null)
				{
					DataInfo = info;
				}
			}
		}

		// Even when the file is missing or unreadable, the backup is the master data's current
		// list, which serves as the fallback on timeout.
		m_localBackup = DataInfo;
	}

	private IEnumerator LoadRemoteInfoFile()
	{
		// Without internet reachability no request is made, and the flag is set at once so that
		// the machine continues with the local list.
		if( m_internetAvailable)
		{
			string url = m_masterData.BaseUrl + m_masterData.Url;
			WWW www = new WWW( url );
			m_activeWWW = www;
			yield return www;
			
			if(m_activeWWW != null)
			{
				if (www.isDone && string.IsNullOrEmpty (www.error)) 
				{
					byte[] data = ServerSecurity.LoadSecureData( www.bytes );
					
					if(data != null)
					{
						// m_remoteInfo stays null if either the secured data or the XML can't be
						// read, and UpdateLocalInfo then keeps the local list.
						m_remoteInfo = LoadInfoList( data );
						Debug.Log( "SERVER DATA : " + url + " loaded");
					}
				}
				else if( !string.IsNullOrEmpty(www.error) )
				{
					Debug.LogError( www.error );
				}
			}
		}

		m_remoteInfoLoadFinished = true;
		yield return null;
	}

	/// <summary>
	/// Replaces the local list with the remote one, carrying over the local versions. For example,
	/// local 1.0 and remote 1.5 for the same Id give Version 1.0 and RemoteVersion 1.5, so LoadData
	/// sees a difference and downloads. A remote entry with no local match keeps its own Version,
	/// and its RemoteVersion stays 0.
	/// </summary>
	private void UpdateLocalInfo()
	{
		if( m_remoteInfo != null )
		{
			ServerDataInfo remote;
			foreach(ServerDataInfo info in m_remoteInfo)
			{
				remote = info;
				// Ids are matched ignoring case under the current culture.
				ServerDataInfo local = DataInfo.Find(i => i.Id.Equals(remote.Id, System.StringComparison.CurrentCultureIgnoreCase));
				if( local != null)
				{
					remote.RemoteVersion = remote.Version;
					remote.Version = local.Version;
				}
			}
			DataInfo = m_remoteInfo;
		}
	}	
	
	private IEnumerator LoadData()
	{
		if(m_loadDataIndex < DataInfo.Count)
		{
			ServerDataInfo info = DataInfo[m_loadDataIndex];

			if(info != null)
			{
				Debug.Log ("SERVER DATA : Data " + info.Id + " local " + info.Version + " remote " + info.RemoteVersion);
				
				// Cleared first so that a failed download leaves no data from an earlier run in
				// the entry.
				info.Data = null;
				info.EncryptedData = null;

				if( !info.Disabled && m_internetAvailable && !string.IsNullOrEmpty( info.Url ) )
				{
					// Downloads when the versions differ, when the entry forces updates, or when
					// there is no cached file; otherwise it uses the cached copy.
					if( info.Version != info.RemoteVersion || info.ForceUpdate || !System.IO.File.Exists( info.FullPathFilename) )
					{
						string url = m_masterData.BaseUrl + info.Url;
						WWW www = new WWW( url );
						m_activeWWW = www;
						yield return www;

						if(m_activeWWW != null)
						{
							if (www.isDone && string.IsNullOrEmpty (www.error)) 
							{
								info.Data = ServerSecurity.LoadSecureData( www.bytes );
								if(info.Data !=  null)
								{
									info.EncryptedData = www.bytes;
									// Version advances only after the bytes pass ServerSecurity,
									// so a bad download is retried on the next run.
									info.Version = info.RemoteVersion;
									Debug.Log( "SERVER DATA : (server)" + url + " loaded");
								}
								else
								{
									Debug.LogError( "SERVER DATA : (server)" + url + " invalid format");
								}
								
							}
							else if( !string.IsNullOrEmpty(www.error) )
							{
								Debug.LogError( www.error );
							}
						}
					}
					else
					{
						LoadCachedData( info );
					}
				}
				else
				{
					LoadCachedData( info );
				}
			}
		}
		
		m_remoteDataLoadFinished = true;
		yield return null;
	}

	private void LoadCachedData( ServerDataInfo info )
	{
		//load cache data
		if(!info.Disabled && IsInDataFolder( info.FullPathFilename ) && System.IO.File.Exists( info.FullPathFilename ) )
		{
			info.Data = ServerSecurity.LoadSecureData( info.FullPathFilename );

			if(info.Data !=  null)
			{
				Debug.Log( "SERVER DATA : (cached)" + info.FullPathFilename + " loaded");
			}
			else
			{
				Debug.LogError( "SERVER DATA : (cached)" + info.FullPathFilename + " invalid format");
			}
		}
	}
	#endregion

	#region Private Save Methods
	/// <summary>
	/// Both paths are resolved to full paths first. With root /data, the path /data/../x resolves
	/// to /x and is rejected. The separator added to the root stops /data2/x from matching. Any
	/// exception from resolving the path counts as outside.
	/// </summary>
	private static bool IsInDataFolder( string path )
	{
		try
		{
			string root = Path.GetFullPath( Application.persistentDataPath ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			return Path.GetFullPath( path ).StartsWith( root, System.StringComparison.Ordinal );
		}
		catch (System.Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Writes the bytes as they were downloaded, replacing any existing file at that path.
	/// </summary>
	private void SaveEncryptedData( byte[] encryptedData, string filename )
	{
		Debug.Log( "SERVER DATA : Saving and Encrypt " + filename );

		MemoryStream stream = new MemoryStream(encryptedData);
		StreamWriter writer = new StreamWriter(filename);

		stream.WriteTo( writer.BaseStream );
		writer.Close();
	}
	#endregion

	#region Static Helpers
	private List<ServerDataInfo> LoadInfoList( byte[] data )
	{
		MemoryStream stream = new MemoryStream( data );
		return LoadInfoList( stream );
	}
	
	private List<ServerDataInfo> LoadInfoList( Stream stream )
	{
		// The serializer's type comes from DataInfo, so the master data list must not be null
		// here.
		XmlSerializer serializer = new XmlSerializer( DataInfo.GetType() );
		List<ServerDataInfo> info = null;
		try 
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// With no resolver, the reader does not fetch external resources referenced by the
			// XML.
			settings.XmlResolver = null;
			info = serializer.Deserialize( XmlReader.Create( stream, settings ) ) as List<ServerDataInfo>;
		} 
		catch (System.Exception e) 
		{
			// Any parse failure is logged and produces null; the stream is closed in every case.
			Debug.LogException( e );
		} 
		finally 
		{
			stream.Close();
		}

		return info;
	}	

	private void SaveLocalInfo()
	{
		SaveInfoList( c_localInfoFilename, DataInfo );
	}

	public static void SaveInfoList( string filename, List<ServerDataInfo> info )
	{
		Debug.Log( "SERVER DATA : SaveInfoList " + filename);

		string path = Application.persistentDataPath + "/" + filename;
		
		// A name without the .xml extension gets one, so info and info.xml name the same file.
		if( !path.EndsWith(".xml") )
		{
			path += ".xml";
		}

		XmlSerializer serializer = new XmlSerializer( info.GetType() );

		MemoryStream stream = new MemoryStream();
		try 
		{
			serializer.Serialize( stream, info );
			// The XML bytes go through ServerSecurity before reaching disk, matching how
			// LoadLocalInfoFile reads them back.
			ServerSecurity.SaveSecureData( path, stream.ToArray() );
		
			return;
		} 
		catch (System.Exception e) 
		{			
			// Failures are logged and not rethrown, so callers carry on without knowing whether
			// the save worked.
			Debug.Log( "SERVER DATA : SaveInfoList Exception" );
			Debug.LogException( e );

		} 
		finally 
		{
			stream.Close();
		}
	}
	#endregion

	#region Public Methods
	public List<ServerDataInfo> GetDataByGroup( string groupId )
	{
		// Groups are matched ignoring case under the current culture; a group with no entries
		// gives an empty list.
		var info = from data in DataInfo where data.Group.Equals(groupId, System.StringComparison.CurrentCultureIgnoreCase) select data;
		return info.ToList();
	}

	
	public byte[] GetData( string groupId, string id )
	{
		List<ServerDataInfo> infoList = GetDataByGroup( groupId );
		if( infoList != null)
		{
			return GetData( infoList, id);
		}

		return null;
	}

	public byte[] GetData( string id )
	{
		return GetData( DataInfo, id );
	}

	private byte[] GetData( List<ServerDataInfo> infos, string id )
	{
		ServerDataInfo info = infos.Find(i => i.Id.Equals(id, System.StringComparison.CurrentCultureIgnoreCase));
		// Entries that were not found, that are disabled, or that failed to load all give null.
		if(info != null && info.Data != null && info.Data.Length > 0)
		{
			return info.Data;
		}

		return null;
	}
	#endregion

}
