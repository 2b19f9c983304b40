//JSON 헐퍼

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One server call carried on its own GameObject that survives scene loads. Callers add key-value
/// pairs, then JsonAsk or JsonAskFriend builds and hashes the JSON and queues the request. Network
/// drives m_nState, delivers the response through RecvData and finally destroys the object with
/// RemoveRequest.
/// </summary>
public class Request : MonoBehaviour, ICloneable {

	public Request() {	
			
	}
		
	/// <summary>
	/// Copies fields by reference assignment, so the clone shares the source's dictionary, key
	/// list, hash list and JSON nodes. URL is not copied, and Encoding is the Base64 default that
	/// Awake sets on the clone.
	/// </summary>
	public object Clone() {
		var newRequest = new GameObject("RequestClone");
		var request = newRequest.AddComponent<Request>();
		request.m_nCmd = this.m_nCmd;
		request.m_Force = this.m_Force;
		request.m_nState = this.m_nState;
		request.m_szSendBuf = this.m_szSendBuf;
		request.m_szRecvBuf = this.m_szRecvBuf;

    request.m_DataDic = this.m_DataDic;
    request.m_szHash = this.m_szHash;
		request.RecvFun = this.RecvFun;
    request.DoneFun = this.DoneFun;
		request.m_Json = this.m_Json;
    request.m_RecvJson = this.m_RecvJson;
		request.m_Keys = this.m_Keys;
		return request;
	}

	void Awake()
	{
		// Encoding defaults to Base64 until JsonAsk reads the command's encoding.
		// DontDestroyOnLoad keeps a queued request alive across scene changes.
		m_szSendBuf = null;					//보낼 버퍼
		m_szRecvBuf = null;					//받을 버퍼
    m_szHash = new List<string>();
		Encoding = EncodingType.Base64;
		DontDestroyOnLoad(gameObject);	
	}	

  //해당 request를 지운다.
  public void RemoveRequest()
  {
	// Destroys the whole GameObject; Network calls this after RECV or ERROR, and any exception is
	// ignored.
	try{
    Destroy(this.gameObject);    
  	}
	catch(Exception)
	{
	}
  }  

	//암호화 방식을 기록한다.
	public EncodingType Encoding
	{
		get;
		set;
	}

	//URL을 기록한다.
	public String URL
	{
		get;
		set;
	}

	//보낼 버퍼를 string형으로 반환한다.
	public string GetSendBuf()
	{
		return m_szSendBuf;
	}

  //Json 형식으로 반환한다.
  public SimpleJSON.JSONNode GetRecvBuf()
  {
    return m_RecvJson;
  }

  //이 request의 상태를 변경한다.
	public void SetState(int state) {
		m_nState = state;
	}

	//이 request의 상태를 반환한다. 
	public int GetState() {
		return m_nState;
	}
  public void JsonInsertInt(int nValue, string key)
  {
    // Dictionary.Add throws on a repeated key. m_Keys records insertion order, which fixes the
    // order of the JSON fields and of the hash input.
    m_DataDic.Add(key, nValue.ToString());
    m_Keys.Add(key);
  }
	public void JsonInsertFloat(float fValue, string key)
	{
    m_DataDic.Add(key, fValue.ToString());
    m_Keys.Add(key);
	}
  public void JsonInsertDouble(double dValue, string key)
  {
    m_DataDic.Add(key, dValue.ToString());
    m_Keys.Add(key);
  }
	public void JsonInsertString(string szValue, string key)
	{
    m_DataDic.Add(key, szValue);
    m_Keys.Add(key);
	}

	/// <summary>
	/// Rebuilds the JSON and the hash value list in key insertion order; for example, inserting a=1
	/// then b=x gives the hash values "1" and "x".
	/// </summary>
	public void Generator()
	{
		m_Json = new SimpleJSON.JSONClass();
    m_szHash.Clear();
		foreach (string key in m_Keys)
		{
			m_Json.Add (key, m_DataDic[key]);
      m_szHash.Add(m_DataDic[key]);
		}
	}

