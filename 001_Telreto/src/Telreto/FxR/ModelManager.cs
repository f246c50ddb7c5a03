/*
 * Gives the rest of the game one shared access point to a set of storage components that sit
 * together on a single GameObject named by lookupName. Instance finds that object by name and
 * caches the component. Each storage property runs Init lazily before returning its cached
 * component, so whichever comes first, a property read or Start, initializes everything. Init
 * calls Init on every StorageBase attached, caches each concrete storage type in a field, and then
 * loads the recipe list. Awake keeps the object across scene loads so the cached lookups stay
 * valid.
 */
using UnityEngine;

namespace Telreto.FxR
{
	public class ModelManager : MonoBehaviour
	{
		//---------------------------------------------------------------------------
		#region Singleton Member
		//---------------------------------------------------------------------------

		static bool					didFindBefore = false;
		/// <summary>
		/// Scene object name that Instance searches for; protected static so it is shared by every
		/// ModelManager subclass.
		/// </summary>
		protected static string 	lookupName = "ModelManager";

		private static ModelManager instance;			/// static instance

		/// <summary>
		/// When no object with lookupName exists, the getter returns null without setting
		/// didFindBefore, so a read made before the manager's object is loaded returns null and a
		/// later read searches again.
		/// </summary>
		public static ModelManager Instance{
			get {
				if (instance == null && didFindBefore == false) 
				{  
					//게임 오브젝트를 이름으로 찾는다.
					GameObject gObject = GameObject.Find(lookupName);
					
					if(gObject != null)
					{
						instance = gObject.GetComponent<ModelManager>();
					}
					else
					{
						return null;
					}

					// The object exists but carries no ModelManager; a log is written, and because
					// didFindBefore is set next, every later read returns null without searching.
					if (instance == null) 
						Debug.Log("Couldn't find GameObject: "+lookupName);    

					didFindBefore = true;

					return instance;
				}

				// 이미 instance 를 찾아서 할 필요가 없음.
				return instance;
			}
		}
		#endregion
		//---------------------------------------------------------------------------

		// private Variables
		//---------------------------------------------------------------------------
		private bool	_isInited	= false;

		//---------------------------------------------------------------------------
		private SettingStorage		settingStorage;

		//---------------------------------------------------------------------------
		
		//---------------------------------------------------------------------------
		private GamePlayStorage		gamePlayStorage;
		private ApStorage			apStorage;
		private FriendsStorage		friendStorage;
		private RankingPeriodStorage	rankingStorage;
		private UserDataStorage		userDataStorage;
		private TextureStorage		textureStorage;
		private LocalDataStorage	localDataStorage;
		
		private PresentStorage		presentStorage;
		private ShopStorage			shopStorage;
		private ItemStorage			itemStorage;
		private InventoryStorage	inventoryStorage;
		private GotchaStorage		gotchaStorage;
		private DailyRewardStorage	dailyRewardStorage;
		private GuidebookStorage	guidebookStorage;
		private PartyStorage		partyStorage;
		private QuestStorage		questStorage;
		private GlobalRankingStorage	globalRankingStorage;
		private HellRankingStorage	hellRankingStorage;
		private MileageStorage		mileageStorage;

		private UserInfoStorage		userInfoStorage;
		private RecipeStorage		recipeStorage;
		private StoryStorage		storyStorage;
		private RankDataStorage		rankDataStorage;
		private AdventureLevelStorage	adventureLevelStorage;
		private HotDealStorage		hotDealStorage;

		private OptionStorage		optionStorage;

		private PartyPresetStorage	partyPresetStorage;

		private TestStorage			testStorage;
		
		//---------------------------------------------------------------------------

		//---------------------------------------------------------------------------
		#region Properties
		//---------------------------------------------------------------------------
		public SettingStorage			SettingStorage	{ get { Init(); return settingStorage; } }
		
		
		public GamePlayStorage			GamePlayStorage	{ get { Init(); return gamePlayStorage; } }
		/// <summary>
		/// Named ApModel although it returns the ApStorage component.
		/// </summary>
		public ApStorage				ApModel 		{ get { Init(); return apStorage; } }
		public FriendsStorage			FriendsStorage	{ get { Init(); return friendStorage; } }
		public RankingPeriodStorage		RankingPeriodStorage{ get { Init(); return rankingStorage; } }
		public UserDataStorage			UserDataStorage	{ get { Init(); return userDataStorage; } }
		public TextureStorage			TextureStorage	{ get { Init(); return textureStorage; } }
		public LocalDataStorage			LocalDataStorage{ get { Init(); return localDataStorage; } }
		
