/*
 * Animates a lobby menu bar in which the selected slot widens to the select bar's width and its
 * icon scales to 1, while the other slots share the remaining width and use TargetScale. Awake
 * sizes the bar and allocates per-slot current, previous and target lists. Start watches
 * SelectIndex to compute new targets, and watches TransPosX to interpolate from previous to target
 * values as the select bar slides. UpdateSize writes the current values to the icon layers, icons
 * and divider lines. Setting OnMove to false snaps everything straight to the targets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using UniRx;

public class LobbyScaleBar : MonoBehaviour
{
    public float TargetScale;
    public float TargetPosY;
    
    public RectTransform LineRectTransform;
    public RectTransform ButtomRectTransform;
    public RectTransform SelectBar;

    public GameObject PrivateCountObject;
    public Text PrivateCountText;
    public GameObject BuddyCountObject;
    public Text BuddyCountText;
    
    public List<RectTransform> LineList;
    public List<RectTransform> IconLayerList;
    public List<RectTransform> IconImageList;
    public List<Button> MenuButtons;
    public List<GameObject> ArrowList;

    //---Scroll Anim Values---
    [NonSerialized]
    public float TransWidth;
    /// <summary>
    /// Polled every frame through ObserveEveryValueChanged in Start. Out-of-range values are
    /// clamped by writing back to it, and each valid change starts a new animation.
    /// </summary>
    public IntReactiveProperty SelectIndex = new IntReactiveProperty();
    /// <summary>
    /// Scroll offset of the sliding content. Start divides it by TransWidth to place the select bar
    /// and to drive the interpolation.
    /// </summary>
    [NonSerialized]
    public FloatReactiveProperty TransPosX = new FloatReactiveProperty();
    //Values for Line/Icon Sizes
    private float _sizeWidth;
    /// <summary>
    /// Holds the current values per slot, each list sized to IconLayerList.Count in Awake. The prev
    /// lists hold the snapshot taken when the selection changed, and current values are lerped from
    /// prev toward target.
    /// </summary>
    private List<float> _sizeList;
    private List<float> _sizePrevList;
    private List<float> _sizeTargetList;
    
    //Values for Line/Icon Positions
    private List<float> _posList;
    private List<float> _posPrevList;
    private List<float> _posTargetList;
    private List<float> _scaleList;
    private List<float> _scalePrevList;
    private List<float> _scaleTargetList;
    
    private bool _onMove;
    private int _prevSelectIndex;
    /// <summary>
    /// Signed number of slots moved by the last selection change, e.g. 3 to 1 gives -2. It scales
    /// the expected travel distance when the target is slot 0.
    /// </summary>
    private int _moveBlocks;

    public bool OnMove
    {
        get
        {
            return _onMove;
        }
        // Setting true adds nothing. Setting false copies every target into the current lists and
        // applies them, which ends any half-done interpolation.
        set
        {
            _onMove = value;
            SetOnMove(_onMove);
        }
    }

    private void Awake()
    {       
        //---Scroll Anim Setup---
        Rect objectSize = GetComponent<RectTransform>().rect;
        // The bar's own width is the span all slots share, and the line and bottom strips are
        // stretched to match it.
        _sizeWidth = objectSize.width;
        LineRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _sizeWidth);
        ButtomRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _sizeWidth);

        // All nine lists follow IconLayerList's count, so IconImageList and ArrowList need at
        // least that many entries and LineList at most one fewer.
        int lineCount = IconLayerList.Count;
        _sizeList = InitList(lineCount);
        _sizePrevList = InitList(lineCount);
        _sizeTargetList = InitList(lineCount);
        _posList = InitList(lineCount);
        _posPrevList = InitList(lineCount);
        _posTargetList = InitList(lineCount);
        _scaleList = InitList(lineCount);
        _scalePrevList = InitList(lineCount);
        _scaleTargetList = InitList(lineCount);
        // Starts at 0, matching _prevSelectIndex's default, so the first selection handled
        // computes zero movement.
        SelectIndex.Value = 0;

        //Private Table Count
        ManageObjectFacade.PrivateTableManager.NotiCount.ObserveEveryValueChanged(v => v.Value)
            .Subscribe((int count) =>
            {
                // The badge shows only for a positive count, but the text is updated even while
                // hidden.
                PrivateCountObject.SetActive(count > 0);
                PrivateCountText.text = count.ToString();
            })
            .AddTo(this.gameObject);

        //Buddy Count
        ManageObjectFacade.BuddyManager.NotiCount.ObserveEveryValueChanged(v => v.Value)
            .Subscribe((int count) =>
            {
                BuddyCountObject.SetActive(count > 0);
                BuddyCountText.text = count.ToString();
            })
            .AddTo(this.gameObject);
    }

	private List<float> InitList(int len)
    {
        List<float> result = new List<float>();
        for (int i = 0; i < len; i++)
        {
            result.Add(0);
        }
        return result;
    }

	private void Start()
    {
        SelectIndex
            .ObserveEveryValueChanged(v => v.Value)
            .Subscribe((int index) =>
            {
                // Writing the clamped value back lets the change poll deliver it again, so the
                // real work happens on that second pass.
                if (index < 0)
                {
                    SelectIndex.Value = 0;
                }
                else if (index >= _posTargetList.Count)
                {
                    SelectIndex.Value = _posTargetList.Count - 1;
                }
                else
                {
                    //---Anim Target Updates---
                    _moveBlocks = index - _prevSelectIndex;
                    _prevSelectIndex = index;
                    int listLen = _posTargetList.Count;
                    // Width left for each unselected slot. With a bar of 1000, a select bar of 400
                    // and 4 slots, each unselected slot gets 600 / 3 = 200.
                    float normalWidth = (_sizeWidth - SelectBar.rect.width) / (listLen - 1);
                    float posX = 0;

                    // Snapshots the current values as the interpolation start, then lays slots out
                    // left to right. With index 1 in the example above, positions become 0, 200,
                    // 600, 800.
                    for (int i = 0; i < listLen; i++)
                    {
                        _sizePrevList[i] = _sizeList[i];
                        _posPrevList[i] = _posList[i];
                        _scalePrevList[i] = _scaleList[i];
                        _sizeTargetList[i] = normalWidth;
                        _posTargetList[i] = posX;
                        _scaleTargetList[i] = TargetScale;

                        if (index.Equals(i))
                        {
                            posX += SelectBar.rect.width;
                        }
                        else
                        {
                            posX += normalWidth;
                        }

                        ArrowList[i].SetActive(false);
                    }
                    // Only the selected slot's arrow stays visible.
                    ArrowList[SelectIndex.Value].SetActive(true);

                    // Overrides the selected slot after the loop, giving it the full select bar
                    // width and an unscaled icon.
                    _sizeTargetList[index] = SelectBar.rect.width;
                    _scaleTargetList[index] = 1;

                    //---Trigger Anim---
                    OnMove = true;
                }
            })
            .AddTo(this.gameObject);

        Debug.Log("[test] TransWidth = " + TransWidth);
        // Travel range of the select bar, fixed from SelectBar's width when Start runs.
        float sizeMenu = _sizeWidth - SelectBar.rect.width;
        TransPosX
            .ObserveEveryValueChanged(v => v.Value)
            .Subscribe((float x) =>
            {
                // Maps the scroll offset onto the bar range. A NaN result, as from 0 / 0, or an
                // exact 0 is replaced by 1, which keeps the later division by movePos away from
                // zero.
                float movePos = x / TransWidth * sizeMenu;
                if (movePos.Equals(float.NaN) || movePos.Equals(0))
                {
                    movePos = 1;
                }
                //---Select Bar Pos Update---
                SelectBar.anchoredPosition = new Vector2(-movePos, SelectBar.anchoredPosition.y);

                //---Anim Position Update---
                if (_onMove)
                {
                    int listLen = _sizeList.Count;
                    // Interpolation is skipped with a single slot, where the step width would
                    // divide by zero.
                    if (listLen - 1 <= 0)
                    {
                        return;
                    }
                    // Expected travel for this move is slots moved times one step, e.g. -2 × 200 =
                    // -400. A result of 0 or NaN becomes 1 so it can be divided by.
                    float prevPos = _moveBlocks * (sizeMenu / (listLen - 1));
                    if (prevPos.Equals(0) || prevPos.Equals(float.NaN))
                    {
                        prevPos = 1;
                    }
                    float t = 0;

                    // t is the fraction of the way to the target. At slot 0 it is 1 - movePos /
                    // prevPos. Elsewhere it is the ratio of movePos to -_posTargetList[sel],
                    // inverted once movePos passes it, so t peaks at 1 exactly at the target. With
                    // target 400, movePos -200 gives 0.5 and -500 gives 0.8.
                    if (SelectIndex.Value == 0)
                    {
                        t = -((prevPos - movePos) / -prevPos);
                    }
                    else if (movePos < -_posTargetList[SelectIndex.Value])
                    {
                        t = -_posTargetList[SelectIndex.Value] / movePos;
                    }
                    else
                    {
                        t = movePos / -_posTargetList[SelectIndex.Value];    
                    }

                    if (t.Equals(float.NaN))
                    {
                        t = 0;
                    }

                    for (int i = 0; i < listLen; i++)
                    {
                        // Entries already equal to their target are left alone. Others are lerped
                        // from the snapshot taken at selection rather than from the last frame, so
                        // each value depends only on the current t.
                        if (!_posList[i].Equals(_posTargetList[i]))
                        {
                            _posList[i] = _posPrevList[i] + ((_posTargetList[i] - _posPrevList[i])) * t;
                        }
                        if (!_sizeList[i].Equals(_sizeTargetList[i]))
                        {
                            _sizeList[i] = _sizePrevList[i] + ((_sizeTargetList[i] - _sizePrevList[i])) * t;
                        }
                        if (!_scaleList[i].Equals(_scaleTargetList[i]))
                        {
                            _scaleList[i] = _scalePrevList[i] + ((_scaleTargetList[i] - _scalePrevList[i])) * t;
                        }
                    }

                    UpdateSize();
                }
            })
            .AddTo(this.gameObject);
    }
    
    private void SetOnMove(bool value)
    {
        if (value)
        {
            //---Start Anim---
            //そんな処理はありません
        }
        else
        {
            //---Finish Anim---
            int listLen = _sizeList.Count;
            for (int i = 0; i < listLen; i++)
            {
                _sizeList[i] = _sizeTargetList[i];
                _posList[i] = _posTargetList[i];
                _scaleList[i] = _scaleTargetList[i];
            }
            UpdateSize();
        }
    }

    private void UpdateSize()
    {
        int buttonLen = IconLayerList.Count;
        for (int i = 0; i < buttonLen; i++)
        {
            // Each slot's width and x come from the current lists, and every icon is re-anchored
            // at TargetPosY and scaled uniformly.
            IconLayerList[i].SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _sizeList[i]);    
            IconLayerList[i].anchoredPosition = new Vector2(_posList[i], IconLayerList[i].anchoredPosition.y);
            IconImageList[i].anchoredPosition = new Vector2(0, TargetPosY);
            IconImageList[i].localScale = new Vector3(_scaleList[i], _scaleList[i], _scaleList[i]);
        }

        int lineLen = LineList.Count;
        for (int i = 0; i < lineLen; i++)
        {
            // Each divider sits at the x of the following slot, so LineList[i] needs
            // IconLayerList[i + 1].
            LineList[i].anchoredPosition = new Vector2(IconLayerList[i + 1].anchoredPosition.x, LineList[i].anchoredPosition.y);
        }
        IconImageList[SelectIndex.Value].localScale = new Vector3(_scaleList[SelectIndex.Value], _scaleList[SelectIndex.Value], _scaleList[SelectIndex.Value]);
    }
}
