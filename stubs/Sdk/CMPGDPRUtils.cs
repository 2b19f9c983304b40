// Stand-in for the CMP GDPR consent SDK wrapper: the device is not in a GDPR country, so no dialog is shown and nothing is agreed; records calls.
using System.Collections.Generic;

public class CMPGDPRUtils
{
	public static readonly List<string> Calls = new List<string>();
	static CMPGDPRUtils s_Instance;

	public static CMPGDPRUtils Instance { get { return s_Instance ?? (s_Instance = new CMPGDPRUtils()); } }

	public static void Initialize()
	{
		Calls.Add("Initialize");
		if (s_Instance == null) s_Instance = new CMPGDPRUtils();
	}

	public bool checkIsGDPREnforcedCountry() { return false; }

	public bool checkIfGDPRAgreedPolicyUpdates() { return false; }

	public void showGDPRDialog(string callbackObjectName) { Calls.Add("showGDPRDialog " + callbackObjectName); }

	public void setGDPRAgreedAdStayInformed(bool agreed) { Calls.Add("setGDPRAgreedAdStayInformed " + agreed); }
}
