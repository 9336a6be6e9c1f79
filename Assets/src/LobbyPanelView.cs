/*
 * Slides a row of lobby pages, each 960 units wide, so that the page picked by SelectLobby ends up
 * in view, easing the move over MaxTimer seconds. SelectLobby only records the target and arms the
 * animation. Update starts the slide on the next frame, moves the panel, publishes its x in
 * TransPosX and keeps only the target page and one neighbour active. OnMoveEnd is called once the
 * slide reaches its target.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Popup.Lobby;
using UniRx;
using UnityEngine;

public class LobbyPanelView : MonoBehaviour
{
    [System.NonSerialized]
    public List<GameObject> ListLobbyPositions = new List<GameObject>();

    [SerializeField]
    private RectTransform _lobbyTransform;
    [System.NonSerialized]
    public FloatReactiveProperty TransPosX = new FloatReactiveProperty();

    private int _prevIndex = -1;
    private int _targetIndex = -1;
    private int _direction;

    public delegate void OnMoveEndCallBack();

    public float MaxTimer = 0.3f;

    [System.NonSerialized]
    public bool IsPlayAni;

    private float _moveTimer;
    private bool _setAni;

    private int _previewIndex = -1;
    private Vector3 prevPos;
    private OnMoveEndCallBack _onMoveEnd;

    public OnMoveEndCallBack OnMoveEnd
    {
        set { _onMoveEnd = value; }
        get { return _onMoveEnd; }
    }

    private void Start()
    {
        // List order fixes each page's slot: the page at index i sits at x = i * -960. Only the
        // pages, the panel's direct children, are listed.
        var comp = _lobbyTransform.GetComponentsInChildren<Transform>();
        var list = comp.Where(t => t.parent == _lobbyTransform);
        list.ToList().ForEach(tran => ListLobbyPositions.Add(tran.gameObject));

        // Home is snapped into place without animation, so _prevIndex names a real page before any
        // slide.
        SelectLobby(LobbyName.Home, true);
    }

    /// <summary>
    /// Pages are found by matching a GameObject name to the enum name; an unknown name leaves
    /// everything unchanged.
    /// </summary>
    public void SelectLobby(LobbyName lobbyName, bool forceMove = false)
    {
        var count = ListLobbyPositions.FindIndex(lobby => lobby.name.Equals(lobbyName.ToString()));
        if (count < 0)
        {
            return;
        }

        _targetIndex = count;
        _setAni = true;

        // _direction picks the page on the side the slide comes from. Moving to a higher index
        // activates target - 1, otherwise target + 1, so both pages are visible during the slide.
        _direction = 1;
        if (_targetIndex - _prevIndex > 0)
        {
            _direction = -1;
        }

        var objsCount = ListLobbyPositions.Count;
        for (var i = 0; i < objsCount; i++)
        {
            ListLobbyPositions[i].SetActive(false);
        }

        // All pages are deactivated first, so SetActiveLobby sees the target as inactive and calls
        // its Refresh.
        SetActiveLobby(ListLobbyPositions[_targetIndex], true);
        if (_targetIndex + _direction >= 0 && _targetIndex + _direction < ListLobbyPositions.Count)
        {
            SetActiveLobby(ListLobbyPositions[_targetIndex + _direction], true);
        }

        prevPos = _lobbyTransform.anchoredPosition;

        if (forceMove)
        {
            _setAni = false;
            _prevIndex = _targetIndex;
            _lobbyTransform.anchoredPosition = new Vector3(_targetIndex * -960, _lobbyTransform.anchoredPosition.y);
        }
    }

    /// <summary>
    /// Refresh runs only on an inactive-to-active switch. A page with no LobbyBase below it is left
    /// untouched.
    /// </summary>
    private void SetActiveLobby(GameObject go, bool isActive)
    {
        var lobby = go.GetComponentInChildren<LobbyBase>(true);
        if (lobby == null)
        {
            return;
        }

        if (!go.activeSelf && isActive)
        {
            lobby.Refresh();
        }

        lobby.gameObject.SetActive(isActive);
        go.SetActive(isActive);
    }

    public void PlayAni()
    {
        _setAni = true;
    }

    /// <summary>
    /// Snaps back to the last completed page slot with no animation.
    /// </summary>
    public void ResetView()
    {
        _lobbyTransform.anchoredPosition = new Vector3(_prevIndex * -960, _lobbyTransform.anchoredPosition.y);
    }

    void Update()
    {
        if (_setAni)
        {
            _setAni = false;
            IsPlayAni = true;
            _moveTimer = 0f;

            prevPos = _lobbyTransform.anchoredPosition;
        }

        if (IsPlayAni)
        {
            _moveTimer += Time.deltaTime;

            if (_moveTimer >= MaxTimer)
            {
                IsPlayAni = false;
                _moveTimer = MaxTimer;
            }

            var bottomPosY = _lobbyTransform.anchoredPosition.y;
            var targetPos = new Vector3(_targetIndex * -960, bottomPosY);

            // The offset from the target shrinks as 1 - easeOutQuad(t). At t = 0 the panel stays
            // at prevPos, at t = 0.5 it has covered 75% of the way, and at t = 1 it sits on the
            // target.
            var ease = 1 - easeOutQuad(_moveTimer / MaxTimer);
            var limitEasePos = new Vector3((targetPos.x - prevPos.x) * ease, bottomPosY);
            _lobbyTransform.anchoredPosition = new Vector3(targetPos.x - limitEasePos.x, bottomPosY);

            if (!IsPlayAni)
            {
                if (OnMoveEnd != null)
                {
                    OnMoveEnd();
                }

                // _prevIndex is updated only when a slide finishes or on a forced move, so
                // ResetView returns to the last page reached.
                _prevIndex = _targetIndex;
                _lobbyTransform.anchoredPosition = new Vector3(targetPos.x, bottomPosY);
            }
        }

        TransPosX.Value = _lobbyTransform.anchoredPosition.x;

        // Being left of the target slot exposes page target + 1, and being right of it exposes
        // page target - 1. Exactly on the slot, only the target stays active.
        if (TransPosX.Value < _targetIndex * -960)
        {
            var preview = _targetIndex + 1;
            if (preview < ListLobbyPositions.Count)
            {
                _previewIndex = preview;
                UpdatePreview(_previewIndex);
            }
        }
        else if (TransPosX.Value > _targetIndex * -960)
        {
            var preview = _targetIndex - 1;
            if (preview > -1)
            {
                _previewIndex = preview;
                UpdatePreview(_previewIndex);
            }
        }
        else if (!_previewIndex.Equals(_targetIndex))
        {
            _previewIndex = _targetIndex;
            UpdatePreview(_previewIndex);
        }
    }

    private void UpdatePreview(int preview)
    {
        var count = ListLobbyPositions.Count;
        for (var i = 0; i < count; i++)
        {
            var check = i.Equals(_targetIndex) || i.Equals(preview);
            SetActiveLobby(ListLobbyPositions[i], check);
        }
    }

    private float easeOutQuad(float t)
    {
        return -1f * t * (t - 2f);
    }

    public void Reset()
    {
    }
}
