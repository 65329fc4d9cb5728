/*
 * Builds sentence-show tiles from the prefabs, materials and game data passed to Setup, which must
 * run before any Create call. A tile's prefab is chosen either by a TileSize, used as an index
 * into the prefab array, or by a phoneme, whose text length picks the prefab. The generic
 * overloads then add the requested Tile component, inject it, initialise it with the shared setup
 * data, give it a material and attach a new animated texture controller built for the same
 * GameObject.
 */
using UnityEngine;

using Promises = CYDAVIK.Promises.V1;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Utilities.Collections;
using CYDAVIK.Mastery.Reading.SentenceShow.WordTile;

namespace CYDAVIK.Mastery.Reading.SentenceShow.WordTile
{
	/// <summary>
	/// Factory to creat tiles entities
	/// </summary>
	internal class SentenceShowTileFactory : ISentenceShowTileFactory
	{
		[Inject] private IInjector _injector;
		[Inject] private IAnimatedTextureFactory _animatedTextureFactory;
		
		private TileSetupInfo _tileSetupInfo;
		
		public void Setup(TileSetupInfo tileSetupInfo)
		{
			_tileSetupInfo = tileSetupInfo;
		}
		
		
		public GameObject Create(Vector3 spawnPosition, TileSize tileSize, Transform containerTransform = null)
		{
			// The enum's integer value is the prefab index, so the order of the Prefabs array must
			// match TileSize.
			GameObject tile = MonoBehaviour.Instantiate(
				_tileSetupInfo.Prefabs[(int)tileSize],
				spawnPosition,
				Quaternion.identity,
				containerTransform
			);
			
			// SetActive(true) makes the new instance active even if the prefab asset is stored
			// inactive.
			tile.SetActive(true);

			return tile;
		}
		
		public TTile Create<TTile>(
				Vector3 spawnPosition,
				TileSize tileSize,
				Transform containerTransform = null,
				string material = ""
			)
			where TTile : Tile
		{
			GameObject newTileData = Create(spawnPosition, tileSize, containerTransform);
			
			TTile tile = newTileData.AddComponent<TTile>();
			
			// The component is injected first and initialised second, in the same order in both
			// generic overloads.
			_injector.Inject(tile);

			tile.Init(
					_tileSetupInfo.SetupData,
					_tileSetupInfo.TileGameData,
					_tileSetupInfo.PhonemeToTextData,
					_tileSetupInfo.PhonemeBlendData,
					_tileSetupInfo.WordBlendData,
					_tileSetupInfo.WalkStyles
				);
			Material mat = null;
			// A key that is not in the map leaves mat null, and a random entry from the map is
			// used instead.
			_tileSetupInfo.MaterialsMap.TryGetValue(material, out mat);
			
			if(mat == null)
			{
                mat = _tileSetupInfo.MaterialsMap.GetRandom().Value;
			}
			
			// Both material slots of the first child under the skinned mesh path get the same
			// material. The phoneme overload hands the material to tile.SetMaterial instead.
			Renderer renderer = tile.transform.GetChild(_tileSetupInfo.SetupData.SkinnedMeshParentPath, true)
                .GetChild(0).GetComponent<Renderer>();
			renderer.materials = new Material[2]{mat, mat};
			
			// Create animated texture controller
			IAnimatedTextureController animatedTextureController = _animatedTextureFactory.Create(
					newTileData,
					_tileSetupInfo.SetupData.AnimatedTextureSetupData
			);

			tile.SetAnimatedTextureController(animatedTextureController);
			
			return tile;
		}
	
		public GameObject Create(Vector3 spawnPosition, string phoneme, Transform containerTransform = null)
		{
			// Example: a phoneme whose text is "sh" gives index 1. Text longer than the prefab
			// count is clamped to the last prefab.
			int index = _tileSetupInfo.PhonemeToTextData.GetTextFromPhoneme(phoneme).Length-1;


			if(index >= _tileSetupInfo.Prefabs.Length)
			{
				index = _tileSetupInfo.Prefabs.Length - 1;
			}


			GameObject tile = MonoBehaviour.Instantiate(
				_tileSetupInfo.Prefabs[index],
				spawnPosition,
				Quaternion.identity,
				containerTransform
			);
			
			tile.SetActive(true);

			return tile;
		}
		
		public TTile Create<TTile>(
				Vector3 spawnPosition,
				string phoneme,
				Transform containerTransform = null,
				string material = ""
			)
			where TTile : Tile
		{
			GameObject newTileData = Create(spawnPosition, phoneme, containerTransform);
			
			TTile tile = newTileData.AddComponent<TTile>();
			
			_injector.Inject(tile);

			tile.Init(
					_tileSetupInfo.SetupData,
					_tileSetupInfo.TileGameData,
					_tileSetupInfo.PhonemeToTextData,
					_tileSetupInfo.PhonemeBlendData,
					_tileSetupInfo.WordBlendData,
					_tileSetupInfo.WalkStyles
				);
			
			Material mat = null;
			_tileSetupInfo.MaterialsMap.TryGetValue(material, out mat);
			
			if(mat == null)
			{
				mat = _tileSetupInfo.MaterialsMap.GetRandom().Value;
			}

			tile.SetMaterial(mat);
			
			// Create animated texture controller
			IAnimatedTextureController animatedTextureController = _animatedTextureFactory.Create(
					newTileData,
					_tileSetupInfo.SetupData.AnimatedTextureSetupData
			);

			tile.SetAnimatedTextureController(animatedTextureController);
			
			return tile;
		}
	}
}
