/*
 * Describes one downloadable data entry: its identity, version, file name and download path, along
 * with in-memory download results. The manager reads and writes lists of these with XmlSerializer;
 * properties marked XmlIgnore, and the read-only FullPathFilename, are left out of that XML.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class ServerDataInfo 
{
	[SerializeField] private float m_version;
	[SerializeField] private string m_group = string.Empty;
	[SerializeField] private string m_id = string.Empty;
	[SerializeField] private string m_filename = string.Empty;

	[SerializeField] private string m_iPhoneUrl = string.Empty;
	[SerializeField] private string m_macOsUrl = string.Empty;

	/// <summary>
	/// When true, LoadData downloads the entry even if its versions match and its cached file
	/// exists.
	/// </summary>
	[SerializeField] private bool m_alwaysUpdate;	// update data everytime, without checking the version
	[SerializeField] private bool m_disabled;	

	#region XmlIgnore
	public bool ForceUpdate { get{ return m_alwaysUpdate; } set{ m_alwaysUpdate = value; } }
	public float Version { get{ return m_version; } set{ m_version = value; } }

	public string Group { get{ return m_group; } set{m_group = value; } }
	public string Id { get{ return m_id; } set{ m_id = value; } }
	public string Filename { get{ return m_filename;} set{ m_filename = value; }}

	/// <summary>
	/// Url and iPhoneUrl share the same backing field; Url is excluded from the XML, so the value
	/// is written only once, under iPhoneUrl.
	/// </summary>
	[XmlIgnore]	public string Url { get{ return m_iPhoneUrl;} set{ m_iPhoneUrl = value; }}
	public string MacOsUrl { get{ return m_macOsUrl;} set{ m_macOsUrl = value; }}
	public string iPhoneUrl { get{ return m_iPhoneUrl;} set{ m_iPhoneUrl = value; }}

	/// <summary>
	/// Kept only in memory; UpdateLocalInfo fills it from the remote list so that LoadData can
	/// compare it with Version.
	/// </summary>
	[XmlIgnore]	public float RemoteVersion { get; set; }
	public bool Disabled { get{ return m_disabled;} set{ m_disabled = value; }}

	[XmlIgnore] private byte[] m_data;
	/// <summary>
	/// Returns null for both a missing array and an empty one, so callers need only a null check.
	/// </summary>
	[XmlIgnore] public byte[] Data { get{ return m_data != null && m_data.Length > 0 ? m_data : null; } set{ m_data = value; } }
	/// <summary>
	/// Raw downloaded bytes, kept so CacheData can write them to disk as they were received.
	/// </summary>
	[XmlIgnore] public byte[] EncryptedData { get; set; }

	public string FullPathFilename { get { return Application.persistentDataPath + "/" + Filename; } }

	#endregion
}
