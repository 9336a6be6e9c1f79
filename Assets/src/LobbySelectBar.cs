/*
 * Keeps a row of menu toggles and SelectIndex in step in both directions, and shows the private
 * table and buddy badges while their counts are positive.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using UniRx;

public class LobbySelectBar : MonoBehaviour
{
    public GameObject PrivateCountObject;
    public Text PrivateCountText;
    public GameObject BuddyCountObject;
    public Text BuddyCountText;
    public List<Toggle> MenuButtons;
    
    public IntReactiveProperty SelectIndex = new IntReactiveProperty();

    private void Awake()
    {
        //Private Table Count
        ManageObjectFacade.PrivateTableManager.NotiCount.ObserveEveryValueChanged(v => v.Value)
            .Subscribe((int count) =>
            {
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
    
    private void Start()
    {
        SelectIndex
            .ObserveEveryValueChanged(v => v.Value)
            .Subscribe((int index) =>
            {
                // Turns on the toggle for the new index, which must lie within MenuButtons. The
                // emission at subscription selects the toggle for the starting value.
                MenuButtons[index].isOn = true;
            });

        int listCount = MenuButtons.Count;
        for (int i = 0; i < listCount; ++i)
        {
            // The copy of i gives each closure its own toggle index.
            int index = i;
            // Skip(1) drops the value emitted at subscription, so only later switches count. Only
            // switching on writes SelectIndex, and rewriting the same index emits nothing, which
            // ends the round trip.
            MenuButtons[i]
                .ObserveEveryValueChanged(v => v.isOn)
                .Skip(1)
                .Subscribe((bool on) =>
                {
                    if (on)
                    {
                        SelectIndex.Value = index;
                    }
                });
        }
    }
}
