/*
 * Picks a rendering quality level from the GPU name, CPU core count, video memory and screen size,
 * then caches it in static state. The GPU name is matched against per-vendor tables to get a base
 * pixel rate. That rate is scaled by cores and memory, then divided by screen megapixels into a
 * score that is compared with two marks. The first call to any public getter fixes the level for
 * later calls.
 */
using UnityEngine;
using System;

public class RalletecQualityLevel {

	/// <summary>
	/// A score must be strictly above a mark to reach that level.
	/// </summary>
	private const int m_highMark = 800;
	private const int m_mediumMark = 500;
	/// <summary>
	/// -1 means not yet computed; setting it back to -1 makes the next call recompute, and
	/// ForceHighQuality yields 3.
	/// </summary>
	public static int m_iQualityLevel = -1;	//0 low
												//1 medium
												//2 high
	private static int[] m_adrenoID = new int[]{200,205,220,225,305,320,330,420};
	/// <summary>
	/// Each ID array is parallel to the rate array after it and must stay ascending, since GetIndex
	/// takes the first ID not below the parsed number.
	/// </summary>
	private static int[] m_adrenoPixelRate = new int[]{245,245,532,800,800,3200,3600,4000};
	private static int[] m_maliID = new int[]{400};
	private static int[] m_maliPixelRate = new int[]{1600};
	private static int[] m_powerVRID = new int[]{520,530,531,535,540,543,544,545,554};
	private static int[] m_powerVRPixelRate = new int[]{100,200,200,400,1000,1000,1000,2000,4000};
	private static int[] m_tegraVRID = new int[]{2,3,4};
	private static int[] m_tegraPixelRate = new int[]{245,800,1000};

	private static bool m_bInit = false;
	private static int m_iFillRate = 0;
	private static int m_iCPUCount = 0;
	private static int m_iVideoMemory = 0;
	private static int m_iShaderLevel =0;

	public static bool ForceHighQuality = false;
	private static int m_iScreenWidth;
	private static int m_iScreenHeight;

	/// <summary>
	/// Only the first digit run decides: for "adreno 306" the first ID &gt;= 306 is 320, index 5. A
	/// number above every ID gives the last index, and a name without digits gives 0.
	/// </summary>
	private static int GetIndex(string a_name,int[] a_id){
		System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex( "\\d+" );
		System.Text.RegularExpressions.MatchCollection result = re.Matches( a_name );

		foreach (System.Text.RegularExpressions.Match match in result) {
			string str = match.Groups[0].ToString();
			int id = -1;
			
			try{
				// A run too long for int fails to parse and leaves -1, which maps to index 0.
				id = int.Parse(str);
			}catch{
				
			}
			for (int i=0;i<a_id.Length;++i){
				if(a_id[i]>=id){
					return (i);
				}
			}
			if(a_id[a_id.Length-1]<id){
				return (a_id.Length-1);
			}
		}
		return 0;
	}

	private static int GetPixelRate(string a_name,int[] a_id,int[] a_rate){
		int vIndex = GetIndex(a_name,a_id);
		return a_rate[vIndex];
	}