		public PresentStorage			PresentStorage	{ get { Init(); return presentStorage; } }
		public ShopStorage				ShopStorage		{ get { Init(); return shopStorage; } }
		public ItemStorage				ItemStorage		{ get { Init(); return itemStorage; } }
		public InventoryStorage			InventoryStorage { get { Init(); return inventoryStorage; } }
		public GotchaStorage			GotchaStorage	{ get { Init(); return gotchaStorage; } }
		public DailyRewardStorage		DailyRewardStorage{ get { Init(); return dailyRewardStorage; } }
		public GuidebookStorage			GuidebookStorage{ get { Init(); return guidebookStorage; } }
		public PartyStorage				PartyStorage	{ get { Init(); return partyStorage; } }
		public QuestStorage				QuestStorage	{ get { Init(); return questStorage; } }
		public GlobalRankingStorage		GlobalRankingStorage	{ get { Init(); return globalRankingStorage; } }
		public HellRankingStorage		HellRankingStorage	{ get { Init(); return hellRankingStorage; } }
		public MileageStorage			MileageStorage	{ get { Init(); return mileageStorage; } }

		public UserInfoStorage			UserInfoStorage	{ get { Init(); return userInfoStorage; } }
		public RecipeStorage			RecipeStorage	{ get { Init(); return recipeStorage; } }
		public StoryStorage				StoryStorage	{ get { Init(); return storyStorage; } }
		public RankDataStorage			RankDataStorage	{ get { Init(); return rankDataStorage; } }
		public AdventureLevelStorage	AdventureLevelStorage	{ get { Init(); return adventureLevelStorage; } }
		public HotDealStorage			HotDealStorage	{ get { Init(); return hotDealStorage; } }

		public OptionStorage			OptionStorage	{ get { Init(); return optionStorage; } }

		public PartyPresetStorage		PartyPresetStorage	{ get { Init(); return partyPresetStorage; } }

		public TestStorage				TestStorage			{ get { Init(); return testStorage; } }
		#endregion
		//---------------------------------------------------------------------------

		//---------------------------------------------------------------------------
		#region Init
		//---------------------------------------------------------------------------
		private void Init()
		{
			if(!_isInited)
			{
				// The flag is set before any storage runs its Init, so a storage that reads a
				// ModelManager property during its own Init gets an immediate return instead of
				// recursion; at that point the cached fields have not been assigned yet, since
				// that happens after the loop.
				_isInited = true;

				// Initializes every StorageBase on this object, including any type not cached in a
				// field below, in the order GetComponents returns them.
				StorageBase[] storages = GetComponents<StorageBase>();
				foreach ( StorageBase storage in storages )
				{
					storage.Init();
				}
				
				// Caching happens after the Init loop, so the properties hand out storages that
				// have already run Init.
				settingStorage 	= GetComponent<SettingStorage>();

				
				gamePlayStorage = GetComponent<GamePlayStorage>();
				apStorage 		= GetComponent<ApStorage>();
				friendStorage 	= GetComponent<FriendsStorage>();
				rankingStorage 	= GetComponent<RankingPeriodStorage>();
				userDataStorage	= GetComponent<UserDataStorage>();
				textureStorage 	= GetComponent<TextureStorage>();
				localDataStorage= GetComponent<LocalDataStorage>();
				presentStorage 	= GetComponent<PresentStorage>();
				shopStorage		= GetComponent<ShopStorage>();
				itemStorage		= GetComponent<ItemStorage>();
				inventoryStorage= GetComponent<InventoryStorage>();
				gotchaStorage	= GetComponent<GotchaStorage>();
				dailyRewardStorage = GetComponent<DailyRewardStorage>();
				guidebookStorage = GetComponent<GuidebookStorage>();
				partyStorage = GetComponent<PartyStorage>();
				questStorage = GetComponent<QuestStorage>();
				globalRankingStorage = GetComponent<GlobalRankingStorage>();
				hellRankingStorage = GetComponent<HellRankingStorage>();
				mileageStorage = GetComponent<MileageStorage>();

				userInfoStorage = GetComponent<UserInfoStorage>();
				recipeStorage = GetComponent<RecipeStorage>();
				storyStorage = GetComponent<StoryStorage>();
				rankDataStorage = GetComponent<RankDataStorage>();
				adventureLevelStorage = GetComponent<AdventureLevelStorage>();
				hotDealStorage = GetComponent<HotDealStorage>();

				optionStorage = GetComponent<OptionStorage>();

				partyPresetStorage = GetComponent<PartyPresetStorage>();

				testStorage = GetComponent<TestStorage>();

				// Runs last, after every storage has been initialized and cached.
				recipeStorage.LoadRecipeList();

				Debug.Log("ModelManager => Init");
			}
		}
		#endregion
		//---------------------------------------------------------------------------

		// MonoBehaviour Functions
		//---------------------------------------------------------------------------
		#region Mono
		//---------------------------------------------------------------------------
		void Awake()
		{
			// Keeps the manager's GameObject, and with it all attached storages, alive across
			// scene loads, which the cached Instance reference relies on.
			DontDestroyOnLoad(this);
		}
		
		
		void Start()
		{
			// Initializes at startup if no property read has already done it.
			if(!_isInited)
				Init();
		}
		#endregion
		//---------------------------------------------------------------------------
		
	}
}
