/*
 * Holds process-wide references to manager objects and builds them in stages: global objects once,
 * scene-bound global objects again after each teardown, and lobby objects on each lobby entry.
 * Plain objects are created with new, while MonoBehaviour managers become components on children
 * of one DontDestroyOnLoad GameObject, and AttachToGameObject reuses such a component if one is
 * already there. ActiveOnceGlobalObjects must run before any attach call, because it creates that
 * parent GameObject. DeactiveObjects uninitializes and nulls the scene-bound and lobby references
 * and clears both reactive flags, so the next activation rebuilds them.
 */
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Buddy;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.Services;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using Assets.TableData;
using Assets.Scripts.GameDataModels.Table;
using UnityEngine;
using UniRx;

namespace Assets.Scripts.ManageObject
{
  public static class ManageObjectFacade
  {
    #region private field
    /// <summary>
    /// Guards the one-time block in ActiveOnceGlobalObjects; nothing here sets it back to false, so
    /// those objects are built at most once while the statics live.
    /// </summary>
    private static bool _isActiveGlobal = false;
    /// <summary>
    /// Guards ChipPool and EmoticonPool creation; DeactiveObjects resets neither this flag nor
    /// those pools.
    /// </summary>
    private static bool _isActiveLobby = false;
    #endregion

    #region public properties
    public static MultiTableManager MultiTableManager;

    public static EmoticonPool EmoticonPool;

    public static ChipPool ChipPool;

    public static LobbyTableListModel LobbyTableListModel;

    public static PushNotificationManager PushNotificationManager;
    /// <summary>
    /// 화면전환 관련된 로직을 처리하는 객체. CurrFlow는 UI객체로 구현되고, MoveFlow는 DataModel로 구현된다.
    /// </summary>
    public static FlowManager FlowManager;
    /// <summary>
    /// 팝업 관련 처리를 하는 객체. Popup의 활성/비활성화 와 PriorityQueue를 이용 한 팝업 순서 로직을 처리한다.
    /// </summary>
    public static PopupManager PopupManager;

    public static TourneyService TourneyService;

    public static PrivateTableManager PrivateTableManager;

    public static NoticeManager NoticeWebViewManager;

    public static NoticeImageViewManager NoticeImageViewManager;
    /// <summary>
    /// 앱 실행 시 서버로부터 간단한 몇가지 정보를 수신하여 처리하는 객체.
    /// </summary>
    public static ClientConfigModel ClientConfigModel;
    /// <summary>
    /// 최신 수신받은 로비 타입 및 전 게임 타입을 처리한다.
    /// </summary>
    public static LastSettingInfoModel LastSettingInfoModel;
    /// <summary>
    /// 친구 데이터를 처리하는 객체
    /// </summary>
    public static BuddyManager BuddyManager;

    public static ClientConfigLoader ClientConfigLoader;

    public static SoundManager SoundManager;
    /// <summary>
    /// Resources의 폴더에 있는 리소스를 로드 관리 처리하여 로딩시간을 줄인다.
    /// </summary>
    public static ResourceManager ResourceManager;

    public static HandHistoryManager HandHistoryManager;

    public static SpriteAtlasPools SpritePool;

    public static TimeZoneService TimeZoneService;

    public static HeroModel HeroModel;

    public static LobbyViewModel LobbyViewModel;

    public static NotificationManager Notification;
    #endregion

    #region private properties
    /// <summary>
    /// ManageObjects라는 새 GameObject로서 파일에 존재하는 ManageObject들을 자식 객체로 붙여서 보관하는 역할을 한다.
    /// ManageObject들은 Instantiate되거나 Destroy되지 않으며 다른 씬에서도 할당된 ManageObject 참조를 계속 사용할 수 있다.
    /// </summary>
    private static GameObject _manageObjects;
    #endregion

