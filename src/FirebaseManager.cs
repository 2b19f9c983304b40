using UnityEngine;
using Firebase;
using Firebase.Messaging;

public class FirebaseManager : MonoBehaviour {
	/// Firebase initialization status.
	DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
	/// <summary>
	/// Created on first access if none is in the scene, and kept across scene loads.
	/// </summary>
	private static FirebaseManager _Instance = null;

    public static FirebaseManager Instance
    {
		get
        {
			if (!_Instance)
			{
				_Instance = FindObjectOfType(typeof(FirebaseManager)) as FirebaseManager;
				if (!_Instance)
				{
					var obj = new GameObject("FirebaseManager");
					_Instance = obj.AddComponent(typeof(FirebaseManager)) as FirebaseManager;

					DontDestroyOnLoad(obj);
				}
			}
			return _Instance;
		}
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void Init( string topic )
    {
		// Check that all of the necessary dependencies for Firebase are present on the system
		FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
			// ContinueWith runs on a worker thread, so the fields and calls below may run off
			// Unity's main thread.
			dependencyStatus = task.Result;
			// Messaging is hooked up only when every dependency resolved; on any other status
			// there are no handlers and no topic subscription.
			if (dependencyStatus == DependencyStatus.Available) {
                InitializeFirebase( topic );
			} else {
				Debug.LogError( "Could not resolve all Firebase dependencies: " + dependencyStatus);
			}
		});
    }
	
	// Subscribe to messaging events and the given topic.
    void InitializeFirebase( string topic )
    {
      // Handlers are attached before subscribing so an early token or message is not missed.
      // Calling Init twice adds each handler twice.
      FirebaseMessaging.MessageReceived += OnMessageReceived;
      FirebaseMessaging.TokenReceived += OnTokenReceived;
      FirebaseMessaging.Subscribe( topic );
    }

	// Logs the sender, link and data of a received message.
	public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e) {
		Firebase.Messaging.FirebaseNotification noti = e.Message.Notification;
		if(noti != null) {
			
		}
		if (e.Message.From.Length > 0)
			Debug.Log("from: " + e.Message.From);
		if (e.Message.Link != null) {
			Debug.Log("link: " + e.Message.Link.ToString());
		}
		if (e.Message.Data.Count > 0) {
			foreach(System.Collections.Generic.KeyValuePair<string, string> iter in e.Message.Data) {
				Debug.Log("  " + iter.Key + ": " + iter.Value);
			}
		}
	}
	
	// Stores the device token received from Firebase.
	public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token) {
        GameSetting.Instance.SetToken( token.Token );

        // The raw token is logged only in non-product builds.
        if( Network.Instance.GetCompileType() != COMPILE.PRODUCT )
		    Debug.Log("Token ------------------------------> " + token.Token);
    }
}
