/*
 * Lists the notification icon choices, numbered Bell 0 through Star 5.
 */
namespace Assets.SimpleAndroidNotifications {
	public enum NotificationIcon {
		Bell,
		Clock,
		Event,
		Heart,
		Message,
		Star,
	}
}
