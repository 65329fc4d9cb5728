/*
 * Exposes the parts of a tile's rig that tile code drives: the root object, collider, animator,
 * body and back-snap transforms, letter text and body mesh renderer. Each is filled by reference
 * injection, mostly from fixed hierarchy paths under "Tile_Rig". Renaming or moving nodes in the
 * tile prefab breaks these paths.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;

using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    /// <summary>
    /// Base Unity View for all Tiles.
    /// </summary>
    public class TileView : View<ITileModel>, ITileView
    {
        [InjectReference]
        public GameObject RootObject { get; private set; }
        
        [InjectReference]
        public BoxCollider Collider { get; private set; }

        /// <summary>
        /// The tile body's transform, used as the tile's center point.
        /// </summary>
        [InjectReference("Tile_Rig/grp_master/ctrl_master/grp_root/ctrl_root/drty_body")]
        public Transform TileCenter { get; private set; }

        [InjectReference("Tile_Rig/grp_master/ctrl_master/grp_root/ctrl_root/drty_body/ctrl_body/drty_back_snap/back_snap_point")]
        public Transform BackSideParent { get; private set; }

        [InjectReference("Tile_Rig")]
        public Animator TileAnimator { get; private set; }

        [InjectReference("Tile_Rig/grp_master/ctrl_master/grp_root/ctrl_root/drty_body/ctrl_body/drty_letter_snap/letter_snap_point/Text")]
        public TextMeshPro Text { get; private set; }

        [InjectReference("Tile_Rig/grp_master/ctrl_master/grp_root/ctrl_root/drty_body/ctrl_body/geo_tile/Tile_Mesh")]
        public MeshRenderer TileBodyMeshRenderer { get; private set; }
        
        /// <summary>
        /// Unlike the members above, these two carry no InjectReference attribute.
        /// </summary>
        public GameObject FaceFollowObject { get; private set; }
        public GameObject FaceFollowMatchObject { get; private set; }
    }
}