  public void ChangeKey(string key)
  {
    // Writes through the dictionary only. The new value reaches the JSON only if session_key was
    // already added to m_Keys by an insert, and only once Generator runs again.
    m_DataDic["session_key"] = key;
  }

	//Json을 보낸다.
	public void JsonAsk()
	{
    // m_nCmd must be set before this call, because it selects the path, encoding and response
    // parser.
    Network.Instance.Loading();
		Generator ();
    m_nState = (int)Network.NETWORK_STATE.WAIT;
		ModelManager manager = ModelManager.Instance;
		URL = manager.GetServerPath (m_nCmd);
		Encoding = manager.GetEncoding (m_nCmd);
    RecvFun = manager.ParseReponse;
    // Hashes the values joined with "|", for example "1|x". The hash is added after the values, so
    // it is not part of its own input.
    string hash = Crypt.SHA1_HASH(string.Join("|", m_szHash.ToArray()));
    m_Json["hash"] = hash;
    m_szSendBuf = m_Json.ToString ();
		Network.Instance.Push (this, m_Force);
	}

	public void SetForce(bool force) 
	{
		m_Force = force;
	}

	/// <summary>
	/// Same build steps as JsonAsk, but with no loading indicator. It goes to the friend queue,
	/// which has no duplicate-command check.
	/// </summary>
	public void JsonAskFriend(Cmds nCmd)
	{
		m_nCmd = nCmd;
		Generator ();
		m_nState = (int)Network.NETWORK_STATE.WAIT;
		ModelManager manager = ModelManager.Instance;
		URL = manager.GetServerPath (m_nCmd);
		Encoding = manager.GetEncoding (m_nCmd);
		RecvFun = manager.ParseReponse;
    string hash = Crypt.SHA1_HASH(string.Join("|", m_szHash.ToArray()));
    m_Json["hash"] = hash;
    m_szSendBuf = m_Json.ToString ();
		Network.Instance.PushFriend (this);
	}

	//Json 받기
	// SetState의 후처리를 한다.
	public void RecvData(string str)
	{
    Network.Instance.DeleteLoading();
		// ERROR here means the payload came from Network.SetError, which is always Base64,
		// whatever the request's encoding.
		if(m_nState == (int)Network.NETWORK_STATE.ERROR)
		{
			m_szRecvBuf = Crypt.DecodeFrom64(str);
			m_RecvJson = SimpleJSON.JSONNode.Parse(m_szRecvBuf);
		}
		else
		{
			// An encoding other than these two leaves the previous received buffer and JSON in
			// place.
			switch(Encoding)
			{
			case EncodingType.Base64:
				{
					m_szRecvBuf = Crypt.DecodeFrom64(str);
					m_RecvJson = SimpleJSON.JSONNode.Parse(m_szRecvBuf);
				}		
				break;
			case EncodingType.Rijndael:
				{
					m_szRecvBuf = Crypt.DecryptRJ256(str);
					m_RecvJson = SimpleJSON.JSONNode.Parse(m_szRecvBuf);
				}
				break;
			}
		}
    // The callback runs while the state is still SEND or ERROR. If it throws, RECV is not set
    // here; WaitForRequest's catch sets it instead.
    RecvFun(this);
		SetState ((int)Network.NETWORK_STATE.RECV);
	}

  /// <summary>
  /// The command selects the server path and encoding and is the key for the duplicate check in
  /// Network.Push.
  /// </summary>
  public Cmds m_nCmd;
	public bool m_Force = false;
	/// <summary>
	/// Holds a Network.NETWORK_STATE value stored as an int.
	/// </summary>
	int m_nState;							//현재 상태
	String m_szSendBuf;					//보낼 전문	
	String m_szRecvBuf;					//받은 전문
  public List<string> m_szHash;
  //딜리게이트 파싱함수
  public DeleFunc RecvFun;
  public DoneFunc DoneFun;

  SimpleJSON.JSONNode m_Json;
  SimpleJSON.JSONNode m_RecvJson;
  	public Dictionary<string,string> m_DataDic = new Dictionary<string, string>();
	public List<string> m_Keys = new List<string> ();
};
