/*
 * Declares the plugin's enums for application features, address book, notifications, social,
 * billing and leaderboards, grouped by region.
 */
using UnityEngine;
using System;

namespace VoxelBusters.NativePlugins
{
	using VoxelBusters.NativePlugins.Internal;
	using VoxelBusters.Utility;

	#region Application

		public enum eImageSource
		{
			ALBUM,
			CAMERA,
			BOTH
		}


		public enum eShareOptions
		{
			UNDEFINED,
			MESSAGE,
			MAIL,
			FB,
			TWITTER,
			WHATSAPP
		}


		/// <summary>
		/// CLOSED is the only member, so every share result is CLOSED.
		/// </summary>
		public enum eShareResult
		{
			CLOSED 
		}


		public enum ePickImageFinishReason
		{
			SELECTED,
			CANCELLED,
			FAILED,
		}

		
		public enum ePickVideoFinishReason
		{
			SELECTED,
			CANCELLED,
			FAILED,
		}


		public enum ePlayVideoFinishReason
		{
			PLAYBACK_ENDED,
			PLAYBACK_ERROR,
			USER_EXITED,
		}


		public enum eToastMessageLength
		{
			SHORT, 
			LONG
		}


		public enum eWebviewControlType
		{
			NO_CONTROLS,
			CLOSE_BUTTON,
			TOOLBAR
		}
		
	#endregion

	#region Address Book

		public enum eABAuthorizationStatus
		{
			NOT_DETERMINED,
			RESTRICTED,
			DENIED,
			AUTHORIZED,
		}

	#endregion

	#region Notification Service
	
		/// <summary>
		/// Each value is set explicitly, from NONE 0 to YEAR 6, so the numbers stay fixed if
		/// members are reordered.
		/// </summary>
		public enum eNotificationRepeatInterval
		{
			NONE				=	0,
			MINUTE				=	1,
			HOUR				=	2,
			DAY					=	3,
			WEEK				=	4,
			MONTH				=	5,
			YEAR				=	6
		}

		/// <summary>
		/// The values are powers of two, so Badge | Sound | Alert is 7 and each bit can be tested
		/// alone; zero names no member.
		/// </summary>
		[Flags]
		public enum NotificationType
		{
			Badge				=	1,
			Sound				=	2,
			Alert				=	4
		}

	#endregion

	#region Social Service
	
		public enum eTwitterComposerResult
		{
			CANCELLED,
			DONE
		}
	
	#endregion

	#region StoreKit

		public enum eBillingTransactionState
		{
			PURCHASED,
			FAILED,
			RESTORED,
			REFUNDED
		}	

		/// <summary>
		/// NOT_CHECKED is zero, so a verification state never set reads as not checked.
		/// </summary>
		public enum eBillingTransactionVerificationState
		{
	        NOT_CHECKED,
			SUCCESS,
			FAILED
		}
		
	#endregion

	#region Leaderboard Service

		/// <summary>
		/// Serializable with explicit values, TODAY 0 to ALL_TIME 2, so a stored scope keeps its
		/// meaning if members move.
		/// </summary>
		[Serializable]
		public enum eLeaderboardTimeScope {
			TODAY 		= 0,
			WEEK 		= 1,
			ALL_TIME 	= 2
		}

		[Serializable]
		public enum eLeaderboardUserScope {
			GLOBAL 		= 0,
			FRIENDS_ONLY= 1
		}

		[Serializable]
		public enum eLeaderboardPageDirection {
			NEXT 		= 0,
			PREVIOUS 	= 1
		}
	#endregion
}
