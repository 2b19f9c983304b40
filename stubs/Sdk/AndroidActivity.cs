// Stand-in for the game's Android activity plugin: answers only the calls the game waits on, by a message to the named object on the next frame, as the device would; every other call does nothing.
using System.Collections.Generic;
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
			// No sign-in session on this device: the sign-in SDK shows its button, so the guest path.
			case "ObnenixSession":
			case "ObnenixLogin": Send("ObnenixSDKManager", "ObnenixCallBack", "show_button"); break;
			// No store account: a purchase comes back unpaid, and there is nothing pending.
			case "Purchase": Send("IAP", "Cancel", "unpaid"); break;
			case "PurchaseInventory": Send("IAP", "DoneCheckInventory", null); break;
		}
		return null;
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
