/*
 * Keeps a per-platform table of scroll speeds, seeded by Reset in the constructor.
 * ApplyScrollSpeed writes the speed for the running platform into the scrollSensitivity of every
 * ScrollRect under a given root. Platforms missing from the table fall back to the default speed
 * with a warning.
 */
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.GameSdk.V1.UI
{
	public class GameScrollSpeedService : IGameScrollSpeedService
	{
		private const float _scrollSpeedAndroid = 10;
		private const float _scrollSpeedIOS = 10;
		private const float _scrollSpeedMac = 10;
		private const float _scrollSpeedWindows = 25;
		private const float _scrollSpeedDefault = 25; // win / web / vr
		
		private readonly ILogService _logService;
		private readonly Dictionary<RuntimePlatform, float> _scrollSpeeds;

		public GameScrollSpeedService(ILogService logService)
		{
			_logService = logService;
			
			_scrollSpeeds = new Dictionary<RuntimePlatform, float>();
			Reset();
		}

		public float GetScrollSpeed()
		{
			// Keyed by Application.platform at call time. For example, WindowsPlayer yields 25,
			// while a platform absent from the table, such as WebGLPlayer, logs a warning and also
			// yields 25.
			if (!_scrollSpeeds.TryGetValue(Application.platform, out var speed))
			{
				_logService.Warn($"GameScrollSpeedService: Scroll speed not set for platform '{Application.platform}'");
				speed = _scrollSpeedDefault;
			}

			return speed;
		}
		
		public void SetScrollSpeed(RuntimePlatform platform, float scrollSpeed)
		{
			// Overrides or adds one platform's entry, which lasts until the next Reset.
			_scrollSpeeds[platform] = scrollSpeed;
		}

		public void Reset()
		{
			// Clearing first drops every override and added platform before the six built-in
			// entries are restored.
			_scrollSpeeds.Clear();
			_scrollSpeeds[RuntimePlatform.Android]          = _scrollSpeedAndroid;
			_scrollSpeeds[RuntimePlatform.IPhonePlayer]     = _scrollSpeedIOS;
			_scrollSpeeds[RuntimePlatform.OSXPlayer]        = _scrollSpeedMac;
			_scrollSpeeds[RuntimePlatform.OSXEditor]        = _scrollSpeedMac; // unity editor
			_scrollSpeeds[RuntimePlatform.WindowsEditor]    = _scrollSpeedDefault; // unity editor
			_scrollSpeeds[RuntimePlatform.WindowsPlayer]    = _scrollSpeedWindows;
		}

		public void ApplyScrollSpeed(GameObject rootGameObject)
		{
			if (rootGameObject == null)
			{
				_logService.Warn("GameScrollSpeedService: Parameter 'rootGameObject' is null");
				return;
			}

			var scrollSpeed = GetScrollSpeed();
			// Passing true includes ScrollRects on inactive objects, so panels shown later get the
			// speed too.
			var scrollRects = rootGameObject.GetComponentsInChildren<ScrollRect>(true);
			if (scrollRects != null)
			{
				foreach (var scrollRect in scrollRects)
				{
					if (scrollRect != null)
					{
						scrollRect.scrollSensitivity = scrollSpeed;
					}
				}
			}
		}
	}
}
