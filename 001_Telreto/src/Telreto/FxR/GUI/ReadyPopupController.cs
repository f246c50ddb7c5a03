/*
 * Runs the ready popup shown before a game starts. Init picks the game mode from the popup
 * metadata and the cached "config_ui" flags, sorts and builds the friend list, and keeps
 * SettingStorage.SelectedFriend and the local selection index in step with the friend the list
 * centers on. The three item buttons and the buy button share one ShopItemMatch, which sets what
 * the price panel shows and which product a purchase sends. Each start button sets the mode flags
 * in SettingStorage, then picks the friend to play with. That friend is the stored one, a
 * recommended friend taken directly, or a friend unlocked through the "unlock_friend" API after a
 * confirm popup. A coroutine then centers the list on that friend and calls GamePlayController.
 * Init must run before any handler, because it resolves the view and the inventory list they use,
 * and OnDestroy removes the event handlers Init adds.
 */
using Telreto.FxR.Api;
using Telreto.FxR.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telreto.FxR.GUI
{

  public class ReadyPopupController : PopupController
  {
    /// <summary>
    /// Links the shown shop item to the product id string that ItemProducts and the purchase API
    /// use. Setting ItemType also sets SelectedItem, so SelectedItem only changes when ItemType is
    /// set to one of the five listed types and stays null until the first set.
    /// </summary>
    private class ShopItemMatch
    {
      private string selectedItem;
      private ReadyPopupView.ShopItemType itemType;
      public string SelectedItem { get { return selectedItem; } }
      public ReadyPopupView.ShopItemType ItemType
      {
        get { return itemType; }
        set
        {
          itemType = value;
          switch (value)
          {
            case ReadyPopupView.ShopItemType.BERSERK:
              selectedItem = "berserk";
              break;
            case ReadyPopupView.ShopItemType.REVIVAL:
              selectedItem = "revival";
              break;
            case ReadyPopupView.ShopItemType.SHIELD:
              selectedItem = "shield";
              break;
            case ReadyPopupView.ShopItemType.RUBYPLUS:
              selectedItem = "rubyplus";
              break;
            case ReadyPopupView.ShopItemType.MAGNET:
              selectedItem = "magnet";
              break;
          }
        }
      }
    }

    /// <summary>
    /// Init selects berserk through OnBerserkItemPressed, so a buy press after Init always has a
    /// product id.
    /// </summary>
    ShopItemMatch shopItemMatch = new ShopItemMatch();
    InventoryListController inventoryListController;
    ReadyPopupView readyPopupView;
    /// <summary>
    /// Game mode passed to MakeList whenever the friend list is rebuilt; Init is the only place
    /// that sets it.
    /// </summary>
    long useGameMode;
    [SerializeField]
    FriendModel virtualFriendModel;
    /// <summary>
    /// Position of the chosen friend in FriendsStorage, handed to MakeList so the rebuilt list
    /// starts from that friend.
    /// </summary>
    int selectedFriendIndex = 0;

    void Start()
    {
      StatisticsManager.Instance.LogEvent("enter_game_start");
    }

    public override void Init(EntityMetaData metadata)
    {
      // The base Init sets view, so the cast below only works after it.
      base.Init(metadata);

      readyPopupView = view as ReadyPopupView;
      useGameMode = Telreto.FxR.Api.GameMode.NORMAL;

      inventoryListController = GetComponentInChildren<InventoryListController>();
      // Removed again in OnDestroy, so the list does not keep calling a destroyed popup.
      if (inventoryListController != null) { inventoryListController.SelectedFriendChanged += OnListSelectedFriendChanged; }

      if (ModelManager.Instance.SettingStorage != null && ModelManager.Instance.FriendsStorage != null)
      {
        FriendsStorage friendsStorage = ModelManager.Instance.FriendsStorage;
        SettingStorage settingStorage = ModelManager.Instance.SettingStorage;
        // The sorter's result comes before SetLatestFriend and the index lookup, so both work on
        // the sorted storage.
        FriendListSorter friendListSorter = GetComponentInChildren<FriendListSorter>();
        friendListSorter.InitSortList();
        friendListSorter.SortList();

        // Replaces any earlier choice with the first eligible friend when one exists, so the index
        // read next points at that friend.
        SetLatestFriend();
        selectedFriendIndex = friendsStorage.GetIndexByFriendId(settingStorage.SelectedFriend);

        // Any change or re-sort of the friend storage rebuilds the list with the current index and
        // mode.
        friendsStorage.FriendsStorageChanged += RemakeFriendList;
        friendsStorage.FriendsSort += RemakeFriendList;
      }

      // When the metadata names story mode, only SetStoryMode may run; the mode buttons are left
      // as they are and useGameMode stays NORMAL.
      if (metadata["is_story_mode"] != null)
      {
        bool isStoryMode = (bool)metadata["is_story_mode"];
        if (isStoryMode) { readyPopupView.SetStoryMode(); }
      }
      else
      {
        // 한 가지라도 있으면 전환 가능
        bool storyModeAvailable = false;
        // Each flag counts only when its value is the string "Y"; a missing key, or a value that
        // is not a string, counts as off.
        MemoryKeyValueCache apiCache = ApiManager.Instance.Cache;
        if (apiCache["config_ui"] is Hashtable)
        {
          Hashtable config = apiCache["config_ui"] as Hashtable;
          string usingHellCode = config.ContainsKey("using_hell_mode") ? config["using_hell_mode"] as string : "N";
          string usingBlitzCode = config.ContainsKey("using_blitz_mode") ? config["using_blitz_mode"] as string : "N";
          if (usingHellCode == "Y" || usingBlitzCode == "Y")
          {
            storyModeAvailable = true;
          }
        }

        if (!storyModeAvailable)
        {
          // With both flags off, the view is told other modes cannot be chosen and useGameMode
          // stays NORMAL.
          readyPopupView.SetInvalidOtherMode();
        }
        else
        {
          // Blitz is checked first, so metadata with both blitz and hell true opens in blitz mode.
          if (metadata["is_blitz_mode"] != null && (bool)metadata["is_blitz_mode"])
          {
            useGameMode = Telreto.FxR.Api.GameMode.BLITZ;
            readyPopupView.EnableNormalModeButton(false);
            readyPopupView.EnableHellModeButton(false);
            readyPopupView.EnableBlitzModeButton(true);
          }
          else if (metadata["is_hell_mode"] != null && (bool)metadata["is_hell_mode"])
          {
            useGameMode = Telreto.FxR.Api.GameMode.HELL;
            readyPopupView.EnableNormalModeButton(false);
            readyPopupView.EnableHellModeButton(true);
            readyPopupView.EnableBlitzModeButton(false);
          }
          else
          {
            useGameMode = Telreto.FxR.Api.GameMode.NORMAL;
            readyPopupView.EnableNormalModeButton(true);
            readyPopupView.EnableHellModeButton(false);
            readyPopupView.EnableBlitzModeButton(false);
          }
        }
      }
      // Runs after the mode is known: party info fills the view, berserk becomes the shown item,
      // and list centering waits for the coroutine.
      CheckPartyInfo();
      OnBerserkItemPressed();
      StartCoroutine(SetCenterAfter1Frame());
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      if (inventoryListController != null) { inventoryListController.SelectedFriendChanged -= OnListSelectedFriendChanged; }
      // Same storage check as Init, so the handlers are removed from the storage they were added
      // to.
      if (ModelManager.Instance.SettingStorage != null && ModelManager.Instance.FriendsStorage != null)
      {
        ModelManager.Instance.FriendsStorage.FriendsStorageChanged -= RemakeFriendList;
        ModelManager.Instance.FriendsStorage.FriendsSort -= RemakeFriendList;
      }
    }



    /// <summary>
    /// A yielded float is not a yield instruction Unity knows, so each yield here waits one frame.
    /// The list is rebuilt a frame after Init, so it is built after its children have started. The
    /// config flags are read again after a second frame.
    /// </summary>
    IEnumerator SetCenterAfter1Frame()
    {
      yield return 1.0f;
      // ShouldCheckSelected is set only after the rebuild, so the list checks its selection
      // against the new items.
      if (inventoryListController != null) { RemakeFriendList(); inventoryListController.ShouldCheckSelected = true; }
      yield return 1.0f;
      bool usingHellMode = false;
      bool usingBlitzMode = false;
      MemoryKeyValueCache apiCache = ApiManager.Instance.Cache;
      if (apiCache["config_ui"] is Hashtable)
      {
        Hashtable config = apiCache["config_ui"] as Hashtable;
        string usingHellCode = config.ContainsKey("using_hell_mode") ? config["using_hell_mode"] as string : "N";
        string usingBlitzCode = config.ContainsKey("using_blitz_mode") ? config["using_blitz_mode"] as string : "N";
        if (usingHellCode == "Y") { usingHellMode = true; }
        if (usingBlitzCode == "Y") { usingBlitzMode = true; }
      }
    }

    /// <summary>
    /// Rebuilds the party list from the stored index and mode, then snaps it straight to the stored
    /// selected friend. FriendsStorage is indexed by user id, as elsewhere in this class.
    /// </summary>
    void RemakeFriendList()
    {
      inventoryListController.MakeList(InventoryItemType.PARTY, selectedFriendIndex, useGameMode);

      if (ModelManager.Instance.FriendsStorage != null && ModelManager.Instance.SettingStorage.SelectedFriend != null)
      {
        inventoryListController.TeleportSetCenterForList(ModelManager.Instance.FriendsStorage[ModelManager.Instance.SettingStorage.SelectedFriend]);
      }
    }

    /// <summary>
    /// Called by the list each time its centered friend changes. Only a friend that can receive AP
    /// and is not a recommended friend becomes SelectedFriend; any other friend makes
    /// SetLatestFriend pick a fallback. The index still follows the centered friend. For example,
    /// centering a recommended friend R previews R and stores the first eligible app friend as
    /// SelectedFriend, but selectedFriendIndex becomes R's index.
    /// </summary>
    public void OnListSelectedFriendChanged(FriendModel friendModelToUse)
    {
      if (virtualFriendModel != friendModelToUse)
      {
        virtualFriendModel = friendModelToUse;

        readyPopupView.SetPreview(friendModelToUse);
        readyPopupView.CheckFriendParty(friendModelToUse.Slot.ActorModel.Id);
        readyPopupView.SetFriendCharacterThumbnail(friendModelToUse.Slot.ActorModel);

        if (friendModelToUse.ApSendable && !friendModelToUse.IsRecommendFriend)
        {
          ModelManager.Instance.SettingStorage.SelectedFriend = friendModelToUse.UserId;
        }
        else
        {
          SetLatestFriend();
        }
        selectedFriendIndex = ModelManager.Instance.FriendsStorage.GetIndexByFriendId(friendModelToUse.UserId);
      }
    }

    public void OnBlockHellGetSetButtonPressed()
    {
    }

    /// <summary>
    /// The mode flags are set before the centered-friend check, so a tap with nothing centered
    /// still switches the stored mode to story but starts nothing.
    /// </summary>
    public void OnStoryModeButtonPressed()
    {
      ModelManager.Instance.SettingStorage.StoryModeActive = true;
      ModelManager.Instance.SettingStorage.hellModeActive = false;
      ModelManager.Instance.SettingStorage.BlitzModeActive = false;

      // The stored friend is read before any branch, so the same-friend path below starts with the
      // stored selection.
      string selectedStoryId = ModelManager.Instance.StoryStorage.SelectedStoryModel.Id;
      string prvSelectedFriendId = ModelManager.Instance.SettingStorage.SelectedFriend;
      FriendModel prvSelectedFriend = ModelManager.Instance.FriendsStorage[prvSelectedFriendId];
      if (inventoryListController.CenteredFriend != null)
      {
        if (inventoryListController.CenteredFriend != prvSelectedFriend &&
            !inventoryListController.CenteredFriend.Equals("InAppNPC"))
        {
          // Recommended friends need no unlock: they are stored as selected and the story starts
          // at once.
          if (inventoryListController.CenteredFriend.IsRecommendFriend)
          {
            string noFriendTargetUserId = inventoryListController.CenteredFriend.UserId;
            ModelManager.Instance.SettingStorage.SelectedFriend = noFriendTargetUserId;
            FriendModel noFriendTarget = ModelManager.Instance.FriendsStorage[noFriendTargetUserId];
            StartCoroutine(OnStoryStartPressedCoroutine(selectedStoryId, noFriendTargetUserId, noFriendTarget));
          }
          else
          {
            // Any other new friend needs the unlock product; its price type and price fill the
            // confirm text, and the API call only runs after the user presses OK.
            ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.ItemProducts["unlock_friend"];
            PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { EnumToText.PriceTypeToString(unlockProduct.PriceType), unlockProduct.Price.ToString() }, () =>
            {
              // The id is read when OK is pressed, so it follows the friend centered at that
              // moment.
              string targetUserId = inventoryListController.CenteredFriend.UserId;
              PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");
              ApiManager.Instance.CallApi("unlock_friend", new Hashtable() { { "friend_id", targetUserId }, { "product_id", "unlock_friend" } }, datas =>
              { // Unlock Succeed
                ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
                FriendModel targetFriendModel = ModelManager.Instance.FriendsStorage[targetUserId];
                StartCoroutine(OnStoryStartPressedCoroutine(selectedStoryId, targetUserId, targetFriendModel));
              }, (code, message, param) => { // Unlock Failed
                GUIController.Instance.CloseEntityAllOverlayPanels();
                ErrorHandleUtil.HandleApiError(code, message, param);
              });
            });
          }
        }
        else
        {
          // Same friend as stored, or the in-app NPC: start without unlocking.
          StartCoroutine(OnStoryStartPressedCoroutine(selectedStoryId, prvSelectedFriendId, prvSelectedFriend));
        }
      }
    }

    public void OnModeChangeButtonPressed()
    {
      GUIController.Instance.CloseEntityPopupExceptTooltip();
      GUIController.Instance.OpenEntityPopup("Popup/ModeSelectPopup/ModeSelectPopup", new PopupEntityMetaData()
      {
        Title = TextManager.Instance["GameMode.ModeSelect.Title"],
        Message = TextManager.Instance["GameMode.ModeSelect.Contents"]
      });
    }

    /// <summary>
    /// Same friend choice as OnStoryModeButtonPressed, with blitz as the only active mode flag; it
    /// starts through OnGetSetButtonPressedCoroutine instead of the story API.
    /// </summary>
    public void OnBlitzGetSetButtonPressed()
    {
      string prvSelectedFriendId = ModelManager.Instance.SettingStorage.SelectedFriend;
      ModelManager.Instance.SettingStorage.hellModeActive = false;
      ModelManager.Instance.SettingStorage.BlitzModeActive = true;
      ModelManager.Instance.SettingStorage.StoryModeActive = false;
      FriendModel prvSelectedFriend = ModelManager.Instance.FriendsStorage[prvSelectedFriendId];

      // As in the story-mode path, the tap does nothing when no friend is centered.
      if (inventoryListController.CenteredFriend == null) { return; }
      if (inventoryListController.CenteredFriend != prvSelectedFriend
          && !inventoryListController.CenteredFriend.Equals("InAppNPC"))
      {
        if (inventoryListController.CenteredFriend.IsRecommendFriend)
        {
          string noFriendTargetUserId = inventoryListController.CenteredFriend.UserId;
          ModelManager.Instance.SettingStorage.SelectedFriend = noFriendTargetUserId;
          FriendModel noFriendTarget = ModelManager.Instance.FriendsStorage[noFriendTargetUserId];
          StartCoroutine(OnGetSetButtonPressedCoroutine(noFriendTargetUserId, noFriendTarget));
        }
        else
        {
          ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.ItemProducts["unlock_friend"];
          PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { EnumToText.PriceTypeToString(unlockProduct.PriceType), unlockProduct.Price.ToString() }, () =>
          {
            string targetUserId = inventoryListController.CenteredFriend.UserId;
            PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");
            ApiManager.Instance.CallApi("unlock_friend", new Hashtable() { { "friend_id", targetUserId }, { "product_id", "unlock_friend" } }, datas =>
            { // Unlock Succeed
              ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
              FriendModel targetFriendModel = ModelManager.Instance.FriendsStorage[targetUserId];
              StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, targetFriendModel));
            }, (code, message, param) => { // Unlock Failed
              GUIController.Instance.CloseEntityAllOverlayPanels();
              ErrorHandleUtil.HandleApiError(code, message, param);
            });
          });
        }
      }
      else
      {
        StartCoroutine(OnGetSetButtonPressedCoroutine(prvSelectedFriendId, prvSelectedFriend));
      }
    }

    /// <summary>
    /// Same flow as OnBlitzGetSetButtonPressed; the only difference is that hellModeActive is the
    /// flag set to true.
    /// </summary>
    public void OnHellGetSetButtonPressed()
    {
      string prvSelectedFriendId = ModelManager.Instance.SettingStorage.SelectedFriend;
      ModelManager.Instance.SettingStorage.hellModeActive = true;
      ModelManager.Instance.SettingStorage.BlitzModeActive = false;
      ModelManager.Instance.SettingStorage.StoryModeActive = false;
      FriendModel prvSelectedFriend = ModelManager.Instance.FriendsStorage[prvSelectedFriendId];
      if (inventoryListController.CenteredFriend == null) { return; }
      if (inventoryListController.CenteredFriend != prvSelectedFriend &&
          !inventoryListController.CenteredFriend.Equals("InAppNPC"))
      {
        if (inventoryListController.CenteredFriend.IsRecommendFriend)
        {
          string noFriendTargetUserId = inventoryListController.CenteredFriend.UserId;
          ModelManager.Instance.SettingStorage.SelectedFriend = noFriendTargetUserId;
          FriendModel noFriendTarget = ModelManager.Instance.FriendsStorage[noFriendTargetUserId];
          StartCoroutine(OnGetSetButtonPressedCoroutine(noFriendTargetUserId, noFriendTarget));
        }
        else
        {
          ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.ItemProducts["unlock_friend"];
          PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { EnumToText.PriceTypeToString(unlockProduct.PriceType), unlockProduct.Price.ToString() }, () =>
          {
            string targetUserId = inventoryListController.CenteredFriend.UserId;
            PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");
            ApiManager.Instance.CallApi("unlock_friend", new Hashtable() { { "friend_id", targetUserId }, { "product_id", "unlock_friend" } }, datas =>
            { // Unlock Succeed
              ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
              FriendModel targetFriendModel = ModelManager.Instance.FriendsStorage[targetUserId];
              StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, targetFriendModel));
            }, (code, message, param) => { // Unlock Failed
              GUIController.Instance.CloseEntityAllOverlayPanels();
              ErrorHandleUtil.HandleApiError(code, message, param);
            });
          });
        }
      }
      else
      {
        StartCoroutine(OnGetSetButtonPressedCoroutine(prvSelectedFriendId, prvSelectedFriend));
      }
    }

    /// <summary>
    /// Same flow as the hell and blitz handlers, with all three mode flags cleared, which means a
    /// normal game.
    /// </summary>
    public void OnGetSetButtonPressed()
    {
      string prvSelectedFriendId = ModelManager.Instance.SettingStorage.SelectedFriend;
      ModelManager.Instance.SettingStorage.hellModeActive = false;
      ModelManager.Instance.SettingStorage.BlitzModeActive = false;
      ModelManager.Instance.SettingStorage.StoryModeActive = false;
      FriendModel prvSelectedFriend = ModelManager.Instance.FriendsStorage[prvSelectedFriendId];
      if (inventoryListController.CenteredFriend == null) { return; }
      if (inventoryListController.CenteredFriend != prvSelectedFriend &&
          !inventoryListController.CenteredFriend.Equals("InAppNPC"))
      {
        if (inventoryListController.CenteredFriend.IsRecommendFriend)
        {
          string noFriendTargetUserId = inventoryListController.CenteredFriend.UserId;
          ModelManager.Instance.SettingStorage.SelectedFriend = noFriendTargetUserId;
          FriendModel noFriendTarget = ModelManager.Instance.FriendsStorage[noFriendTargetUserId];
          StartCoroutine(OnGetSetButtonPressedCoroutine(noFriendTargetUserId, noFriendTarget));
        }
        else
        {
          ShopStorage.ProductInfo unlockProduct = ModelManager.Instance.ShopStorage.ItemProducts["unlock_friend"];
          PopupUtil.ShowAlertPopupOKCancel("GamePlay.EnableFriend", new string[] { EnumToText.PriceTypeToString(unlockProduct.PriceType), unlockProduct.Price.ToString() }, () =>
          {
            string targetUserId = inventoryListController.CenteredFriend.UserId;
            PopupUtil.ShowLoadingOverlayPopupTextKey("GamePlay.EnablingFriend");
            ApiManager.Instance.CallApi("unlock_friend", new Hashtable() { { "friend_id", targetUserId }, { "product_id", "unlock_friend" } }, datas =>
            { // Unlock Succeed
              ModelManager.Instance.SettingStorage.SelectedFriend = targetUserId;
              FriendModel targetFriendModel = ModelManager.Instance.FriendsStorage[targetUserId];
              StartCoroutine(OnGetSetButtonPressedCoroutine(targetUserId, targetFriendModel));
            }, (code, message, param) => { // Unlock Failed
              GUIController.Instance.CloseEntityAllOverlayPanels();
              ErrorHandleUtil.HandleApiError(code, message, param);
            });
          });
        }
      }
      else
      {
        StartCoroutine(OnGetSetButtonPressedCoroutine(prvSelectedFriendId, prvSelectedFriend));
      }
    }

    /// <summary>
    /// Opens the party preset popup with its localized title.
    /// </summary>
    public void OnPartyPresetPressed()
    {
      string popupPrefabPath = "Popup/PartyPresetPopup/PartyPresetPopupPanel";
      PopupEntityMetaData data = new PopupEntityMetaData() { Title = TextManager.Instance["PartyPreset.Title"] };
      GUIController.Instance.OpenEntityPopup(popupPrefabPath, data);
    }

    /// <summary>
    /// Closes the loading and confirm overlays, then centers the list on the chosen friend and
    /// waits a frame before the story start call. An "InAppNPC" friend is sent as no friend, and
    /// its ApSentTimer is reset to 0.
    /// </summary>
    IEnumerator OnStoryStartPressedCoroutine(string storyId, string selectedFriend, FriendModel friendModel)
    {
      GUIController.Instance.CloseEntityAllOverlayPanels();
      if (ModelManager.Instance.FriendsStorage != null && selectedFriend != null)
      {
        inventoryListController.TeleportSetCenterForList(friendModel);
        yield return 1.0f;
      }

      GamePlayController gamePlayController = GamePlayController.Instance;
      // friendModel is read here even when the centering step was skipped.
      if (friendModel.UserId.Equals("InAppNPC"))
      {
        selectedFriend = null;
        friendModel.ApSentTimer = 0;
      }

      gamePlayController.CallStoryStartApi(storyId, selectedFriend, () => // GameStart Succeed
      {
        if (!isDestroyed) // 스토리스, 오픈북 전환 시 2개의 팝업이 뜨는 경우 팝업 닫기 방지
        {
          GUIController.Instance.CloseEntityAllPopups();
          GUIController.Instance.ShowFadeOutImmediate();
          GUIController.Instance.ActorWeaponPanel.HideHero();
        }
      }, () => // GameStart Failed
      {
        // On a failed start, every popup is closed without the isDestroyed check the success path
        // uses.
        GUIController.Instance.CloseEntityAllPopups();
      });
    }

    /// <summary>
    /// Same steps as OnStoryStartPressedCoroutine, but ends in CallGameStartApi with this class's
    /// own success and failure handlers.
    /// </summary>
    IEnumerator OnGetSetButtonPressedCoroutine(string selectedFriend, FriendModel friendModel)
    {
      GUIController.Instance.CloseEntityAllOverlayPanels();
      if (ModelManager.Instance.FriendsStorage != null && selectedFriend != null)
      {
        // 모든 사용 가능한 친구 로드 후, 중앙으로 이동
        inventoryListController.TeleportSetCenterForList(friendModel);
        yield return 1.0f;
      }

      GamePlayController gamePlayController = GamePlayController.Instance;
      if (friendModel.UserId.Equals("InAppNPC"))
      {
        selectedFriend = null;
        friendModel.ApSentTimer = 0;
      }
      // selectedFriend is null here for the in-app NPC, so the start call gets no friend id.
      gamePlayController.CallGameStartApi(selectedFriend, OnGameStartApiSucceed, OnGameStartApiFailed);
    }

    /// <summary>
    /// ItemType is set first because ShopViewSetting reads it to light the ring; the product is
    /// looked up by the same key SelectedItem now holds.
    /// </summary>
    public void OnBerserkItemPressed()
    {
      shopItemMatch.ItemType = ReadyPopupView.ShopItemType.BERSERK;
      ShopStorage.ProductInfo berserkProduct = ModelManager.Instance.ShopStorage.ItemProducts["berserk"];
      ShopViewSetting(berserkProduct);
    }

    public void OnRevivalItemPressed()
    {
      shopItemMatch.ItemType = ReadyPopupView.ShopItemType.REVIVAL;
      ShopStorage.ProductInfo revivalProduct = ModelManager.Instance.ShopStorage.ItemProducts["revival"];
      ShopViewSetting(revivalProduct);
    }

    public void OnShieldItemPressed()
    {
      shopItemMatch.ItemType = ReadyPopupView.ShopItemType.SHIELD;
      ShopStorage.ProductInfo shieldProduct = ModelManager.Instance.ShopStorage.ItemProducts["shield"];
      ShopViewSetting(shieldProduct);
    }

    public void OnRubyplusItemPressed()
    {
      shopItemMatch.ItemType = ReadyPopupView.ShopItemType.RUBYPLUS;
      ShopStorage.ProductInfo readyRubyPlusProduct = ModelManager.Instance.ShopStorage.ItemProducts["rubyplus"];
      ShopViewSetting(readyRubyPlusProduct);
    }

    public void OnMagnetItemPressed()
    {
      shopItemMatch.ItemType = ReadyPopupView.ShopItemType.MAGNET;
      ShopStorage.ProductInfo readyMagnetProduct = ModelManager.Instance.ShopStorage.ItemProducts["magnet"];
      ShopViewSetting(readyMagnetProduct);
    }

    /// <summary>
    /// Fills the price panel for one product. The text keys are built from ProductId, so product
    /// "shield" reads "Items.shield.Name" and "Items.shield.Description".
    /// </summary>
    private void ShopViewSetting(ShopStorage.ProductInfo itemProduct)
    {
      readyPopupView.SetRings(shopItemMatch.ItemType);
      readyPopupView.SetPrice(itemProduct.PriceText);
      readyPopupView.SetPriceType(itemProduct.PriceType);
      readyPopupView.SetItemName(TextManager.Instance["Items." + itemProduct.ProductId + ".Name"]);
      readyPopupView.SetItemDescription(TextManager.Instance["Items." + itemProduct.ProductId + ".Description"]);
    }

    /// <summary>
    /// Buys one unit of product id through "shop_purchase", sending the product's ModDate with it.
    /// ToggleScreen runs once before the call and once more on either outcome, in
    /// HandlePurchaseSucceed or in the failure callback. On success, two events are logged. The
    /// "raw_buy_" event carries the exact price. The "buy_" event carries a ranged set built from
    /// it. Both use a key made of "paid_" plus the price type's name in lower case.
    /// </summary>
    public void BuySomething(string type, string id)
    {
      Dictionary<string, ShopStorage.ProductInfo> itemProducts = ModelManager.Instance.ShopStorage.ItemProducts;
      int mod_date = 0;
      if (ModelManager.Instance.ShopStorage != null)
      {
        mod_date = itemProducts[id].ModDate;
      }
      PopupUtil.ShowLoadingOverlayPopupTextKey("Shop.ShopPurchaseProcessing");
      readyPopupView.ToggleScreen();
      ApiManager.Instance.CallApi("shop_purchase", new Hashtable() { { "product_type", type },
                                                                     { "product_id", id }, { "mod_date", mod_date } }, datas =>
        { // Purchase Succeed
          StatisticsManager.Instance.LogEventWithParameters("raw_buy_" + id, new Dictionary<string, string> {
            { "paid_" + ModelManager.Instance.ShopStorage.ItemProducts[id].PriceType.ToString().ToLower(),  ModelManager.Instance.ShopStorage.ItemProducts[id].Price.ToString() },
          });
          StatisticsManager.Instance.LogEventWithParameters("buy_" + id,
                StatisticsInfoHelper.DictionaryFactory(
                    StatisticsInfoHelper.GetRangedSet("paid_" + ModelManager.Instance.ShopStorage.ItemProducts[id].PriceType.ToString().ToLower(),
                    ModelManager.Instance.ShopStorage.ItemProducts[id].Price)));
          // Reads SelectedItem when the reply arrives, not when the purchase began.
          HandlePurchaseSucceed(shopItemMatch.SelectedItem);
        }, (code, message, param) =>
        { // Purchase Failed
          readyPopupView.ToggleScreen();
          GUIController.Instance.CloseEntityAllOverlayPanels();
          ErrorHandleUtil.HandleApiError(code, message, param);
        });
    }

    /// <summary>
    /// Loads the "money" shop info first and opens the shop popup only in its callback, with
    /// "ruby2" as the pressed entry.
    /// </summary>
    public void OnRubyButtonPressed()
    {
      EntityMetaData emd = new PopupEntityMetaData()
      {
        PressedPlus = "ruby2",
        SoundType = SoundType.NORMAL_POPUP.ToString()
      };

      PageInfoUtil.LoadShopInfo("money", () => GUIController.Instance.OpenEntityShopPopup(emd));
    }

    /// <summary>
    /// Buys whichever item the panel currently shows.
    /// </summary>
    public void OnBuyButtonPressed(GameObject Sender)
    {
      BuySomething("item", shopItemMatch.SelectedItem);
    }
    /// <summary>
    /// Undoes the ToggleScreen from BuySomething and closes the loading overlay.
    /// </summary>
    private void HandlePurchaseSucceed(string itemtype)
    {
      readyPopupView.ToggleScreen();
      GUIController.Instance.CloseEntityAllOverlayPanels();
    }

    /// <summary>
    /// Skips closing popups and hiding the hero when this popup was already destroyed before the
    /// reply came.
    /// </summary>
    private void OnGameStartApiSucceed()
    {
      if (!isDestroyed)
      {
        GUIController.Instance.CloseEntityAllPopups();
        GUIController.Instance.ShowFadeOutImmediate();
        GUIController.Instance.ActorWeaponPanel.HideHero();
      }
    }

    private void OnGameStartApiFailed()
    {
      GUIController.Instance.CloseEntityAllPopups();
    }

    /// <summary>
    /// Picks the first friend in AppFriends order that can receive AP, or is the in-app NPC, and is
    /// not a recommended friend. If none qualifies, SelectedFriend is left as it was.
    /// </summary>
    private void SetLatestFriend()
    {
      foreach (FriendModel friendModel in ModelManager.Instance.FriendsStorage.AppFriends)
        if ((friendModel.ApSendable || friendModel.UserId.Equals("InAppNPC")) && !friendModel.IsRecommendFriend)
        {
          ModelManager.Instance.SettingStorage.SelectedFriend = friendModel.UserId;
          break;
        }
    }

    /// <summary>
    /// Loads guidebook data first, then opens the guidebook on its "Party" page.
    /// </summary>
    private void OnPartyInfoPressed(GameObject sender)
    {
      PageInfoUtil.LoadGuidebookInfo(
      () =>
      {
        GUIController.Instance.OpenEntityPopup("Popup/GuidebookPopup/GuidebookPopupPanel", new EntityMetaData() { { "selected_guide_type", "Party" } });
      });
    }

    /// <summary>
    /// Counts the true flags PartyCheck reports for each party and compares them with that party's
    /// ActiveCount in the bonus table. With 3 true flags and ActiveCount 4 or 3, the party replaces
    /// everything in SubPartyList and marks a full match. With 2 true flags and ActiveCount 3, the
    /// party is added, but only while no full match has been seen. For example, if A has 2 flags
    /// with ActiveCount 3 and then B has 3 flags with ActiveCount 4, the list ends as [B] and the
    /// view gets B with 4.
    /// </summary>
    public void CheckPartyInfo()
    {
      ModelManager.Instance.PartyStorage.GetPartyList();
      List<SlotModel> slot = ModelManager.Instance.InventoryStorage.SlotList;
      Dictionary<string, PartyStorage.PartyModel> partyBonus = ModelManager.Instance.PartyStorage.PartyBonusDictionary;
      Dictionary<string, List<bool>> partyCheck = ModelManager.Instance.PartyStorage.PartyCheck(slot);
      // count is reset to 0 at the end of each party, so each party is counted on its own.
      int count = 0;
      int activeCount = 0;
      bool isfull = false;
      string partyName = null;

      foreach (KeyValuePair<string, List<bool>> item in partyCheck)
      {
        foreach (bool trueOrFalse in item.Value)
        {
          if (trueOrFalse)
            count++;
        }

        // Any other count, such as 1 or more than 3, adds nothing for that party.
        if (count == 3)
        {
          foreach (KeyValuePair<string, PartyStorage.PartyModel> dicItem in partyBonus)
          {
            if (item.Key == dicItem.Key && dicItem.Value.ActiveCount == 4)
            {
              partyName = item.Key;
              readyPopupView.SubPartyList.Clear();
              readyPopupView.SubPartyList.Add(partyName);
              activeCount = 4;
              isfull = true;
              break;
            }
            else if (item.Key == dicItem.Key && dicItem.Value.ActiveCount == 3)
            {
              partyName = item.Key;
              readyPopupView.SubPartyList.Clear();
              readyPopupView.SubPartyList.Add(partyName);
              activeCount = 3;
              isfull = true;
              break;
            }
          }
        }
        else if (count == 2)
        {
          if (isfull == false)
          {
            foreach (KeyValuePair<string, PartyStorage.PartyModel> dicItem in partyBonus)
            {
              if (item.Key == dicItem.Key && dicItem.Value.ActiveCount == 3)
              {
                partyName = item.Key;
                readyPopupView.SubPartyList.Add(partyName);
                activeCount = 3;
              }
            }
          }
        }
        count = 0;
      }

      // Later matches overwrite partyName and activeCount, so the view shows the last match; with
      // none it gets null and 0.
      if (partyName != null)
        readyPopupView.SetPartyInfo(partyName, activeCount);
      else
        readyPopupView.SetPartyInfo(null, 0);
    }

  }
}
