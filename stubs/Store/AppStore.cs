// Stand-in for the mobile app stores' in-app purchases (App Store, Google Play): no store is reached and nothing is
// paid, so a purchase is answered as failed and a restore hands back nothing. Only tests set paid: a purchase then
// succeeds, and a restore hands back what was bought in this run.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppStore
{
	public static bool paid;
	static readonly List<string> bought = new List<string>();

	public static void Purchase(string productIdentifier, Action<string> succeeded, Action<string, string> failed)
	{
		Debug.Log("App store: purchase " + productIdentifier + (paid ? " (paid)" : " (not paid)"));
		if (!paid)
		{
			failed(productIdentifier, "payment not made");
			return;
		}
		bought.Add(productIdentifier);
		succeeded(productIdentifier);
	}

	public static void RestorePurchases(Action<string> restored)
	{
		Debug.Log("App store: restoring " + bought.Count + " purchase(s)");
		foreach (string productIdentifier in bought.ToArray())
			restored(productIdentifier);
	}
}
