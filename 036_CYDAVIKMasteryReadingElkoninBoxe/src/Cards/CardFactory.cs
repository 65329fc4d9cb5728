/*
 * Builds card instances from one prefab that Setup stores, so Setup must run before Create. Create
 * clones the prefab under the container, turns the clone on and gives it the shared card material.
 * It then hands the clone and a fresh CardModel to the MVC factory, which returns the controller.
 */
using UnityEngine;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal class CardFactory : ICardFactory
    {
		[Inject]
		private IUnityMvcRequestFactory _unityMvcRequestFactory;
		[Inject]
		private IMvcFactory _mvcFactory;

		private const string _prefabSuffix = ".InactivePrefab";
		private GameObject _prefab;
		private Transform _containerTransform;
		private CardViewData _defaultViewData;

		private Material _cardMaterial;

		public void Setup(GameObject prefab, Transform containerTransform, CardViewData defaultViewData, Material material)
        {
			_prefab = prefab;
			// This renames the prefab asset itself. For example, "Card" becomes
			// "Card.InactivePrefab".
			_prefab.name += _prefabSuffix;
			_containerTransform = containerTransform;
			_defaultViewData = defaultViewData;
			_cardMaterial = material;
        }

		public ICardController Create()
		{
			// Passing true keeps the prefab's world position when the clone is parented to the
			// container.
			GameObject instance = GameObject.Instantiate(_prefab, _containerTransform, true);
			// Unity adds "(Clone)" to the name, so "Card.InactivePrefab(Clone)" becomes
			// "Card(Clone)". Replace removes every copy of the suffix, even if Setup ran twice.
			instance.name = instance.name.Replace(_prefabSuffix, string.Empty);
			instance.SetActive(true);

			// Only the first MeshRenderer found in the clone's hierarchy gets the material.
			instance.GetComponentInChildren<MeshRenderer>().material = _cardMaterial;

			// Every card gets its own model, but all models share the same default view data
			// object.
			ICardModel model = new CardModel(_defaultViewData);
			var mvcRequest = _unityMvcRequestFactory.Create()
				.WithRootGameObject(instance)
				.WithModel(model);

			ICardController card = _mvcFactory.Create<ICardController, ICardModel, ICardView>(mvcRequest);
			return card;
		}
    }
}
