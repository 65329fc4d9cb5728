/*
 * Scene component that owns one character instance. Injection registers it with
 * AnimatedCharactersService under its addressable key, and OnDestroy deregisters it. LoadAsset
 * gets the prefab through the subclass's CharacterAssetLoader and instantiates it with the
 * injected GameObjectFactory. It then parents the instance under this transform at zero local
 * offset and exposes its ICharacterDirector as Character.
 */
using System;
using CYDAVIK.AddressableLoadingFramework.Factories;
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Internal;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using Zenject;

namespace CYDAVIK.AnimatedCharacters.Resolvers.Mono
{
	public abstract class BaseCharacterResolver : MonoBehaviour, ICharacterResolver
	{
		[SerializeField]
		string _addressableKey;
		[SerializeField]
		protected List<string> _labels;
		[SerializeField]
		protected Addressables.MergeMode _mergeMode = Addressables.MergeMode.Intersection;

		AnimatedCharactersService _animatedCharactersService;
		GameObjectFactory _gameObjectFactory;

		GameObject _instancedCharacter;

		internal abstract CharacterAssetLoader GetCharacterLoader();

		public string AddressableKey => _addressableKey;
		/// <summary>
		/// Null until LoadAsset instantiates a character, and also null when the prefab has no
		/// ICharacterDirector component.
		/// </summary>
		public ICharacterDirector Character { get; private set; }


		[Inject]
		void SetDependencies(GameObjectFactory gameObjectFactory,
			AnimatedCharactersService animatedCharactersService)
		{
			_animatedCharactersService = animatedCharactersService;
			_gameObjectFactory = gameObjectFactory;

			_animatedCharactersService.RegisterCharacterResolver(this);
		}


		public async UniTask LoadAsset()
		{
			GameObject inMemoryAsset;

			try
			{
				inMemoryAsset = await GetCharacterLoader().Load<GameObject>(_addressableKey);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				// Load logs its own failures and returns null, so this catch only covers
				// exceptions that escape it.
				return;
			}

			await CreateCharacterInstance(inMemoryAsset);
		}


		protected async void LocateResources()
		{
			// Called from subclass injection without being awaited, so preloading runs in the
			// background.
			await GetCharacterLoader().PreloadResourceLocations<GameObject>();
		}


		UniTask CreateCharacterInstance(GameObject inMemoryAsset)
		{
			if (_instancedCharacter != null)
			{
				// A repeat load replaces the character: the old instance is destroyed at once,
				// before the new one is made.
				DestroyImmediate(_instancedCharacter);
				_instancedCharacter = null;
			}

			_instancedCharacter = _gameObjectFactory.Create(inMemoryAsset);

			if (_instancedCharacter == null)
			{
				Debug.Log("Failed to Instance Character: " + _addressableKey);
				return UniTask.CompletedTask;
			}

			Character = _instancedCharacter.GetComponent<ICharacterDirector>();

			// Passing false skips keeping the world position, and the next two lines put the
			// character at this object's origin with no extra rotation.
			_instancedCharacter.transform.SetParent(transform, false);
			_instancedCharacter.transform.localPosition =  Vector3.zero;
			_instancedCharacter.transform.localRotation = Quaternion.identity;
			
			return UniTask.CompletedTask;
		}


		protected virtual void OnDestroy()
		{
			_animatedCharactersService?.DeRegisterCharacterResolver(this);
			_animatedCharactersService = null;
			_gameObjectFactory = null;
		}

	}
}