    #region public properties
    /// <summary>
    /// Gates ReactiveGlobalObjects: true once FlowManager, PopupManager and SpritePool are
    /// attached, and set back to false by DeactiveObjects so the next call rebuilds them.
    /// </summary>
    public static readonly ReactiveProperty<bool> IsReactivateGlobalObject = new ReactiveProperty<bool>(false);  

    /// <summary>
    /// Set true after each ReactiveLobbyObjects and false by DeactiveObjects; unlike the global
    /// flag, it does not stop the lobby objects from being rebuilt.
    /// </summary>
    public static readonly ReactiveProperty<bool> IsReactivateLobbyObject = new ReactiveProperty<bool>(false);
    #endregion

    /// <summary>
    /// The order is required, because the once block creates _manageObjects, which
    /// ReactiveGlobalObjects attaches into.
    /// </summary>
    static public void ActiveGlobalObjects()
    {
      ActiveOnceGlobalObjects();

      ReactiveGlobalObjects();
    }

    static public void ActiveOnceGlobalObjects()
    {
      if (_isActiveGlobal == false)
      {
        // This becomes the parent for every AttachToGameObject call in this class;
        // DontDestroyOnLoad keeps it and its children across scene loads.
        _manageObjects = new GameObject("ManageObjects");
        Object.DontDestroyOnLoad(_manageObjects);

        TimeZoneService = new TimeZoneService();
        TimeZoneService.Initialize();

        HeroModel = new HeroModel();
        HeroModel.Initialize();

        #region Common
        PushNotificationManager = new PushNotificationManager();
        PushNotificationManager.Initialize();
        LastSettingInfoModel = new LastSettingInfoModel();
        LastSettingInfoModel.Initialize();

        NoticeWebViewManager = new NoticeManager();
        NoticeWebViewManager.Initialize();

        NoticeImageViewManager = new NoticeImageViewManager();
        NoticeImageViewManager.Initialize();

        ClientConfigModel = new ClientConfigModel();
        ClientConfigModel.Initialize();

        // These components live in the persistent hierarchy, and DeactiveObjects leaves them in
        // place.
        ResourceManager = AttachToGameObject<ResourceManager>(_manageObjects);
        ResourceManager.Initialize();

        SoundManager = AttachToGameObject<SoundManager>(_manageObjects);
        SoundManager.Initialize();


        HandHistoryManager = AttachToGameObject<HandHistoryManager>(_manageObjects);
        HandHistoryManager.Initialize();
        #endregion

        _isActiveGlobal = true;
      }
    }

    /// <summary>
    /// 한번만 할당이 필요한 ManageObject들 중 Scene 종료시 참조가 사라지는 객체들만 다시 넣는다. 
    /// </summary>
    static public void ReactiveGlobalObjects()
    {
      // If called before ActiveOnceGlobalObjects, _manageObjects is still null and the attach
      // calls throw a NullReferenceException.
      if (false == IsReactivateGlobalObject.Value)
      {
        #region Common
        // If a FlowManager component is still under the parent after DeactiveObjects nulled the
        // field, that same component is found and initialized again instead of a second one being
        // added.
        FlowManager = AttachToGameObject<FlowManager>(_manageObjects);
        FlowManager.Initialize();

        PopupManager = AttachToGameObject<PopupManager>(_manageObjects);
        PopupManager.Initialize();
        #endregion

        SpritePool = AttachToGameObject<SpriteAtlasPools>(_manageObjects);
        SpritePool.Initialize();

        IsReactivateGlobalObject.Value = true;
      }
    }

    /// <summary>
    /// DeactiveObjects uninitializes and nulls the loader, so this must be called again after each
    /// teardown.
    /// </summary>
    public static void InitClientConfigLoader()
    {
      ClientConfigLoader = new ClientConfigLoader();
      ClientConfigLoader.Initialize();
    }

