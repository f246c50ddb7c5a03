/*
 * Singleton MonoBehaviour that drives the GUI. It instantiates page and popup prefabs under the
 * Page and Popup parents, keeps a stack of open popups with tooltip and overlay subsets, and
 * toggles the fade panel and the top and bottom bars. Most public entry points call Init first,
 * which runs once to hide both bars, optionally clear statically placed children and open default
 * entities. Opened entities hand an EntityMetaData to each ControllerBase's Init. Closing one
 * raises EntityClosedEvent, deactivates it and queues it, and LateUpdate destroys the queue at
 * frame end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Telreto.FxR.GUI
{
	/// <summary>
	/// A path-and-metadata pair, serializable so that DefaultPage and DefaultPopup can be set as
	/// serialized fields.
	/// </summary>
	[Serializable]
	public class EntityData {
		public string Path;
		public EntityMetaData MetaData;
	}

	/**
	 * ゲーム全体のGUIをコントロールするコントローラです<BR>
	 * シングルトン
	 */
	public class GUIController : MonoBehaviour
	{
		private static GUIController instance;

		// **********************************
		// 
		// マスター側からGUIControllerにアクセスする静的変数
		// 
		// **********************************
		protected static string lookupName = "GUIController";

		/// <summary>
		/// Looks up the GameObject named lookupName on first access and caches its component,
		/// returning null when none is found. Awake gives the host that name, and OnDestroy clears
		/// the cache so the next access searches again.
		/// </summary>
		public static GUIController Instance
		{
			get
			{
				if (GUIController.instance == null)
				{
					GameObject _go = GameObject.Find(GUIController.lookupName);
					if (_go == null) return null;
					GUIController.instance = _go.GetComponent<GUIController>();
					return GUIController.instance;
				}

				return GUIController.instance;
			}
		}

		/**
     * 現在表示しているページのPath
     * */
		private string currentPagePath = null;

		/**
		 * 現在フォーカスしている箇所
		 * */
		private FocusTo isFocusing = FocusTo.Login;

		public enum FocusTo {Login, Gotcha, Main, Quest, Invite, Message, Setting};

		/**1回目の場合はnullを返す。*/
		public string CurrentPagePath
		{
			get
			{
				return this.currentPagePath;
			}
		}

		public FocusTo IsFocusing
		{
			get
			{
				return isFocusing;
			}
			set
			{
				this.isFocusing = value;
			}
		}

        /**
         * 常時表示するTextのCacheを持っているオブジェクト
         * */
        public UILabel2 TutorialTextCacheLabel;

		/**
         * 突然はじまる用の黒フェードのパネルの参照
         * */
		public Fade fade;

		/**
		 * 個別ページを入れておく親の参照
		 * */
		public GameObject Page;

		[SerializeField]
		private BottomBarController bottomBar;

		private bool isBottomBarInited;

		[SerializeField]
		private TopBarController topBar;

		private bool isTopBarInited;

		public ActorWeaponPanel ActorWeaponPanel;

		/**
		 * 個別ポップアップを入れておく親の参照
		 * */
		public GameObject Popup;

		/** ショップ階層管理のGameObjectの参照。これとその子以下で一つの階層であるとみな */
		private GameObject shopPopup;

		/**
         * GUIControllerが初期化されたときにデフォルトで読み込むページ
         * trueにした場合、静的に読み出すように
         * */
		public bool EnableDefaultPage = false;

		public EntityData DefaultPage = new EntityData();

		/**
         * GUIControllerが初期化されたときすべてのポップアップを削除するか
         * trueにした場合、静的に読み出したポップアップをクリアする
         * */
		public bool RemovePopupAtInit = true;

		/** GUIControllerが初期化されたときにすべてのページを削除するか
		 * trueにした場合、静的に読み出したページをクリアする。*/
		public bool RemovePageComponentAtInit = true;

		/**
         * GUIControllerが初期化されたときにデフォルトでポップアップするページ
         * EnableDefaultPageがfalseであるとポップアップしない
         * */
		public bool EnableDefaultPopup = false;
		public EntityData DefaultPopup = new EntityData();

		/** ページが変わったら発火するイベント<BR>
		 * 引数にはるPageの名前が入ります
		 * */
		public event Action<string> EntityPageOpenedEvent;

		/** ポップアップが出たら発火するイベント<BR>
		 * 引数にはるPopupの名前が入ります
		 * */
		public event Action<string> EntityPopupOpenedEvent;

		/** Closeが押されたら発火するイベント<BR>
		 * 引数にはるPageかPopupの名前が入ります
		 * */
		public event Action<string> EntityClosedEvent;

		/**現在開いているページ*/
		private GameObject _curPage;
		/// <summary>
		/// Counts every open popup, tooltips and overlays included.
		/// </summary>
		public int PopupAmount
		{
			get
			{
				return this._popupPanelList.Count;
			}
		}
		/**ポップアップレイヤー*/
		private readonly List<GameObject> _popupPanelList = new List<GameObject>();
		/**ツールチップレイヤー。並びはポップアップレイヤーと同じでその部分集合*/
		private readonly List<GameObject> _tooltipPanelList = new List<GameObject>();
		/**オーバーレイパネルレイヤー。並びはポップアップレイヤーと同じでその部分集合*/
		private List<GameObject> _overlayPanelList = new List<GameObject>();
		/**最前面のポップアップパネルを得る*/
		public GameObject FrontPopupPanel {get {return this._popupPanelList[this._popupPanelList.Count - 1];}}

		/**ページ生成完了後にPage, Popup以下のGameObjectを消去するため、閉じたGameObjectを待機しておくリスト。*/
		private readonly List<GameObject> _closedEntities = new List<GameObject>();

		/**全てのページに無条件で渡されるEntityMetaDataクラスが管理しているHashtable*/
		private EntityMetaData defaultEntityMetaData = new EntityMetaData();

		void Awake()
		{
			gameObject.name = GUIController.lookupName;
		}

		void OnDestroy()
		{
			GUIController.instance = null;
		}

		private bool isInited;
		private void Init()
		{
			if (this.isInited)
			{
				return;
			}
			// Set before the body so that the bar-hiding, OpenEntityPage and OpenEntityPopup calls
			// below, which call Init themselves, return at once instead of recursing.
			this.isInited = true;

			this.HideBottomBar ();
			this.HideTopBar ();

			if (this.RemovePageComponentAtInit)
			{
				this.DestroyAllChildren(this.Page);
			}
			if (this.RemovePopupAtInit)
			{
				this.DestroyAllChildren(this.Popup);
			}
			if (this.EnableDefaultPage)
			{
				this.OpenEntityPage(this.DefaultPage.Path, this.DefaultPage.MetaData);
			}
			if (this.EnableDefaultPopup)
			{
				this.OpenEntityPopup(this.DefaultPopup.Path, this.DefaultPopup.MetaData);
			}
		}
		/// <summary>
		/// Uses DestroyImmediate so statically placed children are gone before Init opens default
		/// entities under the same parents.
		/// </summary>
		private void DestroyAllChildren(GameObject gameObject)
		{
			Transform transforms = gameObject.transform;
			for (int i = transforms.childCount - 1; i >= 0; i--)
			{
				// Destroys from the last child so the remaining indices stay valid.
				DestroyImmediate(transforms.GetChild(i).gameObject);
			}
		}

		/**不本意な階層の崩れを起こさないように、フレーム最後に閉じたGameObjectは消去処理を行う*/
		private void LateUpdate()
		{
			//閉じたGUIを消去する
			if (this._closedEntities.Count > 0)
			{
				// Entities queued by CloseEntity are destroyed here, after the frame's updates.
				// The list is cleared only after the loop, because changing a List during foreach
				// throws.
				foreach (GameObject entity in this._closedEntities)
				{
					DestroyImmediate(entity);
				}
				this._closedEntities.Clear();
			}
		}

		/**
         * ページを開く
         * 
         * pathにはResourceのOutGameフォルダからの標準パスを記述する
         * */
		public void OpenEntityPage(string path, EntityMetaData metaData = null)
		{
			this.Init();

			// Reopening the current path without metadata does nothing; any metadata, even for the
			// same path, forces a fresh instance.
			if (path == this.currentPagePath && metaData == null)
			{
				return;
			}

			this.ShowFadeIn();
			this.HideBottomBar();
			this.HideTopBar();

			// The old page is only deactivated and queued here, so for the rest of the frame it
			// still exists next to the new one.
			if(this._curPage != null)
			{
				this.CloseEntity(this._curPage);
			}

			if (this.ActorWeaponPanel != null) {
				this.ActorWeaponPanel.HideHero ();
			}

			// currentPagePath is recorded even if OpenEntity returns null, and listeners and
			// TutorialManager are given the path afterwards.
			this._curPage = this.OpenEntity(this.Page, path, metaData);
			this.currentPagePath = path;
			if (this.EntityPageOpenedEvent != null)
			{
				this.EntityPageOpenedEvent(path);
			}
            TutorialManager.Instance.RefreshOpeningEntityName(path);

		}

		/**
         * ポップアップを立ち上げる
         * 
         * pathにはResourceのOutGameフォルダからの標準パスを記述する
         * */
		public GameObject OpenEntityPopup(string path, EntityMetaData metaData = null)
		{
			return this.OpenEntityPopup(path, metaData, false);
		}
		public GameObject OpenEntityPopup(string path, EntityMetaData metaData, bool isIngame)
		{
			this.Init();
			GameObject newPopup = this.OpenEntity(this.Popup, path, metaData, isIngame);
			//端末Backキーの動作監視用に重ねて表示されているポップレイヤーを管理する
			Vector3 position;
			// Each popup is placed 10 units lower on local z than the newest one. With popups at z
			// 0 and -10, the next goes to -20; the first sits at the origin.
			if(this._popupPanelList.Count > 0)
			{
                position = this._popupPanelList.Last().transform.localPosition;
                position.z -= 10;
			}
			else
			{
                position = new Vector3(0, 0, 0);
			}
            newPopup.transform.localPosition = position;
			this._popupPanelList.Add(newPopup);
            if (this.EntityPopupOpenedEvent != null)
            {
                this.EntityPopupOpenedEvent(path);
            }
            TutorialManager.Instance.RefreshOpeningEntityName(path);

			// Tooltip membership follows the metadata's type, TooltipEntityMetadata, while overlay
			// membership follows its keys.
			if (metaData is TooltipEntityMetadata)
			{
				this._tooltipPanelList.Add(newPopup);
			}

			// Metadata with is_overlay_panel or tooltip_number joins the overlay list and leaves
			// the actor weapon panel alone. hide_aura_only hides only the aura. Anything else,
			// null metadata included, hides the panel for this popup. CloseEntity restores both.
			if (metaData != null) {
				if (metaData["is_overlay_panel"] != null || metaData["tooltip_number"] != null) {
					this._overlayPanelList.Add(newPopup);
				} else if (metaData["hide_aura_only"] != null) {
					Instance.ActorWeaponPanel.SetAuraVisibility (false);
				} else  {
					Instance.ActorWeaponPanel.TemporaryVisibility (newPopup, false);
				}
			} else {
				Instance.ActorWeaponPanel.TemporaryVisibility(newPopup, false);
			}

			return newPopup;
		}

		/** ショップポップアップの開表示処理
		 * すでにショップポップアップが開かれていれば、指定されたタブを開くようにし、閉じられていれば新たに開く*/
		public GameObject OpenEntityShopPopup(EntityMetaData metaData) {
			if (this.shopPopup != null) {
				string button;
				if (metaData["pressed_button_type"] is string) {
					button = metaData["pressed_button_type"] as string;
				} else {
					// Default tab when the metadata gives no string for pressed_button_type.
					button = "ruby2";
				}
				ShopPopupController chain = this.shopPopup.GetComponentInChildren<ShopPopupController>();
				if (chain != null) {
					chain.TabChange(button);
				}
			} else {
				metaData["title"] = TextManager.Instance["Shop.StableLabels.Title"];
				this.shopPopup = this.OpenEntityPopup("Popup/ShopPopupPanel", metaData);
			}

			return this.shopPopup;
		}

		private GameObject OpenEntity(GameObject parent, string path, EntityMetaData metaData)
		{
			return OpenEntity (parent, path, metaData, false);
		}

		/// <summary>
		/// Null metadata falls back to the one shared defaultEntityMetaData, so all entities opened
		/// without metadata see the same object. It is initialized whenever IsInitialized is false.
		/// </summary>
		private GameObject OpenEntity(GameObject parent, string path, EntityMetaData metaData, bool isIngame)
		{
			if (metaData == null)
			{
				metaData = this.defaultEntityMetaData;
			}
			if (!metaData.IsInitialized)
			{
				metaData.Init();
			}

			// The path is prefixed with InGame/ or OutGame/ depending on isIngame.
			GameObject prefab = ResourceManager.Instance.LoadGUIResource((isIngame ? "InGame/" : "OutGame/") + path).gameObject;
			if (prefab == null)
			{
				Debug.Log("Given entity path: " + path + " is wrong.");
				return null;
			}
			System.Object newObj = Instantiate(prefab);
			GameObject newEntity = newObj as GameObject;

			if (newEntity != null)
			{
				AddSubPanel[] addSubPanels = newEntity.GetComponentsInChildren<AddSubPanel>();
				foreach (AddSubPanel addSubPanel in addSubPanels)
				{
					addSubPanel.AddSubPanels();
				}

				// Controllers are collected after AddSubPanels has run, so each ControllerBase
				// present under newEntity at that point gets Init(metaData).
				ControllerBase[] controllers = newEntity.GetComponentsInChildren<ControllerBase>();
				foreach (ControllerBase controller in controllers)
				{
					controller.Init(metaData);
				}

				// Setting transform.parent keeps world values, so local position and scale are
				// copied from the prefab afterwards.
				newEntity.transform.parent = parent.transform;
				newEntity.transform.localPosition = prefab.gameObject.transform.localPosition;
				newEntity.transform.localScale = prefab.gameObject.transform.localScale;
				// Drops the 7-character "(Clone)" suffix that Instantiate appends, so
				// "ShopPopupPanel(Clone)" becomes "ShopPopupPanel", the name EntityClosedEvent
				// later reports.
				newEntity.name = newEntity.name.Substring(0, newEntity.name.Length - 7);
			}
			else
			{
				Debug.Log("Can't open entity path: " + path);
			}
			return newEntity;
		}

        // **********************************
        // 
        // Popup エンティティを消す (引数なしverは現在のPopup全部を消す)
        // 
        // **********************************
		//エンティティを全て閉じることの汎用メソッド
		public void CloseEntityAllTooltips()
		{
			this.ClosePopups(this._tooltipPanelList);
		}
		public void CloseEntityAllPopups()
		{
			this.ClosePopups(this._popupPanelList);
		}
		public void CloseEntityAllOverlayPanels()
		{
			this.ClosePopups(this._overlayPanelList);
		}
		private void ClosePopups(List<GameObject> targetList)
		{
			this.Init();

			// Iterates a copy because CloseEntityPopup removes the target from all three lists,
			// including the one being walked.
			List<GameObject> tmpList = new List<GameObject>(targetList);

			foreach (GameObject target in tmpList)
			{
				this.CloseEntityPopup(target);
			}
		}

		/// <summary>
		/// Closes the frontmost popup that is not a tooltip, searching from the end of the popup
		/// list.
		/// </summary>
		public void CloseEntityPopupExceptTooltip()
		{
			this.Init();
			if (this._popupPanelList.Count <= 0)
			{
				return;
			}
			// Does nothing when every open popup is a tooltip.
			GameObject target = this._popupPanelList.LastOrDefault(n => !this._tooltipPanelList.Contains(n));
			if (target != null)
			{
				this.CloseEntityPopup(target);
			}
		}

		public void CloseEntityTooltip()
		{
			this.Init();
			if (this._tooltipPanelList.Count <= 0)
			{
				return;
			}
			// Closes only the newest tooltip.
			this.CloseEntityTooltip(this._tooltipPanelList.Last());
		}

		public void CloseEntityTooltip(GameObject target)
		{
			this.CloseEntityPopup(target);
		}

		/** ポップアップエントリを閉じる*/
		public void CloseEntityPopup(GameObject target)
		{
			// Removing the target from all three lists keeps the tooltip and overlay lists subsets
			// of the popup list.
			this.Init();
			this.CloseEntity(target);
			this._popupPanelList.RemoveAll(n => n.Equals(target));
			this._tooltipPanelList.RemoveAll(n => n.Equals(target));
			this._overlayPanelList.RemoveAll(n => n.Equals(target));
		}

		/// <summary>
		/// Controllers get PrepareToDestory before SetActive(false), because
		/// GetComponentsInChildren without includeInactive skips inactive objects. Visibility of
		/// the actor weapon panel and aura, which OpenEntityPopup may have turned off, is restored
		/// afterwards.
		/// </summary>
		private void CloseEntity(GameObject target)
		{
			if (target != null)
			{
				if (this.EntityClosedEvent != null)
				{
					this.EntityClosedEvent(target.name);
				}

				ControllerBase[] controllers = target.GetComponentsInChildren<ControllerBase>();
				foreach (ControllerBase controller in controllers)
				{
					controller.PrepareToDestory();
				}

				target.SetActive(false);

				this._closedEntities.Add(target);
				Instance.ActorWeaponPanel.TemporaryVisibility (target, true);
				Instance.ActorWeaponPanel.SetAuraVisibility (true);
			}
		}

        // **********************************
        // 
        // フェード
        // 
        // **********************************
		public void ShowFadeInImmediate()
		{
			this.Init();
			this.fade.ShowBlack(-1, 0, -1, 0);
		}
		public void ShowFadeIn()
		{
			this.Init();
			this.fade.ShowBlack(-1, 0, 0.5f, 0);
		}
		public void ShowFadeOutImmediate()
		{
			this.Init();
			this.fade.ShowBlack(-1, 0, -1, 1);
		}
		public void ShowFadeOut()
		{
			this.Init();
			this.fade.ShowBlack(0.5f, 0, -1, 1);
		}

        // **********************************
        // 
        // ボトムバー表示処理
        // 
        // **********************************
        public void ShowBottomBar()
        {
			this.Init();
            // The bar is activated on every show, but Init(null) runs only on the first, so later
            // shows do not re-run it.
            this.bottomBar.gameObject.SetActive(true);
            if (!this.isBottomBarInited)
            {
                this.isBottomBarInited = true;
                this.bottomBar.Init(null);
            }
        }

		public void HideBottomBar()
		{
			this.Init();
			this.bottomBar.gameObject.SetActive(false);
		}

		// **********************************
		// 
		// トップバー表示処理
		// 
		// **********************************
		public void ShowTopBar()
		{
			this.Init();
			this.topBar.gameObject.SetActive(true);
			if (!this.isTopBarInited)
			{
				this.isTopBarInited = true;
				this.topBar.Init(null);
				// Only on the top bar's first show does the bottom bar get the current page path,
				// which is null if no page has been opened yet.
				this.bottomBar.OnEntityNameChanged(this.currentPagePath);
			}
		}
		
		public void HideTopBar()
		{
			this.Init();
			this.topBar.gameObject.SetActive(false);
		}
	}
}
