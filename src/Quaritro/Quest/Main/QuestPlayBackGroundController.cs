/*
 * Builds the 3D street background for a quest run. File names derived from a building record are
 * queued for download, and the loaded textures are gathered. A 10-row grid of random building
 * picks is saved so that later turns of the run show the same street. RegisterDownloadImages must
 * run before Init, since Init reads the file-name dictionaries it fills. Each turn the front group
 * shows the pick for the current path position, the L and R groups preview the picks each choice
 * leads to, and four far groups preview two turns ahead. Animation events relay to caller-supplied
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using RALDATOR;
using RALDATOR.ResourceLoader;

namespace Quaritro.Quest.Main
{
	public class QuestPlayBackGroundController : MonoBehaviour
	{
		//PlayerPrefsのKey
		private const string PREFS_KEY_QUEST_BUILDING_ORDER_DATA = "quest_building_order_data"; 

		// Animatorのパラメーター
		public enum Phase
		{
			/// <summary>
			/// Integer values written to the Animator's "Phase" parameter; SetTextureFromRecord
			/// also compares path positions numerically against Wait (0) and Right (2).
			/// </summary>
			Wait = 0,
			Left,
			Right
		}

		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private QuestPlayBuildingController _F_BuildingController;
		[SerializeField]
		private QuestPlayBuildingController _L_BuildingController;
		[SerializeField]
		private QuestPlayBuildingController _R_BuildingController;
		[SerializeField]
		private QuestPlayBuildingController _LL_BuildingController;
		[SerializeField]
		private QuestPlayBuildingController _LR_BuildingController;
		[SerializeField]
		private QuestPlayBuildingController _RL_BuildingController;
		[SerializeField]
		private QuestPlayBuildingController _RR_BuildingController;
		/// <summary>
		/// Active only while a row two turns ahead exists (turn + 2 &lt; row count), so they are
		/// hidden for the last two rows.
		/// </summary>
		[SerializeField]
		private GameObject[] _3_Buildings;

		/// <summary>
		/// Activated when the current turn has no next row to preview.
		/// </summary>
		[SerializeField]
		private GameObject _1_ScreenObject;

		[SerializeField]
		private Material _1_ScreenMaterial;
		[SerializeField]
		private Material _2_ScreenMaterial;
		[SerializeField]
		private Material _3_ScreenMaterial;
		[SerializeField]
		private Material _sidewalk_FrontMaterial;
		[SerializeField]
		private Material _sidewalk_SideMaterial;
		[SerializeField]
		private Material _standObjectMaterial;
		[SerializeField]
		private Material _groundMaterial;

		[SerializeField]
		private SpriteRenderer _skySprite;
		[SerializeField]
		private GameObject _moon;

		public enum BuildingType
		{
			/// <summary>
			/// Two front and four side variants; GetTextureOrder draws front indices 0–1 and side
			/// indices 0–3 to match these counts.
			/// </summary>
			front_1,
			front_2,
			side_1,
			side_2,
			side_3,
			side_4
		}
		public enum EnvironmentType
		{
			sky,
			ground,
			sidewalk_side,
			sidewalk_front,
			stand_object
		}


		/// <summary>
		/// Filled by GetBgData inside load callbacks; GetBuildingTextures indexes its lists, so all
		/// six building textures must be loaded before any segment is textured.
		/// </summary>
		private BackGroroundData _bgData;
		/// <summary>
		/// Indexed [turn][position]: 10 rows of 4 picks, with position 0–3 taken from
		/// GetPositionFromRecord. Saved to PlayerPrefs as JSON at turn 0 and reloaded on later
		/// turns.
		/// </summary>
		private BuildingTextureOrder[][] _buildingTextureOrder;
		private string _parameterName = "Phase";

		/// <summary>
		/// Choice per turn: 1 for Right, 2 for Left, 0 for none; index turn - 1 holds the choice
		/// that led to that turn. Init replaces this array with the caller's list.
		/// </summary>
		private int[] _SelectRecord = new int[9];

		private Dictionary<BuildingType, string> _dicBuildingFileName;
		private Dictionary<EnvironmentType, string> _dicEnvironmentFileName;
		/// <summary>
		/// Stays white if the time zone is none of day, evening or night.
		/// </summary>
		private UnityEngine.Color32 _screenColor = new UnityEngine.Color32(255, 255, 255, 255);
		/// <summary>
		/// Set to the building record's sub type by RegisterDownloadImages; Init chooses the screen
		/// tint and the moon from it.
		/// </summary>
		private string _timeZone = "day";

		/// <summary>
		/// The getters are private, so only this class invokes these, from the animation event
		/// handlers below.
		/// </summary>
		public Action _onStartProgress { private get; set; }
		public Action _onCharaAppear { private get; set; }
		public Action _onCharaFade { private get; set; }
		public Action _onFinished { private get; set; }

		private void Start()
		{
			// Fog range 20–40; TurnProgress sets the same values again every turn.
			RenderSettings.fogStartDistance = 20;
			RenderSettings.fogEndDistance = 40;
		}

		/// <summary>
		/// Precondition: RegisterDownloadImages has been called. Turn 0 starts a fresh random grid
		/// and saves it. Any later turn reloads the saved grid, so the street stays the same for
		/// the rest of the run.
		/// </summary>
		public void Init(int[] selectList,int currentTurn)
		{
			_bgData = GetBgData();

			_SelectRecord = selectList;
			_bgData.turn = currentTurn;
			if (_bgData.turn == 0)
			{
				CreateNewTextureOrder();
			}
			else
			{
				SetTextureOrderFromPrefs();
			}

			// Needs both _SelectRecord and _buildingTextureOrder, so it must come after the steps
			// above.
			SetTextureFromRecord(currentTurn);


			// Sidewalk textures are applied only when both have loaded; the same flag shows or
			// hides the sidewalk on all seven building groups.
			var isSideWalkExist = _bgData.sidewalkFrontTexture != null && _bgData.sidewalkSideTexture != null;
			if (isSideWalkExist)
			{
				_sidewalk_FrontMaterial.mainTexture = _bgData.sidewalkFrontTexture;
				_sidewalk_SideMaterial.mainTexture = _bgData.sidewalkSideTexture;
			}
			_F_BuildingController.SetSidewalkObject(isSideWalkExist);
			_L_BuildingController.SetSidewalkObject(isSideWalkExist);
			_R_BuildingController.SetSidewalkObject(isSideWalkExist);
			_LL_BuildingController.SetSidewalkObject(isSideWalkExist);
			_LR_BuildingController.SetSidewalkObject(isSideWalkExist);
			_RL_BuildingController.SetSidewalkObject(isSideWalkExist);
			_RR_BuildingController.SetSidewalkObject(isSideWalkExist);

			var isStandObjectExist = _bgData.standObjectTexture != null;
			if (isStandObjectExist)
			{
				_standObjectMaterial.mainTexture = _bgData.standObjectTexture;
			}
			_F_BuildingController.SetStandObject(isStandObjectExist);
			_L_BuildingController.SetStandObject(isStandObjectExist);
			_R_BuildingController.SetStandObject(isStandObjectExist);
			_LL_BuildingController.SetStandObject(isStandObjectExist);
			_LR_BuildingController.SetStandObject(isStandObjectExist);
			_RL_BuildingController.SetStandObject(isStandObjectExist);
			_RR_BuildingController.SetStandObject(isStandObjectExist);

			_skySprite.SetTexture(_bgData.skyTexture);
			_skySprite.size = new Vector2(80, 3.78f);

			var isgroundExist = _bgData.groundTexture != null;
			if (isgroundExist)
			{
				_groundMaterial.mainTexture = _bgData.groundTexture;
			}

			// Tint is chosen from the time zone; only "night" also shows the moon.
			if (_timeZone == "day")
			{
				_screenColor = new UnityEngine.Color32(135, 74, 148, 255);
			}
			if (_timeZone == "evening")
			{
				_screenColor = new UnityEngine.Color32(87, 60, 92, 255);
			}
			if (_timeZone == "night")
			{
				_screenColor = new UnityEngine.Color32(47, 27, 85, 255);
				_moon.SetActive(true);
			}

			_1_ScreenMaterial.SetColor("_Color", _screenColor);
			_2_ScreenMaterial.SetColor("_Color", _screenColor);
			_3_ScreenMaterial.SetColor("_Color", _screenColor );

			// Fades the second screen to alpha 0 over one second only while a row two turns ahead
			// exists. For example, turn 7 gives 9 < 10 and fades; turn 8 gives 10 < 10 and does
			// not.
			if(currentTurn + 2 < _buildingTextureOrder.Length)
			{
				_2_ScreenMaterial.DOFade(0, 1);
			}
			for(int i = 0; i < _3_Buildings.Length; i++)
			{
				_3_Buildings[i].SetActive(currentTurn + 2 < _buildingTextureOrder.Length);
			}
		}



		/// <summary>
		/// Derives every texture file name from the record's main and sub type and queues each name
		/// for download. Sky and ground use the common name when their common flag is set. Sidewalk
		/// and stand-object names are added only when their flags are set. Both dictionaries are
		/// rebuilt on each call, so earlier names are dropped.
		/// </summary>
		public void RegisterDownloadImages(Model.MQuestBuilding mQuestBuilding)
		{
			string mainTypeName = mQuestBuilding.main_type_name;
			string subTypeName = mQuestBuilding.sub_type_name;
			_dicEnvironmentFileName = new Dictionary<EnvironmentType, string>()
			{
				{ EnvironmentType.sky, GetEnvironmentFileName(EnvironmentType.sky, mainTypeName, subTypeName,mQuestBuilding.common_sky_flag) },
				{ EnvironmentType.ground, GetEnvironmentFileName(EnvironmentType.ground, mainTypeName, subTypeName, mQuestBuilding.common_ground_flag) },
			};
			if (mQuestBuilding.sidewalk_flag)
			{
				_dicEnvironmentFileName.Add(EnvironmentType.sidewalk_side, GetEnvironmentFileName(EnvironmentType.sidewalk_side, mainTypeName, subTypeName, false));
				_dicEnvironmentFileName.Add(EnvironmentType.sidewalk_front, GetEnvironmentFileName(EnvironmentType.sidewalk_front, mainTypeName, subTypeName, false));
			}
			if (mQuestBuilding.stand_object_flag)
			{
				_dicEnvironmentFileName.Add(EnvironmentType.stand_object, GetEnvironmentFileName(EnvironmentType.stand_object, mainTypeName, subTypeName, false));
			}

			 _dicBuildingFileName = new Dictionary<BuildingType, string>
			 {
				{ BuildingType.front_1 , GetBuildingFileName(mainTypeName,subTypeName,BuildingType.front_1)},
				{ BuildingType.front_2 , GetBuildingFileName(mainTypeName,subTypeName,BuildingType.front_2)},
				{ BuildingType.side_1 , GetBuildingFileName(mainTypeName,subTypeName,BuildingType.side_1)},
				{ BuildingType.side_2 , GetBuildingFileName(mainTypeName,subTypeName,BuildingType.side_2)},
				{ BuildingType.side_3 , GetBuildingFileName(mainTypeName,subTypeName,BuildingType.side_3)},
				{ BuildingType.side_4 , GetBuildingFileName(mainTypeName,subTypeName,BuildingType.side_4)}
			 };

			var downloadTargetFileNames = _dicEnvironmentFileName.Values.ToList();
			downloadTargetFileNames.AddRange(_dicBuildingFileName.Values.ToList());
			foreach(var fileName in downloadTargetFileNames)
			{
				TextureLoader.Quest.RegisterDownloadInfo(fileName, ResourceDownloader.QueueType.Default);
			}
			_timeZone = subTypeName;
		}
		
		
		private string GetEnvironmentFileName(EnvironmentType type, string mainType, string subType,bool isCommon)
		{
			// Example: ground with main type X and sub type day gives ground_common_day.png when
			// common, otherwise ground_X_day.png.
			var fileName = isCommon ? $@"{type}_common_{subType}.png" : $@"{type}_{mainType}_{subType}.png";
			return fileName;
		}
		private string GetBuildingFileName(string mainType, string subType, BuildingType type)
		{
			// Example: building_X_day_side_2.png; the enum member name is used as written.
			return $@"building_{mainType}_{subType}_{type}.png";
		}
	
		/// <summary>
		/// Starts a load for every registered name and fills the returned object in each callback.
		/// front_1/front_2 go to the front list and side_1–side_4 go to the side list, in the order
		/// the callbacks run; that order fixes which texture an index picks. A field whose callback
		/// has not yet run is still null or absent from its list.
		/// </summary>
		private BackGroroundData GetBgData()
		{
			var bgData = new BackGroroundData();
			bgData.sideBuildingTextures = new List<Texture2D>();
			bgData.frontBuildingTextures = new List<Texture2D>();
			foreach (var pair in _dicBuildingFileName)
			{
				TextureLoader.Quest.LoadOrDownload(pair.Value, (Texture2D texture) =>
				{
					switch (pair.Key)
					{ 
						case BuildingType.front_1:
						case BuildingType.front_2:
							bgData.frontBuildingTextures.Add(texture);
							break;
						case BuildingType.side_1:
						case BuildingType.side_2:
						case BuildingType.side_3:
						case BuildingType.side_4:
							bgData.sideBuildingTextures.Add(texture);
							break;
					}
				});
			}
			foreach (var pair in _dicEnvironmentFileName)
			{
				TextureLoader.Quest.LoadOrDownload(pair.Value, (Texture2D texture) =>
				{
					switch (pair.Key)
					{
						case EnvironmentType.sky:
							// Sky and ground are set to repeat so that they tile.
							texture.wrapMode = TextureWrapMode.Repeat;
							bgData.skyTexture = texture;
							break;
						case EnvironmentType.sidewalk_side:
							bgData.sidewalkSideTexture = texture;
							break;
						case EnvironmentType.sidewalk_front:
							bgData.sidewalkFrontTexture = texture;
							break;
						case EnvironmentType.ground:
							texture.wrapMode = TextureWrapMode.Repeat;
							bgData.groundTexture = texture;
							break;
						case EnvironmentType.stand_object:
							bgData.standObjectTexture = texture;
							break;
					}
				});
			}

			return bgData;
		}


		/// <summary>
		/// Sets three of the four callbacks; _onCharaFade is assigned only through its own
		/// property.
		/// </summary>
		public void SetCallBacks(Action onStartProgress, Action onCharaAppear, Action onFinished)
		{
			_onStartProgress = onStartProgress;
			_onCharaAppear = onCharaAppear;
			_onFinished = onFinished;
		}
		
		/// <summary>
		/// Each of these three writes a Phase value to the Animator integer parameter "Phase".
		/// </summary>
		public void PlayWait()
		{
			_animator.SetInteger(_parameterName, (int)Phase.Wait);
		}
		public void PlayGoLeft()
		{
			_animator.SetInteger(_parameterName, (int)Phase.Left);
		}
		public void PlayGoRight()
		{
			_animator.SetInteger(_parameterName, (int)Phase.Right);
		}

		// AnimationClip から呼ばれるイベント
		private void OnStartProgress()
		{
			// The null checks let the animation events fire safely when the caller has set no
			// callback.
			if (_onStartProgress != null)
			{
				_onStartProgress();
			}
		}
		private void OnCharaAppear()
		{
			if (_onCharaAppear != null)
			{
				_onCharaAppear();
			}
		}
		private void OnCharaFade()
		{
			if (_onCharaFade != null)
			{
				_onCharaFade();
			}
		}
		private void OnFinished()
		{
			if (_onFinished != null)
			{
				_onFinished();
			}
		}
		

		/// <summary>
		/// 10 turn rows, each with 4 picks, one for each path position 0–3. Each pick is drawn
		/// independently.
		/// </summary>
		private BuildingTextureOrder[][] SetNewTextureOrder()
		{
			var BuildingTextureOrder = new BuildingTextureOrder[10][];
			for( int i = 0; i < 10; i++)
			{
				var row = new BuildingTextureOrder[4];
				for (int j = 0; j < row.Length; j++)
				{
					row[j] = GetTextureOrder();
				}
				BuildingTextureOrder[i] = row;
			}
			return BuildingTextureOrder;
		}

		

		/// <summary>
		/// turn is the new turn index, and the choice that led to it is stored at turn - 1, so turn
		/// must be at least 1 for a Left or Right status. Any other status leaves the record
		/// unchanged. The street is then retextured, fog is reset, and the Animator goes back to
		/// Wait.
		/// </summary>
		public void TurnProgress(int turn,SelectStatus selectStatus)
		{
			if(selectStatus == SelectStatus.Right)
			{
				_SelectRecord[turn - 1] = 1;
			}

			if(selectStatus == SelectStatus.Left)
			{
				_SelectRecord[turn - 1] = 2;
			}

			SetTextureFromRecord(turn);
			for (int i = 0; i < _3_Buildings.Length; i++)
			{
				_3_Buildings[i].SetActive(turn + 2 < _buildingTextureOrder.Length);
			}
			RenderSettings.fogStartDistance = 20;
			RenderSettings.fogEndDistance = 40;
			PlayWait();
		}

		/// <summary>
		/// The front group shows row turn at the current position. L and R show row turn + 1 at the
		/// two positions a Left or Right choice would reach, and the four far groups show row turn
		/// + 2 at all four positions. Whatever is previewed is what later appears in front. When
		/// turn + 1 reaches the row count, the end screen object is shown instead.
		/// </summary>
		public void SetTextureFromRecord(int turn)
		{
			var positions = GetPositionFromRecord(_SelectRecord);
			_F_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn][positions[turn]]));
			if (turn + 1 < _buildingTextureOrder.Length)
			{

				// Positions 0 and 2 mean the last choice was not Right. From them, Left leads to 0
				// and Right to 1, hence columns 0 and 1; from 1 or 3, Left leads to 2 and Right to
				// 3.
				if (positions[turn] == (int)Phase.Wait || positions[turn] == (int)Phase.Right)
				{
					_L_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 1][0]));
					_R_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 1][1]));
				}
				if (positions[turn] == (int)Phase.Left || positions[turn] == 3)
				{
					_L_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 1][2]));
					_R_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 1][3]));
				}
			}
			else
			{
				_1_ScreenObject.SetActive(true);
			}

			// Resets the colour to full alpha before any fade, so the previous turn's fade does
			// not carry over.
			_2_ScreenMaterial.SetColor("_Color", _screenColor );
			// LL/LR preview the moves from L's position (0 or 2), which reach columns 0 and 1.
			// RL/RR preview the moves from R's position (1 or 3), which reach columns 2 and 3.
			if (turn + 2 < _buildingTextureOrder.Length)
			{
				_2_ScreenMaterial.DOFade(0, 1);
				_LL_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 2][0]));
				_LR_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 2][1]));
				_RL_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 2][2]));
				_RR_BuildingController.SetTextures(GetBuildingTextures(_buildingTextureOrder[turn + 2][3]));
			}
		}

		/// <summary>
		/// Integer Random.Range excludes the upper bound, so the front index is 0–1 and each side
		/// index is 0–3.
		/// </summary>
		private BuildingTextureOrder GetTextureOrder()
		{
			return new BuildingTextureOrder()
			{
				F_BuildingNumber = UnityEngine.Random.Range(0, 2),
				L_L_BuildingNumber = UnityEngine.Random.Range(0, 4),
				L_R_BuildingNumber = UnityEngine.Random.Range(0, 4),
				R_L_BuildingNumber = UnityEngine.Random.Range(0, 4),
				R_R_BuildingNumber = UnityEngine.Random.Range(0, 4),
				B_L_BuildingNumber = UnityEngine.Random.Range(0, 4),
				B_R_BuildingNumber = UnityEngine.Random.Range(0, 4)
			};
		}


		/// <summary>
		/// Maps a pick to textures by list index; this throws if fewer than two front or four side
		/// textures have loaded.
		/// </summary>
		private BuildingTextures GetBuildingTextures(BuildingTextureOrder textureOrder)
		{
			return new BuildingTextures()
			{
				F_Building = _bgData.frontBuildingTextures[textureOrder.F_BuildingNumber],
				L_L_Building = _bgData.sideBuildingTextures[textureOrder.L_L_BuildingNumber],
				L_R_Building = _bgData.sideBuildingTextures[textureOrder.L_R_BuildingNumber],
				R_L_Building = _bgData.sideBuildingTextures[textureOrder.R_L_BuildingNumber],
				R_R_Building = _bgData.sideBuildingTextures[textureOrder.R_R_BuildingNumber],
				B_L_Building = _bgData.sideBuildingTextures[textureOrder.B_L_BuildingNumber],
				B_R_Building = _bgData.sideBuildingTextures[textureOrder.B_R_BuildingNumber]
			};
		}


		/// <summary>
		/// Walks the record starting from position 0. Each position encodes the last two choices:
		/// bit 0 is set when this choice was Right, and bit 1 is set when the previous position had
		/// bit 0 set. A record value of 0, or any value other than 1 or 2, gives 0. Example: record
		/// [1, 1, 2] gives positions [0, 1, 3, 2]. The result is one longer than the record, so 9
		/// entries cover 10 rows.
		/// </summary>
		private int[] GetPositionFromRecord(int[] record)
		{
			var positions = new int[record.Length + 1];
			positions[0] = 0;

			for (int i = 1; i < positions.Length; i++)
			{
				if (record[i - 1] == 1) //前がRight
				{
					if (positions[i - 1] == 0)
					{
						positions[i] = 1;
					}
					if (positions[i - 1] == 1)
					{
						positions[i] = 3;
					}
					if (positions[i - 1] == 2)
					{
						positions[i] = 1;
					}
					if (positions[i - 1] == 3)
					{
						positions[i] = 3;
					}
				}
				if (record[i - 1] == 2) //前がLeft
				{
					if (positions[i - 1] == 0)
					{
						positions[i] = 0;
					}
					if (positions[i - 1] == 1)
					{
						positions[i] = 2;
					}
					if (positions[i - 1] == 2)
					{
						positions[i] = 0;
					}
					if (positions[i - 1] == 3)
					{
						positions[i] = 2;
					}
				}
				if (record[i - 1] == 0)
				{
					positions[i] = 0;
				}
			}
			return positions;
		}

		/// <summary>
		/// Saves the whole grid as JSON so that Init on a later turn reloads the same picks.
		/// </summary>
		private void CreateNewTextureOrder()
		{
			_buildingTextureOrder = SetNewTextureOrder();
			PlayerPrefs.SetString(PREFS_KEY_QUEST_BUILDING_ORDER_DATA, LitJson.JsonMapper.ToJson(_buildingTextureOrder));
		}
		/// <summary>
		/// Falls back to a new grid when parsing yields null or throws.
		/// </summary>
		private void SetTextureOrderFromPrefs()
		{
			try
			{
				_buildingTextureOrder = LitJson.JsonMapper.ToObject<BuildingTextureOrder[][]>(PlayerPrefs.GetString(PREFS_KEY_QUEST_BUILDING_ORDER_DATA));
				if (_buildingTextureOrder == null)
				{
					CreateNewTextureOrder();
				}
			}
			catch
			{
				Debug.LogError("Broken PositionData Cache!!");
				CreateNewTextureOrder();
			}
		}


	}



	/// <summary>
	/// Indices for one street segment: F indexes the front textures and all others index the side
	/// textures. Each field maps to the same-named BuildingTextures field.
	/// </summary>
	public class BuildingTextureOrder
	{
		public int F_BuildingNumber;
		public int L_L_BuildingNumber;
		public int L_R_BuildingNumber;
		public int R_L_BuildingNumber;
		public int R_R_BuildingNumber;
		public int B_L_BuildingNumber;
		public int B_R_BuildingNumber;
	}

	/// <summary>
	/// Textures for the seven meshes of one QuestPlayBuildingController, applied by its
	/// SetTextures.
	/// </summary>
	public class BuildingTextures
	{
		public Texture2D F_Building;
		public Texture2D L_L_Building;
		public Texture2D L_R_Building;
		public Texture2D R_L_Building;
		public Texture2D R_R_Building;
		public Texture2D B_L_Building;
		public Texture2D B_R_Building;
	}

    /// <summary>
    /// Holds the loaded textures that all building groups share; turn is set by Init.
    /// </summary>
    [System.Serializable]
	public class BackGroroundData
	{
		public List<Texture2D> frontBuildingTextures;        //前面の建物画像
		public List<Texture2D> sideBuildingTextures;       //左右前後の建物画像
		public Texture2D groundTexture;           // 地面用の画像
		public Texture2D standObjectTexture;      //アスファルトの横に置いてある物
		public Texture2D sidewalkFrontTexture;    // 歩道前面の画像
		public Texture2D sidewalkSideTexture;     // 歩道横の画像
		public Texture2D skyTexture;              //空の画像
		public int turn;                          // ターン数
		public int[] selectList;
	}
}
