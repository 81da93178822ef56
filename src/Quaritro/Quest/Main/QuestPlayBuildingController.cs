/*
 * Applies one street segment's textures to its seven building meshes and shows or hides its
 * sidewalk and stand-object pieces. Awake gives every mesh its own copy of its configured
 * material. Changing mainTexture on one group therefore leaves the other groups and the source
 * material unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Quest.Main
{
	public class QuestPlayBuildingController : MonoBehaviour
	{
		[SerializeField]
		private BuildingMesh _front;
		[SerializeField]
		private BuildingMesh _L_L_Wall;
		[SerializeField]
		private BuildingMesh _L_R_Wall;
		[SerializeField]
		private BuildingMesh _R_L_Wall;
		[SerializeField]
		private BuildingMesh _R_R_Wall;
		[SerializeField]
		private BuildingMesh _B_L_Wall;
		[SerializeField]
		private BuildingMesh _B_R_Wall;
		[SerializeField]
		private GameObject _sidewalkObject;
		[SerializeField]
		private GameObject _standObject;

		private void Awake()
		{
			var meshes = new List<BuildingMesh>()
			{
				_front,
				_L_L_Wall,
				_L_R_Wall,
				_R_L_Wall,
				_R_R_Wall,
				_B_L_Wall,
				_B_R_Wall
			};
			//念のため、マテリアルのインスタンス化
			foreach (var mesh in meshes)
			{
				Material mat = Instantiate(mesh.material);
				mesh.mesh.material = mat;
			}
		}

		/// <summary>
		/// Called by the background controller each turn; each field goes to the mesh of the same
		/// position name.
		/// </summary>
		public void SetTextures(BuildingTextures textures)
		{
			_front.mesh.material.mainTexture = textures.F_Building;
			_L_L_Wall.mesh.material.mainTexture = textures.L_L_Building;
			_L_R_Wall.mesh.material.mainTexture = textures.L_R_Building;
			_R_L_Wall.mesh.material.mainTexture = textures.R_L_Building;
			_R_R_Wall.mesh.material.mainTexture = textures.R_R_Building;
			_B_L_Wall.mesh.material.mainTexture = textures.B_L_Building;
			_B_R_Wall.mesh.material.mainTexture = textures.B_R_Building;
		}

		/// <summary>
		/// Both toggles take whether the matching texture loaded, so pieces without a texture stay
		/// hidden.
		/// </summary>
		public void SetSidewalkObject(bool textureExist)
		{
			_sidewalkObject.SetActive(textureExist);
		}
		public void SetStandObject(bool textureExist)
		{
			_standObject.SetActive(textureExist);
		}
	}


	/// <summary>
	/// Pairs a renderer with the material that Awake clones for it.
	/// </summary>
	[System.Serializable]
	public class BuildingMesh
	{
		public MeshRenderer mesh;
		public Material material;
	}
}
