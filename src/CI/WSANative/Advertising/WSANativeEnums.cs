/*
 * Declares the option values for the Windows Store native plugin: where an ad sits on each axis,
 * where a popup menu opens, how a file picker lists items, and the geolocation access outcome. It
 * also covers store purchase and fulfillment results and how a map accepts input.
 */
namespace CI.WSANative.Advertising {
	public enum WSAAdHorizontalPlacement {
		Left,
		Right,
		Centre,
	}

	public enum WSAAdVerticalPlacement {
		Top,
		Bottom,
		Centre,
	}
}

namespace CI.WSANative.Dialogs {
	public enum WSAPopupMenuPlacement {
		Above,
		Below,
		Left,
		Right,
	}
}

namespace CI.WSANative.FilePickers {
	public enum WSAPickerViewMode {
		List,
		Thumbnail,
	}
}

namespace CI.WSANative.Geolocation {
	public enum WSAGeolocationAccessStatus {
		Unspecified,
		Allowed,
		Denied,
	}
}

namespace CI.WSANative.IAPStore {
	public enum WSAFulfillmentResult {
		NothingToFulfill,
		PurchasePending,
		PurchaseReverted,
		ServerError,
		Succeeded,
	}

	public enum WSAPurchaseResultStatus {
		AlreadyPurchased,
		NotFulfilled,
		NotPurchased,
		Succeeded,
	}
}

namespace CI.WSANative.Mapping {
	public enum WSAMapInteractionMode {
		Disabled,
		GestureOnly,
		GestureAndControl,
	}
}
