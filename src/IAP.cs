/*
 * Runs an in-app purchase through the Android activity and the game server. Purchase records the
 * callback and product details, shows the loading indicator and asks the native side to buy.
 * Confirm then forwards the store's purchase data and signature to the server. RecvPurchaseConfirm
 * acknowledges the purchase natively and runs the callback, and SuccessConfirm closes the open
 * shop popup. Error and Cancel end the flow with a null callback and a cancel packet. Each path
 * that finishes ends in DeleteIAP, which destroys this object, so its fields last for one purchase
 * only.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using System;

public class IAP : MonoBehaviour 
{
	/// <summary>
	/// Native functions linked into iOS builds, hence the __Internal library name.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void Purchase_iOS(string pid, string payload);

	[DllImport ("__Internal")]
	private static extern void PurchaseConfirm_iOS();

	[DllImport ("__Internal")]
	private static extern void PurchaseInventory_iOS();

	private static IAP				_instance									= null;
	/// <summary>
	/// Returns any IAP already in the scene, otherwise creates a GameObject named IAP to host a new
	/// one; after DeleteIAP the next access builds a fresh object.
	/// </summary>
	public static IAP Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance 							= FindObjectOfType(typeof(IAP)) as IAP;
			}
			
			if( _instance == null )
			{
				GameObject kObj 					= new GameObject("IAP");
				_instance							= kObj.AddComponent(typeof(IAP)) as IAP;
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Checks for a live instance without creating one, unlike Instance.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null) 
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Invoked with the server response on a confirmed purchase, and with null on error, cancel or
	/// a rejected confirm.
	/// </summary>
	public IapFunc					SuccessFunc									= null;
	
	private string					m_PayLoad									= string.Empty;
	private string					m_ProductName								= string.Empty;

	private string					m_Pid										= string.Empty;

	private string					m_Version									= string.Empty;
	private double					m_Price										= 0;

	private Dictionary<string, object> logParams = new Dictionary<string, object>();

	/// <summary>
	/// Clearing the static reference lets Instance create a new object once this one is destroyed.
	/// </summary>
	void OnDestroy()
	{
		_instance 								= null;
	}

	/// <summary>
	/// Asks the native side to handle pending purchases; with no Android activity, as in the
	/// editor, the object is torn down at once.
	/// </summary>
	public void PurchaseInventory(IapFunc func)
	{
		SuccessFunc								= func;

		if (Network.Instance.GetActivity () != null) 
		{
			Network.Instance.GetActivity ().CallStatic ("PurchaseInventory");
		}
		else
		{
			DeleteIAP ();
		}
	}

	public void DoneCheckInventory()
	{
		// 게임시작하자마자 pending중인걸 처리하는 로직. 즉, Confirm패킷을 보내줬기 때문에 여기서는 그냥 지워주면 됨.
		DeleteIAP ();	
	}

	/// <summary>
	/// Version, product id and price are kept for the analytics and logs sent later in the flow;
	/// the payload is sent back in a cancel packet if the purchase fails.
	/// </summary>
	public void Purchase(InappShopV2 shop, string payload, string pid, IapFunc func)
	{
		Network.Instance.Loading ();

		SuccessFunc								= func;
		m_PayLoad								= payload;

		m_Pid 									= pid;

		m_Version = shop.Version;
		m_ProductName = shop.ProductId;
		m_Price = shop.Price;

		if (Network.Instance.GetActivity () != null) 
		{
			Network.Instance.GetActivity ().CallStatic ("Purchase", new object[]{pid , payload});
		}
		else
		{
			DeleteIAP ();
		}
	}

	/// <summary>
	/// Only the first open popup in this order is told the purchase ended. Exceptions from the
	/// callback are swallowed, so teardown and the cancel packet still happen.
	/// </summary>
	public void Error(string str)
	{
		if (StoreDisplayPopup.IsCreatedInstance ()) 
		{
			GameAnalyticsManager.Instance.GAPurchaseNormalLog("purchase fail");

			StoreDisplayPopup.Instance.DoneBuy();
		}
		else if (SpecialStorePopup.IsCreatedInstance ()) 
		{
			GameAnalyticsManager.Instance.GAPurchaseSpecialLog("purchase fail");

			SpecialStorePopup.Instance.DoneBuy();
		}
		else if (CheerUpShopPopup.IsCreatedInstance ()) 
		{
			CheerUpShopPopup.Instance.DoneBuy();
		}

		if (SuccessFunc != null) 
		{
			try 
			{
				SuccessFunc (null);
			}
			catch 
			{
			}
		}

		// Destroy takes effect at the end of the frame, so the fields read below are still set;
		// the cancel request lives on its own GameObject.
		DeleteIAP ();

		// Code 2 marks an error, against 1 for a user cancel.
		SendShopCancelPacket(2);

		logParams.Clear();
		logParams.Add("Purchase Version", m_Version);
		logParams.Add("Purchase ItemID", m_ProductName);
		GameLog.Instance.LogEvent("Purchase Error", logParams);
	}

	/// <summary>
	/// Same steps as Error, with a different analytics label, cancel code and log event name.
	/// </summary>
	public void Cancel(string str)
	{
		if (StoreDisplayPopup.IsCreatedInstance ()) 
		{
			GameAnalyticsManager.Instance.GAPurchaseNormalLog("click close");

			StoreDisplayPopup.Instance.DoneBuy();
		}
		else if (SpecialStorePopup.IsCreatedInstance ()) 
		{
			GameAnalyticsManager.Instance.GAPurchaseSpecialLog("click close");

			SpecialStorePopup.Instance.DoneBuy();
		}
		else if (CheerUpShopPopup.IsCreatedInstance ()) 
		{
			CheerUpShopPopup.Instance.DoneBuy();
		}

		if (SuccessFunc != null) 
		{
			try 
			{
				SuccessFunc (null);
			}
			catch 
			{
			}
		}

		DeleteIAP ();

		SendShopCancelPacket(1);

		logParams.Clear();
		logParams.Add("Purchase Version", m_Version);
		logParams.Add("Purchase ItemID", m_ProductName);
		GameLog.Instance.LogEvent("Purchase Cancel", logParams);
	}

	/// <summary>
	/// Expects JSON with purchaseData and dataSignature fields, both sent on to the server under
	/// the SHOP_ANDROID command.
	/// </summary>
	public void Confirm(string purchaseData)
	{
		SimpleJSON.JSONNode attr 			= SimpleJSON.JSON.Parse (purchaseData);

		SendPurchaseConfirm_Android(attr["purchaseData"], attr["dataSignature"]);
	}

	/// <summary>
	/// Removes the loading indicator and destroys this object, ending the flow.
	/// </summary>
	private void DeleteIAP()
	{
		Network.Instance.DeleteLoading ();

		Destroy (gameObject);
	}

	// Android 구매완료
	private void SendPurchaseConfirm_Android(string purchaseData, string dataSignature)
	{
		GameObject		kObj												= new GameObject ("Request");
		Request			request												= kObj.AddComponent<Request> ();
		
		request.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
		request.JsonInsertString (dataSignature, "signature");
		request.JsonInsertString (purchaseData, "purchase");
		request.DoneFun 													= RecvPurchaseConfirm;
		request.m_nCmd														= Cmds.SHOP_ANDROID;
		request.SetForce (true);
		
		VirtualServer.Instance.PushPacket (request);
	}

	// iOS 구매완료
	private void SendPurchaseConfirm_IOS(string receipt, string payload)
	{
		ModelManager	kModelManager										= ModelManager.Instance;
		
		GameObject		kObj												= new GameObject ("Request");
		Request			request												= kObj.AddComponent<Request> ();
		
		request.JsonInsertString (kModelManager.GetSessionKey (), "session_key");
		request.JsonInsertString (receipt, "receipt");
		request.JsonInsertString (payload, "payload");
		request.DoneFun 													= RecvPurchaseConfirm;
		request.m_nCmd														= Cmds.SHOP_IOS;
		request.SetForce (true);
		
		VirtualServer.Instance.PushPacket (request);
	}

	// WEBGL 구매완료
	private void SendPurchaseConfirm_WEBGL(string data)
	{
		ModelManager	kModelManager										= ModelManager.Instance;
		
		GameObject		kObj												= new GameObject ("Request");
		Request			request												= kObj.AddComponent<Request> ();
		
		request.JsonInsertString (kModelManager.GetSessionKey (), "session_key");
		request.JsonInsertString (data, "purchase");
		request.DoneFun 													= RecvPurchaseConfirm;
		request.m_nCmd														= Cmds.SHOP_FACEBOOK;
		
		VirtualServer.Instance.PushPacket (request);
	}
	
	/// <summary>
	/// On success the native store is told to confirm and the callback gets the response. Kochava
	/// and Facebook then get the price, with Facebook told the currency is KRW. The listed HTTP
	/// errors only run the callback with null and skip the native confirm. Any other error still
	/// confirms natively but passes null.
	/// </summary>
	private void RecvPurchaseConfirm(SimpleJSON.JSONNode response, Errors error)
	{
		switch (error) 
		{
			case Errors.NO_ERROR:
			{
				SendPurchaseConfirm ();

				if (SuccessFunc != null) 
				{
					try 
					{
						SuccessFunc (response);
					}
					catch 
					{
					}
				}

				KochavaManager.Instance.SendPurchase (m_Pid, m_ProductName, m_Price);
				FacebookSDKManager.Instance.LogPurchase ((float)m_Price, "KRW", m_ProductName);
				break;
			}
			case Errors.BAD_REQUEST:
			case Errors.UNAUTHORIZED:
			case Errors.FORBIDDEN:
			case Errors.NOT_FOUND:
			case Errors.METHOD_NOT_ALLOWED:
			case Errors.NOT_ACCEPTABLE:
			case Errors.INTERNAL_SERVER_ERROR:
			case Errors.NOT_IMPLEMENTED:
			case Errors.BAD_GATEWAY:
			case Errors.SERVICE_UNAVAILABLE:
			case Errors.GATEWAY_TIMEOUT:
			{
                    if (SuccessFunc != null)
                    {
                        try
                        {
                            SuccessFunc(null);
                        }
                        catch
                        {
                        }
                    }

                    break;
			}
			default:
			{
				SendPurchaseConfirm ();

				if (SuccessFunc != null) 
				{
					try 
					{
						SuccessFunc (null);
					}
					catch 
					{
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Without an Android activity there is nothing to confirm, so the object is torn down
	/// directly; otherwise it stays until a later callback such as SuccessConfirm.
	/// </summary>
	private void SendPurchaseConfirm()
	{
 		if (Network.Instance.GetActivity () != null) 
		{
			Network.Instance.GetActivity ().CallStatic ("PurchaseConfirm");
		}
		else
		{
			DeleteIAP ();
		}
	}

	/// <summary>
	/// When no shop popup is open, WorldManager moves on to its next inventory step instead.
	/// </summary>
	public void SuccessConfirm(string str)
	{
		if (StoreDisplayPopup.IsCreatedInstance ()) 
		{
			StoreDisplayPopup.Instance.DoneBuy();
		}
		else if (SpecialStorePopup.IsCreatedInstance ()) 
		{
			SpecialStorePopup.Instance.DoneBuy();
		}
		else if (CheerUpShopPopup.IsCreatedInstance ()) 
		{
			CheerUpShopPopup.Instance.DoneBuy();
		}
		else if (WorldManager.IsCreatedInstance ()) 
		{
			WorldManager.Instance.NextInventory ();
		}

		DeleteIAP ();
	}

	/// <summary>
	/// Sends the stored payload and the reason code under SHOP_CANCLE; the reply is ignored.
	/// </summary>
	private void SendShopCancelPacket(int code)
	{
		ModelManager	kModelManager												= ModelManager.Instance;
		
		GameObject		kObj														= new GameObject ("Request");
		Request			request														= kObj.AddComponent<Request> ();
		
		request.JsonInsertString (kModelManager.GetSessionKey (), "session_key");
		request.JsonInsertString (m_PayLoad, "payload");
		request.JsonInsertInt (code, "code");
		request.DoneFun 															= RecvShopCancelPacket;
		request.m_nCmd																= Cmds.SHOP_CANCLE;
		
		VirtualServer.Instance.PushPacket (request);
	}
	
	private void RecvShopCancelPacket(SimpleJSON.JSONNode response, Errors error)
	{
		
	}
}
