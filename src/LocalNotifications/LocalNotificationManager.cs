/*
 * Keeps a list of notification definitions and schedules all of them as Android local
 * notifications whenever the app goes to the background. When the app returns, pending
 * notifications are cancelled. Each entry fires its delay after the pause and shows even when the
 * app is in the foreground. It carries the shared big picture when one is set, and it applies its
 * own icon, sound and vibration only when useCustomParams is on. The manager is a persistent
 * singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using SA.Common.Util;

namespace LocalNotifications
{
	//===================================================================================
	[Serializable]
	public class LocalNotificationModel
	{
		public string title;
		public string message;
		/// <summary>
		/// Counted from the moment the app is paused, since scheduling happens only then.
		/// </summary>
		public int    timeDelayInSeconds;

		[Header ("Customize Local Notification")]
		public bool useCustomParams;
		/// <summary>
		/// Read only when useCustomParams is true.
		/// </summary>
		public LocalNotificationSettings customParams;
	}

	//---------------------------------------------------------------------------
	[Serializable]
	public class LocalNotificationSettings
	{
		public bool isVibrationEnabled;

		[Tooltip ("All icons and sound for local notifications should be saved in Plugins/Android/AN_Res/res/drawable and Plugins/Android/AN_Res/res/raw accordingly.")]
		public string soundName;

		[Tooltip ("All icons and sound for local notifications should be saved in Plugins/Android/AN_Res/res/drawable and Plugins/Android/AN_Res/res/raw accordingly.")]
		public string iconName;
	}

	//===================================================================================
	public class LocalNotificationManager : MonoBehaviour
	{
		[SerializeField]	private Texture2D icon;
		[SerializeField]	private List<LocalNotificationModel>	localNotifiactions;
		
		private static LocalNotificationManager _instance;
		
		public static LocalNotificationManager SharedInstance
		{
			get
			{
				return _instance;
			}
		}

		//-----------------------------------------------------------------------------------
		void Awake()
		{
			if (_instance == null) 
			{
				_instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else 
			{
				DestroyImmediate(gameObject);
			}
		}

		//-----------------------------------------------------------------------------------
		void Start ()
		{
			Init();
		}

		//===================================================================================
		public void AddLocalNotificationToScheduler(LocalNotificationModel notif)
		{
			// The entry is not scheduled now; it goes out with the rest at the next pause.
			localNotifiactions.Add(notif);
		}

		//===================================================================================
		void Init()
		{
		}

		//===================================================================================
		void OnApplicationPause(bool isPaused)
		{
			if (isPaused)
			{
				ScheduleNotifications();
			}
			else
			{
				// Resuming cancels pending notifications, and the next pause schedules the whole
				// list again.
				Singleton<AndroidNotificationManager>.Instance.CancelAllLocalNotifications();
			}
		}

		//===================================================================================
		void ScheduleNotifications()
		{
			for(int i = 0; i < localNotifiactions.Count; i++)
			{
				// IdFactory.NextId supplies the id for each entry on each pause.
				AndroidNotificationBuilder builder = new AndroidNotificationBuilder(IdFactory.NextId, localNotifiactions[i].title, localNotifiactions[i].message, localNotifiactions[i].timeDelayInSeconds);

				builder.ShowIfAppIsForeground(true);
				if(icon != null)
				{
					builder.SetBigPicture(icon);
				}

				if(localNotifiactions[i].useCustomParams)
				{
					builder.SetIconName(localNotifiactions[i].customParams.iconName);
					builder.SetSoundName(localNotifiactions[i].customParams.soundName);
					builder.SetVibration(localNotifiactions[i].customParams.isVibrationEnabled);
				}

				Singleton<AndroidNotificationManager>.Instance.ScheduleLocalNotification(builder);
			}
		}
	}
}
