/*
 * Sets up Unity IAP with up to three consumable products and one remove-ads non-consumable, starts
 * purchases and reacts to the store's callbacks. The store controller and extensions are static,
 * so a later IAPManager reuses an existing initialization instead of starting another one. A
 * consumable buy remembers the MysteryOpeningPrepare passed in, and ProcessPurchase later credits
 * cases to it; the remove-ads product instead writes SHOW_ADS=0 to PlayerPrefs. GetPrice maps case
 * counts back to products for the price labels.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Consumable IDs start empty and are only registered if they hold a non-empty value at the
	/// moment InitializePurchasing runs.
	/// </summary>
	public static string kProductIDConsumable1 = string.Empty;
	public static string kProductIDConsumable2 = string.Empty;
	public static string kProductIDConsumable3 = string.Empty;
	public static string  kProductIDNonConsumable = "remove_ads";

	private static IStoreController m_StoreController;
	private static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Set by each BuyConsumable call and read in ProcessPurchase, so the most recent buyer
	/// receives the cases when a consumable purchase completes.
	/// </summary>
	private MysteryOpeningPrepare mop;
	private Translator translator;

	void Start() {
		translator = Translator.getInstance();
		if (m_StoreController == null) {
			InitializePurchasing();
		}
	}

	public void InitializePurchasing() {
		if (IsInitialized()) {
			return;
		}

		// Initialize is asynchronous and ends in either OnInitialized or OnInitializeFailed.
		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance());

		if (kProductIDConsumable1 != string.Empty) {
			builder.AddProduct(kProductIDConsumable1, ProductType.Consumable);
		}
		if (kProductIDConsumable2 != string.Empty) {
			builder.AddProduct(kProductIDConsumable2, ProductType.Consumable);
		}
		if (kProductIDConsumable3 != string.Empty) {
			builder.AddProduct(kProductIDConsumable3, ProductType.Consumable);
		}
		if (kProductIDNonConsumable != string.Empty) {
			builder.AddProduct(kProductIDNonConsumable, ProductType.NonConsumable);
		}

		Debug.Log("[IAPs] Initialization");
		UnityPurchasing.Initialize(this, builder);
	}

	private bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public void BuyConsumable1(MysteryOpeningPrepare callbackObj) {
		mop = callbackObj;
		BuyProductID(kProductIDConsumable1);
	}

	public void BuyConsumable2(MysteryOpeningPrepare callbackObj) {
		mop = callbackObj;
		BuyProductID(kProductIDConsumable2);
	}

	public void BuyConsumable3(MysteryOpeningPrepare callbackObj) {
		mop = callbackObj;
		BuyProductID(kProductIDConsumable3);
	}

	public void BuyNonConsumable() {
		BuyProductID(kProductIDNonConsumable);
	}


	private void BuyProductID(string productId) {
		// The loading circle shows for two seconds on every attempt, including both failure paths
		// below.
		MainLoadingIcon.getInstance().show(2);

		if (IsInitialized()) {
			Product product = m_StoreController.products.WithID(productId);

			if (product != null && product.availableToPurchase) {
				Debug.Log(string.Format("[IAPs] Purchasing product asychronously: '{0}'", product.definition.id));
				m_StoreController.InitiatePurchase(product);
			}
			else {
				Debug.Log("[IAPs] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		else {
			Debug.Log("[IAPs] BuyProductID FAIL. Not initialized.");
			InfoToast.showToast(translator.getTranslation(Strings.PURCHASE_FAILED),2f);
		}
	}

	/// <summary>
	/// Storing both values makes IsInitialized true; a remove-ads receipt found while SHOW_ADS
	/// still has its default of 1 is treated as a restore and turns ads off.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		Debug.Log("[IAPs] OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		Product product = m_StoreController.products.WithID(kProductIDNonConsumable);
		if (product != null) {
			if (product.hasReceipt && PlayerPrefs.GetInt("SHOW_ADS",1)==1) {
				print("Restoring remove ads purchase");
				AnalyticsWrapper.logEvent("removeAdsRestore");
				PlayerPrefs.SetInt("SHOW_ADS",0);
				PlayerPrefs.Save();
			}
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("[IAPs] OnInitializeFailed InitializationFailureReason:" + error);
		InfoToast.showToast(translator.getTranslation(Strings.PURCHASE_FAILED),2f);
	}

	/// <summary>
	/// Consumables 1, 2 and 3 credit 10, 30 and 100 cases; every branch, including an unrecognized
	/// ID, returns Complete, so the store treats the transaction as finished.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
		if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable1, StringComparison.Ordinal)) {
			Debug.Log(string.Format("[IAPs] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			mop.casesReedem(10);
			AnalyticsWrapper.logMysteryPurchase(10, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable2, StringComparison.Ordinal)) {
			Debug.Log(string.Format("[IAPs] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			mop.casesReedem(30);
			AnalyticsWrapper.logMysteryPurchase(30, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt);

		}else if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable3, StringComparison.Ordinal)) {
			Debug.Log(string.Format("[IAPs] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			mop.casesReedem(100);
			AnalyticsWrapper.logMysteryPurchase(100, args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt);

		}else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal)) {
			Debug.Log(string.Format("[IAPs] ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			PlayerPrefs.SetInt("SHOW_ADS",0);
			PlayerPrefs.Save();
			InfoToast.showToast(Translator.getInstance().getTranslation(Strings.ITEM_BOUGHT),2f);
			SoundPlayer.getInstance().playResult(true);
			AnalyticsWrapper.logRemoveAds(args.purchasedProduct.metadata.localizedPrice, args.purchasedProduct.metadata.isoCurrencyCode, args.purchasedProduct.receipt);
		}
		else {
			Debug.Log(string.Format("[IAPs] ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
			InfoToast.showToast(translator.getTranslation(Strings.PURCHASE_FAILED),2f);
			return PurchaseProcessingResult.Complete;
		}

		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// DuplicateTransaction gets its own "already purchased" toast; any other reason shows the
	/// generic failure toast.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
		Debug.Log(string.Format("[IAPs] OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		if (failureReason == PurchaseFailureReason.DuplicateTransaction) {
			InfoToast.showToast(translator.getTranslation(Strings.ITEM_ALREADY_PURCHASED),2f);
		}else{
			InfoToast.showToast(translator.getTranslation(Strings.PURCHASE_FAILED),2f);
		}
	}

	public void RestorePurchases() {
		if (!IsInitialized()) {
			Debug.Log("[IAPs] RestorePurchases FAIL. Not initialized.");
			return;
		}

		// OSX players are included because both use the Apple extension; a true result only means
		// the restore ran, and restored items come back through the normal purchase callbacks.
		bool iOS = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer;

		if (iOS) {
			Debug.Log("[IAPs] RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				if (result) {
					Debug.Log("[IAPs] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				} else {
					Debug.LogError("Failed to restore in app purchases");
					InfoToast.showToast("Failed to restore in app purchases");
				}
			});
		}else{
			Debug.Log("[IAPs] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	/// <summary>
	/// Counts 10, 30 or 35, and 100 select consumables 1, 2 and 3 and return the localized price
	/// plus a trailing space; other counts return null, and before initialization the result is " -
	/// ". For example, GetPrice(35) returns consumable 2's price.
	/// </summary>
	public string GetPrice(int count) {
		if (IsInitialized()) {
			string productId = null;
			if (count == 10) {
				productId = kProductIDConsumable1;
			}else if (count == 30 || count == 35) {
				productId = kProductIDConsumable2;

			}else if (count == 100) {
				productId = kProductIDConsumable3;
			}
			if (productId != null) {
				return m_StoreController.products.WithID(productId).metadata.localizedPriceString + " ";
			}else{
				return null;
			}
		}else{
			return " - ";
		}
	}
}
