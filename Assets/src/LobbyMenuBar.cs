/*
 * Raises each lobby menu button by up to ChipUp units as the scrolled x position nears that
 * button's page, and shows the button's text only while it is raised. After TransPosX's first
 * value, each later change reruns AniButtons.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class LobbyMenuBar : MonoBehaviour
{
    public List<Button> MenuButtons;
    public List<GameObject> MenuText;

    public FloatReactiveProperty TransPosX = new FloatReactiveProperty();

    private int _prevIndex = -1;
    public int ChipUp = 30;
    public int Width = 960;

    private void Awake()
    {
        TransPosX
            .ObserveEveryValueChanged(v => v.Value)
            .Skip(1)
            .Subscribe(AniButtons)
            .AddTo(gameObject);
    }

    private void AniButtons(float pos)
    {
        var count = MenuButtons.Count;

        for (int i = 0; i < count; i++)
        {
            // Page i sits at x = -i * Width, so the lift falls linearly from ChipUp to 0 over one
            // Width. With pos = -480, button 0 gets 30 - 15 = 15. MenuText needs an entry for
            // every button index.
            float TargetX = -pos - i * Width;
            float Chip = ChipUp - Mathf.Abs(TargetX / Width * ChipUp);

            if (Chip <= 0)
            {
                if (MenuText[i].activeSelf)
                {
                    MenuText[i].SetActive(false);
                }
                Chip = 0;
            }
            else if (!MenuText[i].activeSelf)
            {
                MenuText[i].SetActive(true);
            }

            MenuButtons[i].transform.localPosition = new Vector3(MenuButtons[i].transform.localPosition.x, Chip, MenuButtons[i].transform.localPosition.z);
        }
    }
}