    public static void ActiveLobbyObjects()
    {
      if (_isActiveLobby == false)
      {
        // This attaches into _manageObjects, so ActiveOnceGlobalObjects must have run first.
        ChipPool = AttachToGameObject<ChipPool>(_manageObjects);
        ChipPool.Initialize();

        EmoticonPool = AttachToGameObject<EmoticonPool>(_manageObjects);
        EmoticonPool.Initialize();

        _isActiveLobby = true;
      }

      // Runs on every call, outside the once-only guard.
      ReactiveLobbyObjects();
    }

    #region 중간에 참조가 지워지는 객체
    static public void ReactiveLobbyObjects()
    {
      // Each call builds new instances of the plain lobby objects and overwrites these fields.
      TourneyService = new TourneyService();
      TourneyService.Initialize();

      PrivateTableManager = new PrivateTableManager();
      PrivateTableManager.Initialize();

      LobbyTableListModel = new LobbyTableListModel();
      LobbyTableListModel.Initialize();

      LobbyViewModel = new LobbyViewModel();
      LobbyViewModel.Initialize();

      BuddyManager = new BuddyManager();
      BuddyManager.Initialize();

      // Component managers are reused through AttachToGameObject if they are still present under
      // the parent.
      Notification = AttachToGameObject<NotificationManager>(_manageObjects);
      Notification.Initialize();

      MultiTableManager = AttachToGameObject<MultiTableManager>(_manageObjects);
      MultiTableManager.Initialize();

      IsReactivateLobbyObject.Value = true;
    }
    #endregion

    private static T AttachToGameObject<T>(GameObject parent) where T : MonoBehaviour
    {
      // Searches the parent and its active descendants and returns the first match, so repeated
      // calls with the same T keep at most one such component.
      T managedObject = parent.GetComponentInChildren<T>();

      if (managedObject != null)
        return managedObject;

      // The object is named "ManageObject." followed by the type's full name, including its
      // namespace.
      var newObject = new GameObject(string.Format("{0}{1}", "ManageObject.", typeof(T)));
      // Parenting under the DontDestroyOnLoad root lets the new component survive scene loads as
      // well.
      newObject.transform.SetParent(parent.transform);
      return newObject.AddComponent<T>();
    }

    /// <summary>
    /// Uninitializes and nulls each field that is non-null, so a second call skips anything already
    /// cleared. Objects from the once-only blocks, such as HeroModel, ResourceManager and ChipPool,
    /// are not touched.
    /// </summary>
    static public void DeactiveObjects()
    {
      if (LobbyViewModel != null)
      {
        LobbyViewModel.UnInitialize();
        LobbyViewModel = null;
      }
      
      if (FlowManager != null)
      {
        FlowManager.UnInitialize();
        FlowManager = null;
      }

      if (PopupManager != null)
      {
        PopupManager.UnInitialize();
        PopupManager = null;
      }

      if (ClientConfigLoader != null)
      {
        ClientConfigLoader.UnInitialize();
        ClientConfigLoader = null;
      }

      if (SpritePool != null)
      {
        SpritePool.UnInitialize();
        SpritePool = null;
      }

      if (TourneyService != null)
      {
        TourneyService.UnInitialize();
        TourneyService = null;
      }

      if (PrivateTableManager != null)
      {
        PrivateTableManager.UnInitialize();
        PrivateTableManager = null;
      }

      if (BuddyManager != null)
      {
        BuddyManager.UnInitialize();
        BuddyManager = null;
      }

      if (Notification != null)
      {
        Notification.UnInitialize();
        Notification = null;
      }

      if (MultiTableManager != null)
      {
        MultiTableManager.UnInitialize();
        MultiTableManager = null;
      }

      if (LobbyTableListModel != null)
      {
        LobbyTableListModel.UnInitialize();
        LobbyTableListModel = null;
      }

      // Clearing these flags lets the next ReactiveGlobalObjects call recreate the scene-bound
      // global objects.
      IsReactivateGlobalObject.Value = false;
      IsReactivateLobbyObject.Value = false;
    }
  }
}
