/*
 * Holds game paths and the service URL, filled from an XML document with a single
 * server-configuration element; the private constructor lets Singleton<GameConfiguration> create
 * the one instance.
 */
using System;
using System.Xml;
using UnityEngine;

public class GameConfiguration {
	/// <summary>
	/// Path for game.
	/// </summary>
	protected String m_gamePath;
	
	/// <summary>
	/// Path for data.
	/// </summary>
	private String m_dataPath;
	
	/// <summary>
	/// Service Url.
	/// </summary>
	protected String m_serviceUrl;
	
	private String m_introVideo;
	private String m_introImage;
	public float IntroImageTimer = 10f;
	
	
	private GameConfiguration() {
		m_serviceUrl = string.Empty;
	}

	public String GamePath {
		get {
			if (string.IsNullOrEmpty(m_gamePath)) {
				switch (Application.platform) {
					case RuntimePlatform.OSXEditor:
					case RuntimePlatform.OSXPlayer:
					case RuntimePlatform.WindowsPlayer:
					case RuntimePlatform.WindowsEditor:
					case RuntimePlatform.LinuxPlayer:
						m_gamePath = "file://";
						break;
				}
				m_gamePath = m_gamePath + Application.dataPath + "/";
			}

			return m_gamePath;
		}
	}
	
	public String DataPath {
		get {
			// Falls back to GamePath when no data-path was configured.
			if (string.IsNullOrEmpty(m_dataPath)) {
				return GamePath;
			}
			return m_dataPath;
		}
	}
	
	public String ServiceUrl {
		get {
			return m_serviceUrl;
		}
	}
	
	public String IntroVideo {
		get { return DataPath + "intro.ogg"; }
	}
	
	public String IntroImage { 
		get { return DataPath + "intro.jpg"; }
	}

	
	public Boolean LoadFromXml(String p_xmlData) {
		if (!this.ParseServerInformation(p_xmlData)) {
			return false;
		}
		return true;
	}

	protected Boolean ParseServerInformation(String p_xmlData) {
    try {
	    XmlDocument xmlDoc = new XmlDocument();
	    // A null resolver stops the parser from fetching external resources.
	    xmlDoc.XmlResolver = null;
	    //Load Xml Into Object
	    xmlDoc.LoadXml(p_xmlData);
	    //Get Page Nodes
	    XmlNodeList serverConfiguration = xmlDoc.GetElementsByTagName("server-configuration");
	    // Exactly one server-configuration element is required; none or several fail the load.
	    if (serverConfiguration.Count != 1) {
				return false;
			}
	
	    foreach(XmlNode conf in serverConfiguration[0].ChildNodes) {
				if(conf.Name.Equals("server-base-address")) {
					m_serviceUrl = conf.InnerText;
				}
				else if(conf.Name.Equals("data-path")) {
					m_dataPath = conf.InnerText;
				}
				else if(conf.Name.Equals("intro-image-timer-sec")) {
					// float.Parse uses the current culture; a value it cannot read throws, which
					// is caught below and fails the load, but fields set earlier keep their new
					// values.
					IntroImageTimer = float.Parse(conf.InnerText);
				}
	    }
    }
    catch(Exception e) {
      Debug.LogError("Failed to parse server information:\n" + p_xmlData + "\n" + e.Message + "\n" + e.StackTrace);
			return false;
    }

		return true;
	}
}
