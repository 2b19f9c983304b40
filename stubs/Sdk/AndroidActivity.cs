// Stand-in for the game's Android activity plugin: answers only the calls the game waits on, by a message to the named object on the next frame, as the device would; every other call does nothing.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;

public static class AndroidActivity
{
	public static readonly List<string> Calls = new List<string>();

	// The store: purchases are unpaid unless a test's own call pays the next one; the paid purchases not consumed
	// yet (their purchase data), which the inventory check reports, oldest first; the one last sent to the game.
	static bool s_PayNext, s_PendNext;
	static readonly List<string> s_Owned = new List<string>();
	static string s_Sent;

	public static void Install()
	{
		AndroidJavaObject.Device = Answer;
		s_PayNext = false;
		s_Owned.Clear();
	}

	// A test's own call: the next purchase is paid, answered at once, or, pending, paid only later, so that the
	// game hears of it at its next inventory check.
	public static void PayNext(bool pending)
	{
		s_PayNext = true;
		s_PendNext = pending;
	}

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
			case "Purchase": Purchase((string)args[0], (string)args[1]); break;
			// The oldest paid purchase, else nothing pending; a confirmed one is consumed.
			case "PurchaseInventory":
				if (s_Owned.Count > 0) SendReceipt(s_Owned[0]);
				else Send("IAP", "DoneCheckInventory", null);
				break;
			case "PurchaseConfirm":
				s_Owned.Remove(s_Sent);
				Send("IAP", "SuccessConfirm", "");
				break;
		}
		return null;
	}

	// Unpaid (the game's cancel), else paid for the order's payload and answered with its receipt, or left
	// pending as a cancel of the purchase screen.
	static void Purchase(string productId, string payload)
	{
		if (!s_PayNext)
		{
			Send("IAP", "Cancel", "unpaid");
			return;
		}
		s_PayNext = false;
		string data = new JsonObject
		{
			["orderId"] = "GPA." + Guid.NewGuid().ToString("N"),
			["productId"] = productId,
			["developerPayload"] = payload,
		}.ToJsonString();
		s_Owned.Add(data);
		if (s_PendNext) Send("IAP", "Cancel", "pending");
		else SendReceipt(data);
	}

	// {purchaseData, dataSignature} to IAP.Confirm; the signature is Base64 of the data's SHA1.
	static void SendReceipt(string data)
	{
		s_Sent = data;
		string signature = Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(data)));
		Send("IAP", "Confirm", new JsonObject { ["purchaseData"] = data, ["dataSignature"] = signature }.ToJsonString());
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
