/*
 * Serialized asset holding shadow view data as a TextAsset plus square and round shadow prefabs,
 * each exposed through a read-only property.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public class ShadowSetupInfo : ScriptableObject
    {
        [SerializeField] private TextAsset _shadowViewDatas = default;
        [SerializeField] private GameObject _squarePrefab = default;
        [SerializeField] private GameObject _roundPrefab = default;

        public TextAsset ShadowViewDatas { get => _shadowViewDatas; }
        public GameObject SquarePrefab { get => _squarePrefab; }
        public GameObject RoundPrefab { get => _roundPrefab; }
    }
}
