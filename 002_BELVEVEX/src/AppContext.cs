/*
 * Builds the app's version string at startup from two text resources. It then sends that string to
 * a label, an optional dev console, the file log and the MGS client. Awake stores this component
 * in the static Instance so other code can reach it. The label's visibility is saved under the
 * "ShowVersion" pref: Start restores it, and ToggleVersion flips and saves it.
 */
using UnityEngine;
using Elvevik.MGS.MGSClient;

public class AppContext : MonoBehaviour {
    public string CurrentVersion {get; private set;}

    [SerializeField]
    private UILabel m_buildNumberLabel;

    [SerializeField]
    private ConsoleManager m_devConsole;

    public static AppContext Instance {get; private set;}

    // Use this for initialization
    public void Awake () {
        Instance = this;
	}

    public void Start() {
        TextAsset changelist = Resources.Load("Version/CL", typeof(TextAsset)) as TextAsset;
        TextAsset version = Resources.Load("Version/Version", typeof(TextAsset)) as TextAsset;
        // Version text comes first, then the changelist text with no separator, so "1.2." plus
        // "345" gives "1.2.345".
        string version_string = BuildVersionString(version,changelist);

        m_buildNumberLabel.text = version_string;
        CurrentVersion = version_string;

		if( m_devConsole != null )
		{
	        m_devConsole.Print(version_string, Color.red);			
		}

        FileLogger.Instance.Log( version_string, FileLogger.LogLevel.STARTUP );
        MGS.Instance.ClientVersion = version_string;

        // Check to see if we should show the version string
        bool showVersion = SDDPrefs.HasKey("ShowVersion") == true ? (SDDPrefs.GetInt("ShowVersion", 0) == 1) : false;
        // The label stays hidden unless the pref exists and equals 1.
        m_buildNumberLabel.gameObject.SetActive(showVersion);
    }

    public void ToggleVersion() {
        // The label's current active state is the source of truth, so the saved pref is the
        // inverse of what is showing now.
        bool showVersion = !m_buildNumberLabel.gameObject.activeSelf;	
        SDDPrefs.SetInt("ShowVersion", showVersion ? 1 : 0);

        m_buildNumberLabel.gameObject.SetActive(showVersion);
    }

    public static string BuildVersionString(TextAsset version, TextAsset cl) {
        string version_string = string.Empty;

        if (version != null && !string.IsNullOrEmpty(version.text)) {version_string += version.text;}
        // A null or empty changelist is replaced by the machine name plus " local". A missing
        // version only contributes nothing.
        if (cl != null && !string.IsNullOrEmpty(cl.text)) {version_string +=cl.text;}
        else {version_string += System.Environment.MachineName + " local";}

        return version_string;
    }

    /// <summary>
    /// Uses the same order and fallback but reads files. Only file existence is checked, so an
    /// empty changelist file adds nothing instead of the machine-name fallback.
    /// </summary>
    public static string GetVersionString(string versionFilePath, string changeListFilePath) {
        string version_string = string.Empty;

        Debug.Log("versionFilePath: " + versionFilePath);

        if (System.IO.File.Exists(versionFilePath)) {
            version_string += System.IO.File.ReadAllText(versionFilePath);
        }

        Debug.Log("CLFilePath: " + changeListFilePath);

        if (System.IO.File.Exists(changeListFilePath)) {
            version_string += System.IO.File.ReadAllText(changeListFilePath);
        }
        else {
            version_string += System.Environment.MachineName + " local";
        }

        Debug.Log("Version String: " + version_string);
        return version_string;
    }
}
