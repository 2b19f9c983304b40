// Stand-in for the game's Android activity plugin: answers only the calls the game waits on, by a message to the named object on the next frame, as the device would; every other call does nothing.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

public static class AndroidActivity
{
	public static readonly List<string> Calls = new List<string>();

	public static void Install() { AndroidJavaObject.Device = Answer; }

	static object Answer(string className, string method, object[] args)
	{
		Calls.Add(method);
		switch (method)
		{
			case "CheckPermission": return true;
			// The sign-in SDK: a session found hands over the account's profile, none shows its button (the guest path);
			// the login tap signs the sign-in stand-in's account in, the logout ends its session.
			case "ObnenixSession": Send("ObnenixSDKManager", "ObnenixCallBack", Servers.Hosts.Notice.SignedIn(Obnenix) ? Profile(Servers.Hosts.Notice.Account) : "show_button"); break;
			case "ObnenixLogin": Send("ObnenixSDKManager", "ObnenixCallBack", Profile(Servers.Hosts.Notice.SignIn(Obnenix))); break;
			case "ObnenixLogOut":
				Servers.Hosts.Notice.SignOut(Obnenix);
				Send("ObnenixSDKManager", "ObnenixLogoutCallBack", "");
				break;
			// No store account: a purchase comes back unpaid, and there is nothing pending.
			case "Purchase": Send("IAP", "Cancel", "unpaid"); break;
			case "PurchaseInventory": Send("IAP", "DoneCheckInventory", null); break;
		}
		return null;
	}

	const string Obnenix = "obnenix";

	// The profile as ObnenixSDKManager.SetUserInfo reads it.
	static string Profile(JsonObject account)
	{
		return new JsonObject { ["accesstoken"] = account["token"].DeepClone(), ["gameid"] = account["id"].DeepClone(), ["nickname"] = account["nickname"].DeepClone(), ["thumbnail"] = account["thumbnail"].DeepClone() }.ToJsonString();
	}

	static void Send(string objectName, string methodName, string value)
	{
		Engine.Post(() =>
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) return;
			if (value == null) go.SendMessage(methodName);
			else go.SendMessage(methodName, value);
		});
	}
}