	public static EQualityLevel GetQualityLevel(int a_iPixelRate){
		if (m_iQualityLevel==-1){
			if(!m_bInit){
				// Start runs this calculation once from the device name; this call then recomputes
				// with a_iPixelRate, and that result is kept.
				Start();
			}
			m_iFillRate = a_iPixelRate;
			m_iCPUCount = SystemInfo.processorCount;
			m_iVideoMemory = SystemInfo.graphicsMemorySize;
			m_iShaderLevel = SystemInfo.graphicsShaderLevel;
			if (m_iCPUCount<=1){
				m_iFillRate = 0;
			}

			if (m_iCPUCount >=6){
				m_iFillRate *=3;
			}else if (m_iCPUCount >=3){
				m_iFillRate *=2;
			}

			if (m_iVideoMemory >=400){
				m_iFillRate*=2;
			}else if (m_iVideoMemory <=128){
				m_iFillRate = m_iFillRate / 2;
			}

			// Example: 1280x720 gives about 0.59; a rate of 800 with 4 cores and 512 MB becomes
			// 3200, scoring about 5400, so level 2.
			float vPixels = m_iScreenWidth * m_iScreenHeight*0.64f/1000000f;
			float vScore = m_iFillRate/vPixels;
			if (ForceHighQuality){
				m_iQualityLevel = 3;
			}else if (vScore>m_highMark){
				m_iQualityLevel = 2;
			}else if(vScore>m_mediumMark){
				m_iQualityLevel = 1;
			}else{
				m_iQualityLevel = 0;
			}		
		}
		return (EQualityLevel)m_iQualityLevel;
	}
	
	public static EQualityLevel GetQualityLevel(){
		return GetQualityLevel(GetPixelRate(SystemInfo.graphicsDeviceName.ToLower()));
	}
	
	public static int GetQualityLevelInt(){
		return GetQualityLevelInt(GetPixelRate(SystemInfo.graphicsDeviceName.ToLower()));
	}

	/// <summary>
	/// Same calculation as GetQualityLevel(int), sharing its cache, but returns the int.
	/// </summary>
	public static int GetQualityLevelInt(int a_iPixelRate){
		if (m_iQualityLevel==-1){
			if(!m_bInit){
				Start();
			}

			m_iFillRate = a_iPixelRate;
			m_iCPUCount = SystemInfo.processorCount;
			m_iVideoMemory = SystemInfo.graphicsMemorySize;
			m_iShaderLevel = SystemInfo.graphicsShaderLevel;
			if (m_iCPUCount<=1){
				m_iFillRate = 0;
			}

			if (m_iCPUCount >=6){
				m_iFillRate *=3;
			}else if (m_iCPUCount >=3){
				m_iFillRate *=2;
			}

			if (m_iVideoMemory >=400){
				m_iFillRate*=2;
			}else if (m_iVideoMemory <=128){
				m_iFillRate = m_iFillRate / 2;
			}

			float vPixels = m_iScreenWidth * m_iScreenHeight*0.64f/1000000f;
			float vScore = m_iFillRate/vPixels;
			if (ForceHighQuality){
				m_iQualityLevel = 3;
			}else if (vScore>m_highMark){
				m_iQualityLevel = 2;
			}else if(vScore>m_mediumMark){
				m_iQualityLevel = 1;
			}else{
				m_iQualityLevel = 0;
			}		
		}
		return m_iQualityLevel;
	}
	
	/// <summary>
	/// An unknown name gives rate 0, so the level is low unless forced.
	/// </summary>
	private static int GetPixelRate(string a_name){
		if (a_name.Contains("adreno")){
			return GetPixelRate(a_name,m_adrenoID,m_adrenoPixelRate);
		}else if (a_name.Contains("sgx")){
			return GetPixelRate(a_name,m_powerVRID,m_powerVRPixelRate);
		}else if (a_name.Contains("mali")){
			return GetPixelRate(a_name,m_maliID,m_maliPixelRate);
		}else if (a_name.Contains("tegra")){
			return GetPixelRate(a_name,m_tegraVRID,m_tegraPixelRate);
		}
		return 0;
	}
	
	private static void Init(){
		if (!m_bInit){
			// Screen size is read once, so later resolution changes do not alter the score.
			m_iScreenWidth = Screen.width;
			m_iScreenHeight = Screen.height;
			m_bInit = true;
		}
	}

	private static void Start(){
		Init();
		
		int result = 0;

		result = (int)GetQualityLevel(GetPixelRate(SystemInfo.graphicsDeviceName.ToLower()));
		if (ForceHighQuality) {
			result = 3;
		}
		m_iQualityLevel = result;
	}

	private void Update () {}
}
