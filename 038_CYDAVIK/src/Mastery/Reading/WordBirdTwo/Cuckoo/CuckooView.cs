/*
 * Holds injected references to the cuckoo's root, collider, animator, talon tile attach point and
 * arm object, and lazily collects every MeshRenderer beneath the root.
 */
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo
{
	public class CuckooView : View, ICuckooView
	{
		[ InjectReference ]
		public GameObject RootObject { get; private set; }
		
		[ InjectReference ]
		public BoxCollider Collider { get; private set; }
		
		[ InjectReference ("Cuckoo")]
		public Animator CuckooAnimator { get; private set; }
		
		[InjectReference("Cuckoo/Cuckoo_Master/Cuckoo_Base_grp/Cuckoo_Ctrl_Base/Cuckoo_Base_ROT_grp/Cuckoo_Ctrl_Base_ROT/Locator_Repos_grp/Locator_TallonsTile")]
		public Transform TalonsTileAttach { get; private set; }

		public List<MeshRenderer> CuckooMeshRenderers
		{
			get
			{
				// Scans only while the cache is empty; if the root has no MeshRenderer children
				// the list stays empty and each read scans again.
				if (_meshRenderers.Count == 0)
				{
					_meshRenderers = new List<MeshRenderer>(RootObject.transform.GetComponentsInChildren<MeshRenderer>());
				}
				
				return _meshRenderers;
			}
		}
		
		[ InjectReference ("Cuckoo/CkoArm_Master")]
		public GameObject CuckooArmGameObject { get; private set; }

		private List<MeshRenderer> _meshRenderers = new List<MeshRenderer>();
	}
}
